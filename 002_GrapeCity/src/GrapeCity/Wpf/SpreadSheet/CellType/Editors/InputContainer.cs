using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Input;
using GrapeCity.Windows.Views;

namespace GrapeCity.Wpf.SpreadSheet.CellType.Editors
{
    /// <summary>
    /// The TextBox inside an input control that takes the keyboard focus and the typed text
    /// (including IME compositions) and hands them to the control's editor.
    /// </summary>
    internal abstract class InputContainer : TextBox
    {
        private readonly TextEditorBase _editor;
        private TextCompositionEventArgs _lastStartComposition;
        private TextCompositionEventArgs _lastUpdateComposition;
        private bool _isSetTextInternal;
        private bool _isSelectInternal;
        private bool _isInputHandled;

        /// <summary>
        /// Called from derived static constructors so this class's static state is set up first.
        /// </summary>
        internal static void EmptyStaticMethod()
        {
        }

        protected InputContainer(TextEditorBase editor)
        {
            if (editor == null)
            {
                throw new ArgumentNullException("editor");
            }
            _editor = editor;
            editor.InputContainer = this;
            TextCompositionManager.AddPreviewTextInputStartHandler(this, OnPreviewTextInputStartHandler);
            TextCompositionManager.AddPreviewTextInputUpdateHandler(this, OnPreviewTextInputUpdateHandler);
        }

        internal TextEditorBase Editor
        {
            get { return _editor; }
        }

        /// <summary>
        /// The composition that started the current IME input, or null when none is open.
        /// </summary>
        internal TextComposition LastStartComposition
        {
            get { return _lastStartComposition == null ? null : _lastStartComposition.TextComposition; }
        }

        internal TextComposition LastUpdateComposition
        {
            get { return _lastUpdateComposition == null ? null : _lastUpdateComposition.TextComposition; }
        }

        internal bool IsSetTextInternal
        {
            get { return _isSetTextInternal; }
        }

        internal bool IsSelectInternal
        {
            get { return _isSelectInternal; }
        }

        internal bool IsInputHandled
        {
            get { return _isInputHandled; }
            set { _isInputHandled = value; }
        }

        /// <summary>
        /// The whole text of the open composition.
        /// </summary>
        internal virtual string FullCompositionText
        {
            get
            {
                TextComposition composition = LastUpdateComposition ?? LastStartComposition;
                return composition == null ? string.Empty : composition.CompositionText;
            }
        }

        /// <summary>
        /// Binds each property to the same property of the editor's control.
        /// </summary>
        protected void BindPropertiesToUiScope(DependencyProperty[] properties)
        {
            foreach (DependencyProperty property in properties)
            {
                SetBinding(property, new Binding { Source = _editor.UiScope, Path = new PropertyPath(property) });
            }
        }

        /// <summary>
        /// Shows the editor's text without reporting the change back to it.
        /// </summary>
        internal void SetText(string text)
        {
            _isSetTextInternal = true;
            try
            {
                Text = text ?? string.Empty;
            }
            finally
            {
                _isSetTextInternal = false;
            }
        }

        internal void SelectInternal(int start, int length)
        {
            _isSelectInternal = true;
            try
            {
                int textLength = Text == null ? 0 : Text.Length;
                start = Math.Max(0, Math.Min(start, textLength));
                Select(start, Math.Max(0, Math.Min(length, textLength - start)));
            }
            finally
            {
                _isSelectInternal = false;
            }
        }

        internal virtual void EnsureScrollViewer(out ScrollViewer scrollViewer)
        {
            scrollViewer = GetTemplateChild("PART_ContentHost") as ScrollViewer;
        }

        internal virtual void InitializeTextView()
        {
        }

        public virtual void InvalidateRenderScopeMeasure()
        {
            InvalidateMeasure();
        }

        internal virtual void UpdateCompositionAdorner()
        {
        }

        /// <summary>
        /// Space is typed as a character; derived containers may use it otherwise.
        /// </summary>
        internal virtual void ProcessSpaceKey(ExecutedRoutedEventArgs e)
        {
            if (_editor.Enabled && !_editor.ReadOnly)
            {
                _editor.ProcessTextInput(" ");
                e.Handled = true;
            }
        }

        protected virtual void OnTextInputStart(TextCompositionEventArgs e)
        {
            _lastStartComposition = e;
            _lastUpdateComposition = null;
            _editor.IsInIMEProcessing = true;
            UpdateCompositionAdorner();
        }

        protected virtual void OnTextInputUpdate(TextCompositionEventArgs e)
        {
            _lastUpdateComposition = e;
            UpdateCompositionAdorner();
        }

        protected override void OnPreviewTextInput(TextCompositionEventArgs e)
        {
            base.OnPreviewTextInput(e);
            if (e.Handled)
            {
                return;
            }
            // The editor takes the final text; the TextBox itself never edits.
            if (!_isInputHandled)
            {
                ProcessTextInput(e);
            }
            _isInputHandled = false;
            _lastStartComposition = null;
            _lastUpdateComposition = null;
            _editor.IsInIMEProcessing = false;
            UpdateCompositionAdorner();
            OnTextInput(e);
            e.Handled = true;
        }

        /// <summary>
        /// Hands the final text of a composition (or a typed character) to the editor.
        /// </summary>
        internal virtual void ProcessTextInput(TextCompositionEventArgs e)
        {
            if (!string.IsNullOrEmpty(e.Text))
            {
                _editor.ProcessTextInput(e.Text);
            }
        }

        protected sealed override void OnTextChanged(TextChangedEventArgs e)
        {
            base.OnTextChanged(e);
            OnTextChangedCore(e);
        }

        protected virtual void OnTextChangedCore(TextChangedEventArgs e)
        {
        }

        private void OnPreviewTextInputStartHandler(object sender, TextCompositionEventArgs e)
        {
            OnTextInputStart(e);
        }

        private void OnPreviewTextInputUpdateHandler(object sender, TextCompositionEventArgs e)
        {
            OnTextInputUpdate(e);
        }
    }
}
