/*
 * Carries the state of one text-editing operation between the commands that run it. Commands OR
 * their Remove results into OperationResult. The constructor captures the text and selection from
 * before the operation, along with the transaction, notification and cancellation flags. Only
 * OperationResult, Canceled and the original text and selection values are writable afterwards.
 */
using System;
using GrapeCity.Wpf.SpreadSheet.CellType.Editors;

namespace GrapeCity.Windows.Text
{
    [Serializable]
    internal class OperationContext : ICloneable
    {
        private OperationResult _operationResult;

        private bool _useTransaction;
        private bool _notifyTextChanging;

        private bool _canceled;

        private string _originalText = string.Empty; 
         private CharPosition _originalSelectionStart = CharPosition.Empty; 
         private CharPosition _originalSelectionEnd = CharPosition.Empty;

        private bool _canCanceled = true;

        /// <summary>
        /// The parameterless form leaves the original text empty, both original positions at
        /// CharPosition.Empty, the transaction and notification flags false, and cancellation
        /// allowed.
        /// </summary>
        internal OperationContext()
        { }
        
        internal OperationContext(string originalText, CharPosition originalSelectionStart, CharPosition originalSelectionEnd, bool useTransaction, bool notifyTextChanging, bool canCanceled)
        {
            _originalText = originalText;
            _originalSelectionStart = originalSelectionStart; 
            _originalSelectionEnd = originalSelectionEnd;
            _useTransaction = useTransaction;
            _notifyTextChanging = notifyTextChanging;
            _canCanceled = canCanceled;
        }

        public string OriginalText
        {
            get { return _originalText; }
            set { _originalText = value; }
        }
        public CharPosition OriginalSelectionStart
        {
            get { return _originalSelectionStart; }
            set { _originalSelectionStart = value; }
        }
        public CharPosition OriginalSelectionEnd
        {
            get { return _originalSelectionEnd; }
            set { _originalSelectionEnd = value; }
        }

        public OperationResult OperationResult
        {
            get { return _operationResult; }
            set { _operationResult = value; }
        }

        public bool UseTransaction { get { return _useTransaction; } }

        public bool NotifyTextChanging { get { return _notifyTextChanging; } }

        public bool CanCanceled { get { return _canCanceled; } }

        /// <summary>
        /// Clearing the flag is always allowed. Setting it to true throws ArgumentException when
        /// the context was built with canCanceled false.
        /// </summary>
        public bool Canceled
        {
            get { return _canceled; }
            set
            {
                if (!CanCanceled && value)
                {
                    throw new ArgumentException(GrapeCity.Wpf.SpreadSheet.CellType.Editors.SR.GetString("OperationContext.Canceled"));
                }
                _canceled = value;
            }
        }

        /// <summary>
        /// Makes a shallow memberwise copy, so the clone starts with the same result, flags and
        /// original values.
        /// </summary>
        public object Clone()
        {
            return MemberwiseClone();
        }
    }
}
