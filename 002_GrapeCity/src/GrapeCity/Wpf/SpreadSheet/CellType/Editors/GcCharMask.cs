/*
 * Keeps a masked text value as a row of character boxes, in step with a MaskedTextEditor that the
 * constructor creates for this control. Value flows both ways: setting Value pushes it into the
 * editor through OnValueChanged, and the editor writes back through UpdateValue, which raises a
 * flag so the change is not handed back again. While the push runs, IsSyncing is true, and a
 * selected text left in PendingSelectedText is applied to the editor only after the value is in
 * place. The boxes are drawn by the CharBoxPresenter found in the template, which RefreshCharBoxes
 * asks to resync on template application and when ShowRecommendedValue changes.
 */
using System.Windows;
using System.Windows.Input;
using System.Windows.Media;

namespace GrapeCity.Wpf.SpreadSheet.CellType.Editors
{
    /// <summary>
    /// A mask input control that shows each character in its own box: input boxes take typed
    /// characters (filtered by the editor's format), literal boxes show fixed text. The boxes are
    /// laid out in a row by the template's character box presenter.
    /// </summary>
    public class GcCharMask : EditBase
    {
        /// <summary>
        /// The part OnApplyTemplate looks up; a template without a CharBoxPresenter under this name
        /// leaves _charBoxPresenter null, and RefreshCharBoxes then does nothing.
        /// </summary>
        private const string CharBoxPresenterPartName = "PART_CharBoxPresenter";

        public static readonly RoutedUICommand ClearValueCommand = new RoutedUICommand("Clear Value", "ClearValue", typeof(GcCharMask));
        public static readonly RoutedUICommand ApplyRecommendedValueShortcutCommand = new RoutedUICommand("Apply Recommended Value", "ApplyRecommendedValueShortcut", typeof(GcCharMask));

        /// <summary>
        /// Value defaults to an empty string, and UpdateValue also turns a null from the editor
        /// into an empty string.
        /// </summary>
        public static readonly DependencyProperty ValueProperty = DependencyProperty.Register(
            "Value", typeof(string), typeof(GcCharMask), new FrameworkPropertyMetadata(string.Empty, OnValueChanged));

        /// <summary>
        /// Changing ShowRecommendedValue only lays the boxes out again; Value is not touched.
        /// </summary>
        public static readonly DependencyProperty ShowRecommendedValueProperty = DependencyProperty.Register(
            "ShowRecommendedValue", typeof(bool), typeof(GcCharMask), new FrameworkPropertyMetadata(false, OnBoxContentChanged));

        public static readonly DependencyProperty SelectionBackgroundProperty = DependencyProperty.Register(
            "SelectionBackground", typeof(Brush), typeof(GcCharMask), new FrameworkPropertyMetadata(SystemColors.HighlightBrush));

        public static readonly DependencyProperty HighlightTextProperty = DependencyProperty.Register(
            "HighlightText", typeof(bool), typeof(GcCharMask), new FrameworkPropertyMetadata(false));

        public static readonly DependencyProperty ClipContentProperty = DependencyProperty.Register(
            "ClipContent", typeof(ClipContent), typeof(GcCharMask), new FrameworkPropertyMetadata(default(ClipContent)));

        public static readonly DependencyProperty AcceptsCrLfProperty = DependencyProperty.Register(
            "AcceptsCrLf", typeof(CrLfMode), typeof(GcCharMask), new FrameworkPropertyMetadata(default(CrLfMode)));

        // The box presenter from the template.
        internal CharBoxPresenter _charBoxPresenter;
        // The editor that types into the boxes.
        internal MaskedTextEditor _editor;
        // The boxes.
        internal CharBoxCollection _go = new CharBoxCollection();

        /// <summary>
        /// True only while OnValueChanged assigns the editor's value; the finally block resets it
        /// even if that assignment throws.
        /// </summary>
        private bool _isSyncing;
        /// <summary>
        /// Marks a value coming from the editor, so OnValueChanged returns early instead of setting
        /// the editor from its own output.
        /// </summary>
        private bool _isUpdatingValue;
        private string _pendingSelectedText;

        static GcCharMask()
        {
            DefaultStyleKeyProperty.OverrideMetadata(typeof(GcCharMask), new FrameworkPropertyMetadata(typeof(GcCharMask)));
            // Runs once per type in the static constructor, not once per instance.
            MaskedTextEditor.RegisterEditorCommands(typeof(GcCharMask));
        }

        public GcCharMask()
        {
            // The editor exists before any template is applied, so Value changes made before
            // OnApplyTemplate still reach it.
            _editor = new MaskedTextEditor(this);
        }

        internal new MaskedTextEditor Editor
        {
            get { return _editor; }
        }

        internal CharBoxPresenter CharBoxPresenter
        {
            get { return _charBoxPresenter; }
        }

        internal CharBoxCollection CharBoxes
        {
            get { return _go; }
        }

        /// <summary>
        /// The element that takes keyboard focus for the control.
        /// </summary>
        internal UIElement FocusTarget
        {
            get { return this; }
        }

        /// <summary>
        /// True while the control hands its value to the editor; a selected text set meanwhile
        /// waits in PendingSelectedText.
        /// </summary>
        internal bool IsSyncing
        {
            get { return _isSyncing; }
        }

        internal string PendingSelectedText
        {
            get { return _pendingSelectedText; }
            set { _pendingSelectedText = value; }
        }

        public string Value
        {
            get { return (string)GetValue(ValueProperty); }
            set { SetValue(ValueProperty, value); }
        }

        public bool ShowRecommendedValue
        {
            get { return (bool)GetValue(ShowRecommendedValueProperty); }
            set { SetValue(ShowRecommendedValueProperty, value); }
        }

        public Brush SelectionBackground
        {
            get { return (Brush)GetValue(SelectionBackgroundProperty); }
            set { SetValue(SelectionBackgroundProperty, value); }
        }

        public bool HighlightText
        {
            get { return (bool)GetValue(HighlightTextProperty); }
            set { SetValue(HighlightTextProperty, value); }
        }

        public ClipContent ClipContent
        {
            get { return (ClipContent)GetValue(ClipContentProperty); }
            set { SetValue(ClipContentProperty, value); }
        }

        public CrLfMode AcceptsCrLf
        {
            get { return (CrLfMode)GetValue(AcceptsCrLfProperty); }
            set { SetValue(AcceptsCrLfProperty, value); }
        }

        public override void OnApplyTemplate()
        {
            base.OnApplyTemplate();
            // The as cast yields null when the part is missing or is not a CharBoxPresenter.
            _charBoxPresenter = GetTemplateChild(CharBoxPresenterPartName) as CharBoxPresenter;
            if (_charBoxPresenter != null)
            {
                // The presenter gets its owner before the first sync for the new template.
                _charBoxPresenter.Owner = this;
                RefreshCharBoxes();
            }
        }

        /// <summary>
        /// Takes the editor's text into the Text property.
        /// </summary>
        internal void UpdateText(string text)
        {
            SetTextFromEditor(text);
        }

        /// <summary>
        /// Takes the editor's value into the Value property without handing it back to the editor.
        /// </summary>
        internal void UpdateValue(string value)
        {
            _isUpdatingValue = true;
            try
            {
                // SetCurrentValue changes the value without replacing a binding on Value, so a
                // bound source still receives what the editor produced.
                SetCurrentValue(ValueProperty, value ?? string.Empty);
            }
            finally
            {
                _isUpdatingValue = false;
            }
        }

        /// <summary>
        /// Lays the boxes out again after their number or contents changed.
        /// </summary>
        internal void RefreshCharBoxes()
        {
            if (_charBoxPresenter != null)
            {
                _charBoxPresenter.SyncCharBox();
            }
        }

        private static void OnValueChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            GcCharMask mask = (GcCharMask)d;
            // The value came from the editor through UpdateValue, so there is nothing to hand
            // back.
            if (mask._isUpdatingValue)
            {
                return;
            }
            mask._isSyncing = true;
            try
            {
                // Assigning the editor's value may lead the editor to call UpdateValue or set
                // PendingSelectedText; IsSyncing lets it tell this push apart.
                mask._editor.Value = (string)e.NewValue;
            }
            finally
            {
                mask._isSyncing = false;
            }
            if (mask._pendingSelectedText != null)
            {
                // The pending text is cleared before it is applied, so a value change raised from
                // inside the SelectedText assignment finds null and does not apply it twice. For
                // example, a pending "AB" is applied once, after the new value, and then
                // PendingSelectedText stays null.
                string text = mask._pendingSelectedText;
                mask._pendingSelectedText = null;
                mask._editor.SelectedText = text;
            }
        }

        /// <summary>
        /// Only ShowRecommendedValue uses this callback; it relays the change to RefreshCharBoxes.
        /// </summary>
        private static void OnBoxContentChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            ((GcCharMask)d).RefreshCharBoxes();
        }
    }
}
