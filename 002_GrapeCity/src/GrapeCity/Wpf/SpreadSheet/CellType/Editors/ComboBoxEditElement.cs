/*
 * Combo box control built on GcComboBox that serves the IEditElement, IAllowDropDownElement,
 * IAllowSpinElement and ITextEditor contracts for combo box cells. Its template's text part may be
 * a TextBox, a GcMask or a GcTextBox; OnApplyTemplate finds out which one it is, and the caret
 * brush, edit text and selection are then routed to the first non-null of those in that order.
 * Text and selection requested before the template exists are kept in fields and replayed by
 * OnApplyTemplate. Text and selection changes raise DirtyStateChanged except while
 * _isInitializingDropdownList is set, and while the drop-down is open, navigation keys are marked
 * handled after the base has processed them.
 */
using System;
using GrapeCity.Common;
using GrapeCity.Wpf.SpreadSheet.CellType.Editors;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Media.Animation;
using System.Windows.Media.TextFormatting;
using System.Windows.Threading;

namespace GrapeCity.Wpf.SpreadSheet.CellType.Editors
{
    internal class ComboBoxEditElement : GcComboBox, IEditElement, IAllowDropDownElement, IAllowSpinElement, ITextEditor
    {
        /// <summary>
        /// The template's PART_Popup as a DropDownWindow, found in OnApplyTemplate; it is null when
        /// that part is absent or of another type.
        /// </summary>
        private DropDownWindow _dropDown;
        private ComboBoxCellType _celltype;

        /// <summary>
        /// Registered with a null default; OnCaretBrushPropertyChanged forwards changes to the text
        /// part found in the template.
        /// </summary>
        public static readonly DependencyProperty CaretBrushProperty =
          DependencyProperty.Register("CaretBrush", typeof(Brush), typeof(ComboBoxEditElement), new PropertyMetadata(null, OnCaretBrushPropertyChanged));

        private static void OnCaretBrushPropertyChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var element = d as ComboBoxEditElement;
            element.OnCaretBrushPropertyChanged(e);
        }

        public Brush CaretBrush
        {
            get { return (Brush)GetValue(CaretBrushProperty); }
            set { SetValue(CaretBrushProperty, value); }
        }

        /// <summary>
        /// A null brush clears the local value on the text part so that its own default or styled
        /// caret brush applies again, instead of setting null. Only the first non-null of the three
        /// parts is touched; the TextBox uses TextBoxBase.CaretBrushProperty, and the mask and
        /// GcTextBox parts use EditBase.CaretBrushProperty.
        /// </summary>
        protected virtual void OnCaretBrushPropertyChanged(DependencyPropertyChangedEventArgs e)
        {
            if (e.NewValue == null)
            {
                if (_textBox != null)
                    _textBox.ClearValue(TextBoxBase.CaretBrushProperty);
                else if (_maskBox != null)
                    _maskBox.ClearValue(EditBase.CaretBrushProperty);
                else if (_xTextBox != null)
                    _xTextBox.ClearValue(EditBase.CaretBrushProperty);
            }
            else
            {
                if (_textBox != null)
                    _textBox.SetValue(TextBoxBase.CaretBrushProperty, e.NewValue);
                else if (_maskBox != null)
                    _maskBox.SetValue(EditBase.CaretBrushProperty, e.NewValue);
                else if (_xTextBox != null)
                    _xTextBox.SetValue(EditBase.CaretBrushProperty, e.NewValue);
            }
        }

        /// <summary>
        /// Passes null to the base constructor, hides the drop-down button and sets
        /// AllowDropDownOpen to false; OpenDropDown opens the list by setting IsDropDownOpen
        /// directly.
        /// </summary>
        public ComboBoxEditElement()
            : base(null)
        {
            SpreadLicenseHelper.CheckLicense(this, GetType());

            AllowDropDownOpen = false;
            DropDownButtonVisibility = ButtonVisibility.NotShown;

            base.DefaultStyleKey = typeof(ComboBoxEditElement);
            ExitOnLeftRightKey = ExitOnLeftRightKey.None;
            AutoGenerateColumns = false;

            // Binding F2 to ApplicationCommands.NotACommand ties the F2 gesture on this control to
            // a command that does nothing.
            InputBindings.Add(new InputBinding(ApplicationCommands.NotACommand, new KeyGesture(Key.F2)));
            // Registered with handledEventsToo set to true, so the handler runs for PreviewKeyDown
            // even after an earlier handler has marked the event handled.
            this.AddHandler(PreviewKeyDownEvent, new KeyEventHandler(OnPreviewKeyDown), true);
            this.Loaded += ComboBoxEditElement_Loaded;
        }

        /// <summary>
        /// If the control already holds keyboard focus when it loads, the template is applied at
        /// once so that the text-part fields are set, and Focus is then called.
        /// </summary>
        private void ComboBoxEditElement_Loaded(object sender, RoutedEventArgs e)
        {
            if (IsKeyboardFocused)
            {
                this.ApplyTemplate();
                this.Focus();
            }
        }

        private void OnPreviewKeyDown(object sender, KeyEventArgs e)
        {
        }

        /// <summary>
        /// Cancelling only marks the passed state as cancelled; the editor's text is not reset
        /// here.
        /// </summary>
        internal override void CancelEditing(EditStateInfo info)
        {
            info.IsCanceled = true;
        }

        internal ComboBoxCellType CellType
        {
            get
            {
                return _celltype;
            }
            set
            {
                _celltype = value;
            }
        }

        #region edit element members
        /// <summary>
        /// Plain flag behind IEditElement.IsDirty; setting it raises no DirtyStateChanged, which
        /// comes from OnTextChanged and OnSelectionChanged instead.
        /// </summary>
        private bool _isDirty = false;
        bool IEditElement.IsDirty
        {
            get
            {
                return _isDirty;
            }
            set
            {
                _isDirty = value;
            }
        }

        public event EventHandler DirtyStateChanged;
        protected virtual void OnDirtyStateChanged(EventArgs e)
        {
            if (DirtyStateChanged != null)
                DirtyStateChanged(this, e);
        }

        object IEditElement.GetValue()
        {
            return null;
        }
        #endregion

        #region IAllowDropDownElement Members
        void IAllowDropDownElement.ShowDropDown()
        {
            OpenDropDown();
        }

        /// <summary>
        /// Does nothing when the list is already open; otherwise it releases any mouse capture
        /// first, so that no element still holds the mouse when the drop-down opens.
        /// </summary>
        internal void OpenDropDown()
        {
            if (IsDropDownOpen)
                return;

            Mouse.Capture(null);
            IsDropDownOpen = true;
        }

        bool IAllowDropDownElement.IsDropDownOpened
        {
            get
            {
                return IsDropDownOpen;
            }
        }
        #endregion

        #region IAllowSpinElement Members
        void IAllowSpinElement.SpinUp()
        {
            // Spinning runs the base's SpinUpCommand and SpinDownCommand with this control as the
            // target.
            SpinUpCommand.Execute(null, this);
        }

        void IAllowSpinElement.SpinDown()
        {
            SpinDownCommand.Execute(null, this);
        }
        #endregion

        public ComboBoxEditElement Self
        {
            get
            {
                return this;
            }
        }

        string _text = null;
        /// <summary>
        /// The text goes to the first text part present and is always saved in _text, which
        /// OnApplyTemplate replays whenever the template is applied later or again.
        /// </summary>
        internal void SetEditText(string text)
        {
            if (_textBox != null)
            {
                _textBox.Text = text;
            }
            else if (_maskBox != null)
            {
                _maskBox.Text = text;
            }
            else if (_xTextBox != null)
            {
                _xTextBox.Text = text;
            }
            _text = text;
        }

        private TextBox _textBox;
        private GcMask _maskBox;
        private GcTextBox _xTextBox;
        /// <summary>
        /// The last selection requested through ITextEditor.Select or SelectAll, kept so that
        /// OnApplyTemplate can restore it on a new text part.
        /// </summary>
        private int? _selectionStart;
        private int? _selectionLength;

        public override void OnApplyTemplate()
        {
            base.OnApplyTemplate();

            // Each of the three fields receives PART_EditHost only if the part is of that field's
            // type; all three stay null when the part is missing.
            var editHost = GetTemplateChild("PART_EditHost");
            _textBox = editHost as TextBox;
            _maskBox = editHost as GcMask;
            _xTextBox = editHost as GcTextBox;

            // Text saved by SetEditText before this template existed is pushed into the new text
            // part and also into the combo box Text.
            if (_text != null)
            {
                SetEditText(_text);
                Text = _text;
            }
            // EditHostBinder.InitTextBox receives the part only when it is a Control.
            if (editHost is Control)
                EditHostBinder.InitTextBox(this, editHost as Control);

            // A stored selection is replayed only when start plus length does not exceed the text
            // length. For example, with text "abc", start 1 and length 2 give 3, so it is
            // restored; start 2 and length 2 do not.
            if (Text != null && _selectionStart.HasValue && _selectionLength.HasValue && Text.Length >= _selectionLength.Value + _selectionStart.Value)
                ((ITextEditor)this).Select(_selectionStart.Value, _selectionLength.Value);

            _dropDown = GetTemplateChild("PART_Popup") as DropDownWindow;
        }

        sealed internal override void ResetState()
        {
        }

        /// <summary>
        /// After arrange, a pending mouse event stored through ITextEditor.MouseEventArgs goes to
        /// TextEditorMouseHelper.TryTranslatePoint and is then cleared, so it is used once. A
        /// pending touch event is looked at only when no mouse event is pending, and because it is
        /// not cleared here, it is translated again on every arrange.
        /// </summary>
        protected override Size ArrangeOverride(Size arrangeBounds)
        {
            Size ret = base.ArrangeOverride(arrangeBounds);

            if (((ITextEditor)this).MouseEventArgs != null)
            {
                TextEditorMouseHelper.TryTranslatePoint(this, ((ITextEditor)this).MouseEventArgs);
                ((ITextEditor)this).MouseEventArgs = null;
            }
            else if (((ITextEditor)this).TouchEventArgs != null)
            {
                TextEditorMouseHelper.TryTranslatePoint(this, ((ITextEditor)this).TouchEventArgs);
            }

            if (_dropDown != null)
                Dispatcher.BeginInvoke(new Action(() =>
                {
                }), DispatcherPriority.Send);
            return ret;
        }

        protected override void OnKeyDown(KeyEventArgs e)
        {
            base.OnKeyDown(e);
            // While the drop-down is open, the arrow, paging, Home, End, Tab and Enter keys are
            // marked handled after the base has processed them, so later handlers on the route see
            // them as handled.
            if (IsDropDownOpen)
            {
                if (e.Key == Key.Down || e.Key == Key.Up ||
                    e.Key == Key.PageDown || e.Key == Key.PageUp ||
                    e.Key == Key.Home || e.Key == Key.End ||
                    e.Key == Key.Left || e.Key == Key.Right ||
                    e.Key == Key.Tab || e.Key == Key.Enter)
                    e.Handled = true;
            }
        }

        /// <summary>
        /// Text changes made while _isInitializingDropdownList is set, for instance while the list
        /// is being filled, do not raise DirtyStateChanged; OnSelectionChanged below follows the
        /// same rule.
        /// </summary>
        protected override void OnTextChanged(RoutedEventArgs e)
        {
            base.OnTextChanged(e);
            if (!_isInitializingDropdownList)
                OnDirtyStateChanged(EventArgs.Empty);
        }

        protected override void OnSelectionChanged(SelectionChangedEventArgs e)
        {
            base.OnSelectionChanged(e);
            if (!_isInitializingDropdownList)
                OnDirtyStateChanged(EventArgs.Empty);
        }

        protected override void OnDropDownOpened(EventArgs e)
        {
            base.OnDropDownOpened(e);
        }

        protected override void OnDropDownClosed(EventArgs e)
        {
            base.OnDropDownClosed(e);
        }

        #region ITextEditor member
        ProcessNavigationKeys _processNavKeys = ProcessNavigationKeys.None;
        /// <summary>
        /// Changing the value calls ComboBoxCellType.UpdateInputBinding with the new keys;
        /// assigning the current value again does nothing.
        /// </summary>
        ProcessNavigationKeys ITextEditor.ProcessNavigationKeys
        {
            get
            {
                return _processNavKeys;
            }
            set
            {
                if (_processNavKeys != value)
                {
                    _processNavKeys = value;
                    ComboBoxCellType.UpdateInputBinding(this, _processNavKeys);
                }
            }
        }

        MouseEventArgs _mouseEvtArgs = null;
        MouseEventArgs ITextEditor.MouseEventArgs
        {
            get
            {
                return _mouseEvtArgs;
            }
            set
            {
                _mouseEvtArgs = value;
            }
        }

        TouchEventArgs _touchEvtArgs = null;
        TouchEventArgs ITextEditor.TouchEventArgs
        {
            get
            {
                return _touchEvtArgs;
            }
            set
            {
                _touchEvtArgs = value;
            }
        }

        TextWrapping ITextEditor.TextWrappingForMeasure
        {
            get
            {
                return TextWrapping.NoWrap;
            }
        }

        /// <summary>
        /// A null Text is reported as an empty string.
        /// </summary>
        string ITextEditor.Text
        {
            get
            {
                return (Text == null) ? "" : Text;
            }
        }

        TextAlignment ITextEditor.TextAlignment
        {
            get
            {
                return TextAlignment.Left;
            }
        }

        /// <summary>
        /// This editor cannot map between points and characters: the lookups return -1 and
        /// Rect.Empty, and this flag reports false so that callers can skip them.
        /// </summary>
        bool ITextEditor.CanGetCharacterIndexFromPoint
        {
            get { return false; }
        }

        int ITextEditor.GetCharacterIndexFromPoint(Point p, bool snapToInsertPosition)
        {
            return -1;
        }

        Rect ITextEditor.GetRectFromCharacterIndex(int charIndex, bool trailingEdge)
        {
            return Rect.Empty;
        }

        /// <summary>
        /// Reads from the first text part present. With no part, the whole Text length is reported,
        /// so Text "abc" gives 3, which together with SelectionStart's fallback of 0 describes a
        /// full selection.
        /// </summary>
        int ITextEditor.SelectionLength
        {
            get
            {
                if (_textBox != null)
                    return _textBox.SelectionLength;
                else if (_maskBox != null)
                    return _maskBox.SelectionLength;
                else if (_xTextBox != null)
                    return _xTextBox.SelectionLength;
                return ((Text == null) ? 0 : Text.Length);
            }
        }

        int ITextEditor.SelectionStart
        {
            get
            {
                if (_textBox != null)
                    return _textBox.SelectionStart;
                else if (_maskBox != null)
                    return _maskBox.SelectionStart;
                else if (_xTextBox != null)
                    return _xTextBox.SelectionStart;
                return 0;
            }
        }

        /// <summary>
        /// The selection is applied to the text part if there is one and is always remembered, so a
        /// Select made before the template exists is replayed by OnApplyTemplate.
        /// </summary>
        void ITextEditor.Select(int start, int length)
        {
            if (_textBox != null)
                _textBox.Select(start, length);
            else if (_maskBox != null)
                _maskBox.Select(start, length);
            else if (_xTextBox != null)
                _xTextBox.Select(start, length);

            _selectionLength = length;
            _selectionStart = start;
        }

        /// <summary>
        /// Remembers a full selection as start 0 with the current Text length, for example 5 for
        /// "hello", or length 0 when Text is null.
        /// </summary>
        void ITextEditor.SelectAll()
        {
            if (_textBox != null)
                _textBox.SelectAll();
            else if (_maskBox != null)
                _maskBox.SelectAll();
            else if (_xTextBox != null)
                _xTextBox.SelectAll();

            _selectionLength = (Text == null) ? 0 : Text.Length;
            _selectionStart = 0;
        }

        /// <summary>
        /// Treated as a single-line editor: the caret index is reported as 0, the line count as 1,
        /// and line lookups return 0.
        /// </summary>
        int ITextEditor.CaretIndex
        {
            get { return 0; }
        }

        DependencyProperty ITextEditor.CaretBrushDependenceProperty
        {
            get { return CaretBrushProperty; }
        }

        int ITextEditor.LineCount
        {
            get { return 1; }
        }

        bool ITextEditor.CanGetLineIndexFromCharacterIndex
        {
            get { return false; }
        }

        int ITextEditor.GetLineIndexFromCharacterIndex(int charIndex)
        {
            return 0;
        }

        FlowDirection ITextEditor.FlowDirection
        {
            get { return this.FlowDirection; }
        }
        #endregion
    }
}
