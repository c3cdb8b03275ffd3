/*
 * Forms the base WPF control for the input editors. Its dependency properties carry the look and
 * the Text, and every change that matters to typing goes on to the attached TextEditorBase. Text
 * flows both ways: a value set from outside is pushed into the editor by OnTextPropertyChanged,
 * and the editor reports its text through SetTextFromEditor, whose flag stops that value being
 * pushed straight back. Focus, mouse, enabled and read-only changes end in UpdateVisualState. A
 * derived control must assign Editor; until then each forward to the editor is skipped.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using GrapeCity.Windows.Views;

namespace GrapeCity.Wpf.SpreadSheet.CellType.Editors
{
    /// <summary>
    /// The control every input editor derives from: it owns the text editor that does the typing
    /// (its TextEditorBase), the shared look properties (selection, caret, disabled colours,
    /// read-only) and tells the editor when focus, enabled state or text change.
    /// </summary>
    public abstract partial class EditBase : Control
    {
        /// <summary>
        /// Changing it only refreshes the visual states.
        /// </summary>
        public static readonly DependencyProperty IsReadOnlyProperty = DependencyProperty.Register(
            "IsReadOnly", typeof(bool), typeof(EditBase), new FrameworkPropertyMetadata(false, OnIsReadOnlyChanged));

        /// <summary>
        /// Defaults to the system highlight brush and redraws on change.
        /// </summary>
        public static readonly DependencyProperty SelectionBrushProperty = DependencyProperty.Register(
            "SelectionBrush", typeof(Brush), typeof(EditBase), new FrameworkPropertyMetadata(SystemColors.HighlightBrush, FrameworkPropertyMetadataOptions.AffectsRender));

        /// <summary>
        /// Applied as the opacity of the whole selection drawing; 0.4 by default.
        /// </summary>
        public static readonly DependencyProperty SelectionOpacityProperty = DependencyProperty.Register(
            "SelectionOpacity", typeof(double), typeof(EditBase), new FrameworkPropertyMetadata(0.4, FrameworkPropertyMetadataOptions.AffectsRender));

        /// <summary>
        /// Null by default.
        /// </summary>
        public static readonly DependencyProperty CaretBrushProperty = DependencyProperty.Register(
            "CaretBrush", typeof(Brush), typeof(EditBase), new FrameworkPropertyMetadata(null, FrameworkPropertyMetadataOptions.AffectsRender));

        /// <summary>
        /// Defaults to the system gray-text brush.
        /// </summary>
        public static readonly DependencyProperty DisabledForegroundProperty = DependencyProperty.Register(
            "DisabledForeground", typeof(Brush), typeof(EditBase), new FrameworkPropertyMetadata(SystemColors.GrayTextBrush));

        public static readonly DependencyProperty TextDecorationsProperty = DependencyProperty.Register(
            "TextDecorations", typeof(TextDecorationCollection), typeof(EditBase), new FrameworkPropertyMetadata(null, FrameworkPropertyMetadataOptions.AffectsRender, OnTextDecorationsChanged));

        /// <summary>
        /// Two-way by default, and coerced so it never holds null: a null that is set becomes an
        /// empty string.
        /// </summary>
        public static readonly DependencyProperty TextProperty = DependencyProperty.Register(
            "Text", typeof(string), typeof(EditBase), new FrameworkPropertyMetadata(string.Empty, FrameworkPropertyMetadataOptions.BindsTwoWayByDefault, OnTextChanged, CoerceText));

        /// <summary>
        /// True by default; each change is passed to the editor as an event.
        /// </summary>
        public static readonly DependencyProperty HideSelectionProperty = DependencyProperty.Register(
            "HideSelection", typeof(bool), typeof(EditBase), new FrameworkPropertyMetadata(true, OnHideSelectionChanged));

        /// <summary>
        /// The text editor that does the typing; null until a derived control assigns it, and every
        /// forward below checks for that.
        /// </summary>
        private TextEditorBase _editor;
        /// <summary>
        /// True only inside SetTextFromEditor, so OnTextPropertyChanged can tell that the new text
        /// came from the editor.
        /// </summary>
        private bool _isSettingTextFromEditor;
        /// <summary>
        /// A count; any value above zero means a value is being initialized.
        /// </summary>
        private int _initializingValue;

        // Flags the field classes read while the control loads its layout (_isLoadingLayout) or applies a
        // template (_isApplyingTemplate); set by the derived controls.
        internal bool _isLoadingLayout;
        internal bool _isApplyingTemplate;

        static EditBase()
        {
            // Overrides the inherited IsEnabled metadata for this type so that a change reaches
            // the editor and the visual states; true stays the default.
            UIElement.IsEnabledProperty.OverrideMetadata(typeof(EditBase), new UIPropertyMetadata(true, OnIsEnabledChanged));
        }

        public bool IsReadOnly
        {
            get { return (bool)GetValue(IsReadOnlyProperty); }
            set { SetValue(IsReadOnlyProperty, value); }
        }

        public Brush SelectionBrush
        {
            get { return (Brush)GetValue(SelectionBrushProperty); }
            set { SetValue(SelectionBrushProperty, value); }
        }

        public double SelectionOpacity
        {
            get { return (double)GetValue(SelectionOpacityProperty); }
            set { SetValue(SelectionOpacityProperty, value); }
        }

        public Brush CaretBrush
        {
            get { return (Brush)GetValue(CaretBrushProperty); }
            set { SetValue(CaretBrushProperty, value); }
        }

        public Brush DisabledForeground
        {
            get { return (Brush)GetValue(DisabledForegroundProperty); }
            set { SetValue(DisabledForegroundProperty, value); }
        }

        public TextDecorationCollection TextDecorations
        {
            get { return (TextDecorationCollection)GetValue(TextDecorationsProperty); }
            set { SetValue(TextDecorationsProperty, value); }
        }

        public string Text
        {
            get { return (string)GetValue(TextProperty); }
            set { SetValue(TextProperty, value); }
        }

        public bool HideSelection
        {
            get { return (bool)GetValue(HideSelectionProperty); }
            set { SetValue(HideSelectionProperty, value); }
        }

        /// <summary>
        /// The control is active while the keyboard focus is inside it: the editor then shows the
        /// typing fields instead of the display text.
        /// </summary>
        public virtual bool IsActive
        {
            get { return IsKeyboardFocusWithin; }
        }

        internal TextEditorBase Editor
        {
            get { return _editor; }
            set { _editor = value; }
        }

        internal bool IsSettingTextFromEditor
        {
            get { return _isSettingTextFromEditor; }
        }

        /// <summary>
        /// True while a derived control sets its value during initialization; the editor then
        /// raises no change events for it.
        /// </summary>
        internal bool IsInitializingValue
        {
            get { return _initializingValue > 0; }
        }

        internal bool IsUpdatingLayout
        {
            get { return _isLoadingLayout; }
        }

        /// <summary>
        /// The control is attached once it has a template and an editor to type into.
        /// </summary>
        internal bool IsAttached
        {
            // Both the editor and its input container must exist.
            get { return _editor != null && _editor.InputContainer != null; }
        }

        /// <summary>
        /// Whether the editor may correct an out-of-range value by itself: not while the value is
        /// being initialized nor while the layout loads.
        /// </summary>
        internal virtual bool CanAdjustValue
        {
            get { return !IsInitializingValue && !_isLoadingLayout; }
        }

        /// <summary>
        /// Takes the editor's text into the Text property without sending it back to the editor.
        /// </summary>
        internal void SetTextFromEditor(string text)
        {
            // Set before and cleared in finally, so an exception from a property callback cannot
            // leave the flag on and block later text set from outside.
            _isSettingTextFromEditor = true;
            try
            {
                // SetCurrentValue leaves any binding on Text in place instead of replacing it with
                // a local value; null becomes an empty string.
                SetCurrentValue(TextProperty, text ?? string.Empty);
            }
            finally
            {
                _isSettingTextFromEditor = false;
            }
        }

        internal virtual void UpdateVisualState()
        {
            UpdateVisualState(true);
        }

        internal virtual void UpdateVisualState(bool useTransitions)
        {
            // Exactly one state of the common group applies, chosen in this order: disabled,
            // read-only, mouse over, normal. A disabled control under the mouse shows Disabled.
            if (!IsEnabled)
            {
                VisualStateManager.GoToState(this, "Disabled", useTransitions);
            }
            else if (IsReadOnly)
            {
                VisualStateManager.GoToState(this, "ReadOnly", useTransitions);
            }
            else if (IsMouseOver)
            {
                VisualStateManager.GoToState(this, "MouseOver", useTransitions);
            }
            else
            {
                VisualStateManager.GoToState(this, "Normal", useTransitions);
            }
            // The focus group is set on its own, so a control can be read-only and focused at the
            // same time.
            VisualStateManager.GoToState(this, IsActive ? "Focused" : "Unfocused", useTransitions);
        }

        protected override void OnIsKeyboardFocusWithinChanged(DependencyPropertyChangedEventArgs e)
        {
            base.OnIsKeyboardFocusWithinChanged(e);
            UpdateVisualState();
        }

        protected override void OnPreviewGotKeyboardFocus(KeyboardFocusChangedEventArgs e)
        {
            base.OnPreviewGotKeyboardFocus(e);
            // The preview events tunnel before the focus change completes; gaining and losing
            // focus both go to the same editor method.
            if (_editor != null)
            {
                _editor.OnKeyboardFocusChanged(e);
            }
        }

        protected override void OnPreviewLostKeyboardFocus(KeyboardFocusChangedEventArgs e)
        {
            base.OnPreviewLostKeyboardFocus(e);
            if (_editor != null)
            {
                _editor.OnKeyboardFocusChanged(e);
            }
        }

        protected override void OnMouseEnter(MouseEventArgs e)
        {
            base.OnMouseEnter(e);
            UpdateVisualState();
        }

        protected override void OnMouseLeave(MouseEventArgs e)
        {
            base.OnMouseLeave(e);
            UpdateVisualState();
        }

        protected override void OnTextInput(TextCompositionEventArgs e)
        {
            base.OnTextInput(e);
            // Typed characters reach the editor only when no handler took them and the editor
            // itself is enabled and writable.
            if (!e.Handled && _editor != null && _editor.Enabled && !_editor.ReadOnly)
            {
                _editor.OnTextInput(e);
            }
        }

        /// <summary>
        /// Text set from outside goes to the editor; text the editor reports comes back without
        /// a round trip.
        /// </summary>
        protected virtual void OnTextPropertyChanged(string oldText, string newText)
        {
            // Skipped when the change came from the editor, or when the editor already holds this
            // text, so the two never loop.
            if (!_isSettingTextFromEditor && _editor != null && _editor.Text != newText)
            {
                _editor.Text = newText;
            }
        }

        private static object CoerceText(DependencyObject d, object value)
        {
            // Null becomes an empty string, which is why reading Text never gives null.
            return value ?? string.Empty;
        }

        private static void OnTextChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            ((EditBase)d).OnTextPropertyChanged((string)e.OldValue, (string)e.NewValue);
        }

        private static void OnIsEnabledChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            EditBase control = (EditBase)d;
            if (control._editor != null)
            {
                // The editor hears of the change before the visual state is refreshed.
                control._editor.RaiseEnabledChanged(EventArgs.Empty);
            }
            control.UpdateVisualState();
        }

        private static void OnIsReadOnlyChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            ((EditBase)d).UpdateVisualState();
        }

        private static void OnHideSelectionChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            EditBase control = (EditBase)d;
            if (control._editor != null)
            {
                // Without an editor the change is only stored in the property.
                control._editor.RaiseHideSelectionChanged(EventArgs.Empty);
            }
        }

        private static void OnTextDecorationsChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            // Only a FieldsEditor keeps decorations to invalidate; with any other editor the
            // change goes no further.
            FieldsEditor editor = ((EditBase)d)._editor as FieldsEditor;
            if (editor != null)
            {
                editor.InvalidateRecommendedDecorations();
            }
        }
    }
}
