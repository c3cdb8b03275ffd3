/*
 * Provides the base class for one segment of a segmented text editor. It holds the shared
 * per-segment state: visibility, prompt character settings and a selection range kept within the
 * bounds of Text. Derived classes supply Text, the length limits and Status. The editing members
 * here throw NotSupportedException until a derived class overrides them. SaveState and
 * RestoreState snapshot and reapply the prompt and selection fields through the nested
 * SegmentState, so a caller can roll a segment back after a change.
 */
using GrapeCity.Windows.Text;
using System;
using System.Linq;

namespace GrapeCity.Windows.Text
{
    [Serializable]
    internal abstract class AbstractSegment : ISegment, IText, ISnapable
    {
        /// <summary>
        /// Holds a value snapshot of the prompt and selection fields taken at construction.
        /// Visibility is not captured.
        /// </summary>
        protected internal class SegmentState
        {
            public SegmentState(AbstractSegment segment)
            {
                SavedPromptChar = segment._promptChar;
                SavedShowPromptChar = segment._showPromptChar;
                SavedSelectionStart = segment._selectionStart;
                SavedSelectionEnd = segment._selectionEnd;
                SavedInheritPromptChar = segment._inheritPromptChar;
            }
            public char SavedPromptChar;
            public bool SavedShowPromptChar;
            public int SavedSelectionStart;
            public int SavedSelectionEnd;
            public bool SavedInheritPromptChar;
        }

        public const char DEFAULT_PROMPT_CHAR = '_';

        public abstract int MinimumLength
        {
            get;
        }
        public abstract int MaximumLength
        {
            get;
        }
        public virtual bool Visible
        {
            get { return _visible; }
            set
            {
                if (_visible == value) return;
                _visible = value;
            }
        }
        /// <summary>
        /// True once the segment holds as many characters as MaximumLength allows, or more.
        /// </summary>
        public virtual bool IsOver
        {
            get { return CurrentLength >= MaximumLength; }
        }
        public abstract int CurrentLength
        {
            get;
        }

        public abstract SegmentStatus Status
        {
            get;
        }
        private bool _visible = true;
        public abstract string Text
        {
            get;
        }

        private char _promptChar = DEFAULT_PROMPT_CHAR;
        public virtual char PromptChar
        {
            get { return _promptChar; }
            set
            {
                // A null character is stored as a space, so the prompt is never '\0'.
                if (value == '\0')
                    value = ' ';

                // When InheritPromptChar is false, the assignment is silently ignored and the
                // segment keeps its own prompt character.
                if (_inheritPromptChar)
                    _promptChar = value;
            }
        }

        private bool _inheritPromptChar = true;
        public bool InheritPromptChar
        {
            get { return _inheritPromptChar; }
            set
            {
                _inheritPromptChar = value;
            }
        }

        private bool _showPromptChar = true;
        public virtual bool ShowPromptChar
        {
            get { return _showPromptChar; }
            set
            {
                if (value != _showPromptChar)
                {
                    _showPromptChar = value;
                }
            }
        }

        /// <summary>
        /// Always reports false, and the setter discards its value unless a derived class overrides
        /// both.
        /// </summary>
        public virtual bool AutoConvert
        {
            get
            {
                return false;
            }
            set
            {
            }
        }

        #region ITextSelection Members

        /// <summary>
        /// Orders the two selection ends and trims the length to CurrentLength minus start. For
        /// example, Text "12345" with selection 4..1 yields "234". An empty or null Text, or a
        /// zero-length range, gives string.Empty.
        /// </summary>
        public virtual string GetSelectedText()
        {
            string text = this.Text;
            //this may return null
            if (!string.IsNullOrEmpty(text))
            {
                int start = Math.Min(SelectionStart, SelectionEnd);
                int length = Math.Abs(SelectionStart - SelectionEnd);
                length = Math.Min(length, CurrentLength - start);
                if (length > 0)
                {
                    return text.Substring(start, length);
                }
            }
            return string.Empty;
        }

        public virtual int DefaultSelection
        {
            get { return 0; }
        }

        private int _selectionStart;
        public virtual int SelectionStart
        {
            get { return _selectionStart; }
        }

        private int _selectionEnd;
        public virtual int SelectionEnd
        {
            get { return _selectionEnd; }
        }

        /// <summary>
        /// Same as GetSelectedText, except that the length is trimmed to the actual Text length
        /// rather than to CurrentLength.
        /// </summary>
        public string SelectedText
        {
            get
            {
                string text = this.Text;
                //this may return null
                if (!string.IsNullOrEmpty(text))
                {
                    int start = Math.Min(SelectionStart, SelectionEnd);
                    int length = Math.Abs(SelectionStart - SelectionEnd);
                    length = Math.Min(length, text.Length - start);
                    if (length > 0)
                    {
                        return text.Substring(start, length);
                    }
                }
                return string.Empty;
            }
        }

        /// <summary>
        /// Counts a null Text as length 0, which SetSelection relies on for its bounds.
        /// </summary>
        public int Length
        {
            get
            {
                string text = this.Text;
                if (text == null)
                    return 0;
                return text.Length;
            }
        }

        #endregion

        #region ISegment Members

        /// <summary>
        /// Clamps each end separately into [0, Length] without reordering them. For example, with
        /// Length 3, (-2, 7) becomes (0, 3), and (3, 1) stays reversed.
        /// </summary>
        public virtual void SetSelection(int selectionStart, int selectionEnd)
        {
            int len = this.Length;
            if (selectionStart < 0)
                selectionStart = 0;
            else if (selectionStart > len)
                selectionStart = len;
            if (selectionEnd < 0)
                selectionEnd = 0;
            else if (selectionEnd > len)
                selectionEnd = len;
            if (selectionStart == _selectionStart && selectionEnd == _selectionEnd)
                return;
            _selectionStart = selectionStart;
            _selectionEnd = selectionEnd;
        }

        public virtual OperationResult SetText(ref string text)
        {
            throw new NotSupportedException();
        }

        public virtual OperationResult Insert(ref string text)
        {
            throw new NotSupportedException();
        }

        public virtual OperationResult Replace2(ref string text)
        {
            throw new NotSupportedException();
        }

        public virtual OperationResult Remove()
        {
            throw new NotSupportedException();
        }

        public virtual void Clear()
        {
            throw new NotSupportedException();
        }

        /// <summary>
        /// Returns an opaque object that only RestoreState of a segment understands.
        /// </summary>
        public virtual object SaveState()
        {
            return new SegmentState(this);
        }

        /// <summary>
        /// A null state, or one that is not a SegmentState, is ignored without error. Fields are
        /// written directly, bypassing the PromptChar setter and its inheritance check.
        /// </summary>
        public virtual void RestoreState(object state)
        {
            if (state == null)
                return;

            SegmentState segmentState = state as SegmentState;

            if (segmentState != null)
            {
                _promptChar = segmentState.SavedPromptChar;
                _selectionEnd = segmentState.SavedSelectionEnd;
                _selectionStart = segmentState.SavedSelectionStart;
                _showPromptChar = segmentState.SavedShowPromptChar;
                _inheritPromptChar = segmentState.SavedInheritPromptChar;
                return;
            }
        }
        #endregion
    }
}
