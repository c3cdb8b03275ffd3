/*
 * A WPF control that keeps no text state of its own: a TextEditor made in the constructor holds
 * it, and Format, AutoConvert, MaxLength, MaxLengthUnit, AcceptsCrLf, Multiline, EditMode and
 * ExitOnLastChar only pass through to that editor. When the template is applied, a
 * PureTextInputContainer built around the same editor becomes the content of the PART_ContentHost
 * part. The container is made once and reused on later template changes. Keyboard focus that lands
 * on the control itself is forwarded to it. A class-wide command puts RecommendedValue in on
 * Ctrl+Enter.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Input;
using System.Windows.Media;

namespace GrapeCity.Wpf.SpreadSheet.CellType.Editors
{
    /// <summary>
    /// A text input control: typed and pasted text is filtered by Format, limited by MaxLength
    /// (in characters or bytes) and its line breaks handled as AcceptsCrLf says; a watermark
    /// shows while it is empty.
    /// </summary>
    public class GcTextBox : EditBase
    {
        /// <summary>
        /// This template part must be a ContentControl; without it the input container is never
        /// shown and OnApplyTemplate stops after the base call.
        /// </summary>
        private const string ContentHostPartName = "PART_ContentHost";

        /// <summary>
        /// Bound for the whole class in the static constructor, so every instance answers it
        /// through the two static handlers below.
        /// </summary>
        public static readonly RoutedUICommand ApplyRecommendedValueCommand = new RoutedUICommand("Apply Recommended Value", "ApplyRecommendedValue", typeof(GcTextBox));

        /// <summary>
        /// AddOwner shares the TextBoxBase and TextBox properties themselves, so their defaults and
        /// metadata are the ones those classes registered.
        /// </summary>
        public static readonly DependencyProperty AcceptsTabProperty = TextBoxBase.AcceptsTabProperty.AddOwner(typeof(GcTextBox));
        public static readonly DependencyProperty AcceptsReturnProperty = TextBoxBase.AcceptsReturnProperty.AddOwner(typeof(GcTextBox));
        public static readonly DependencyProperty AutoWordSelectionProperty = TextBoxBase.AutoWordSelectionProperty.AddOwner(typeof(GcTextBox));
        public static readonly DependencyProperty MaxLinesProperty = TextBox.MaxLinesProperty.AddOwner(typeof(GcTextBox));
        public static readonly DependencyProperty MinLinesProperty = TextBox.MinLinesProperty.AddOwner(typeof(GcTextBox));
        public static readonly DependencyProperty TextWrappingProperty = TextBox.TextWrappingProperty.AddOwner(typeof(GcTextBox));

        /// <summary>
        /// The colour of the typed text; the watermark has its own.
        /// </summary>
        public static readonly DependencyProperty InnerForegroundProperty = DependencyProperty.Register(
            "InnerForeground", typeof(Brush), typeof(GcTextBox), new FrameworkPropertyMetadata(SystemColors.ControlTextBrush));

        public static readonly DependencyProperty TextTrimmingProperty = DependencyProperty.Register(
            "TextTrimming", typeof(TextTrimming), typeof(GcTextBox), new FrameworkPropertyMetadata(TextTrimming.None));

        public static readonly DependencyProperty WatermarkNullProperty = DependencyProperty.Register(
            "WatermarkNull", typeof(string), typeof(GcTextBox), new FrameworkPropertyMetadata(null));

        public static readonly DependencyProperty WatermarkDisplayNullProperty = DependencyProperty.Register(
            "WatermarkDisplayNull", typeof(string), typeof(GcTextBox), new FrameworkPropertyMetadata(null));

        /// <summary>
        /// Made once in the constructor and never replaced; every pass-through property and the
        /// input container share this one editor.
        /// </summary>
        private readonly TextEditor _editor;
        /// <summary>
        /// Null until a template with the content host is applied; after that it is kept, so a
        /// re-applied template gets the same container with its text.
        /// </summary>
        private PureTextInputContainer _inputContainer;

        static GcTextBox()
        {
            // Makes the control look up its default style by its own type rather than by
            // EditBase's.
            DefaultStyleKeyProperty.OverrideMetadata(typeof(GcTextBox), new FrameworkPropertyMetadata(typeof(GcTextBox)));
            CommandHelper.RegisterClassHandler(typeof(GcTextBox), ApplyRecommendedValueCommand, OnApplyRecommendedValue, OnCanApplyRecommendedValue, CommandHelper.CreateKeyGesture(Key.Enter, ModifierKeys.Control));
        }

        public GcTextBox()
        {
            _editor = new TextEditor(this);
        }

        /// <summary>
        /// Hides the base Editor with the concrete TextEditor type, so code in the assembly reaches
        /// the text-specific members without a cast.
        /// </summary>
        internal new TextEditor Editor
        {
            get { return _editor; }
        }

        #region Properties

        public bool AcceptsTab
        {
            get { return (bool)GetValue(AcceptsTabProperty); }
            set { SetValue(AcceptsTabProperty, value); }
        }

        public bool AcceptsReturn
        {
            get { return (bool)GetValue(AcceptsReturnProperty); }
            set { SetValue(AcceptsReturnProperty, value); }
        }

        public bool AutoWordSelection
        {
            get { return (bool)GetValue(AutoWordSelectionProperty); }
            set { SetValue(AutoWordSelectionProperty, value); }
        }

        public int MaxLines
        {
            get { return (int)GetValue(MaxLinesProperty); }
            set { SetValue(MaxLinesProperty, value); }
        }

        public int MinLines
        {
            get { return (int)GetValue(MinLinesProperty); }
            set { SetValue(MinLinesProperty, value); }
        }

        public TextWrapping TextWrapping
        {
            get { return (TextWrapping)GetValue(TextWrappingProperty); }
            set { SetValue(TextWrappingProperty, value); }
        }

        public Brush InnerForeground
        {
            get { return (Brush)GetValue(InnerForegroundProperty); }
            set { SetValue(InnerForegroundProperty, value); }
        }

        public TextTrimming TextTrimming
        {
            get { return (TextTrimming)GetValue(TextTrimmingProperty); }
            set { SetValue(TextTrimmingProperty, value); }
        }

        /// <summary>
        /// The watermark shown while the box is empty and being edited.
        /// </summary>
        public string WatermarkNull
        {
            get { return (string)GetValue(WatermarkNullProperty); }
            set { SetValue(WatermarkNullProperty, value); }
        }

        /// <summary>
        /// The watermark shown while the box is empty and not being edited.
        /// </summary>
        public string WatermarkDisplayNull
        {
            get { return (string)GetValue(WatermarkDisplayNullProperty); }
            set { SetValue(WatermarkDisplayNullProperty, value); }
        }

        /// <summary>
        /// The characters the box takes, in the text filter's format; empty takes every character.
        /// </summary>
        public string Format
        {
            get { return _editor.Format; }
            set { _editor.Format = value; }
        }

        /// <summary>
        /// Whether a character Format refuses is converted (half-width to full-width, kana) when a
        /// converted form passes.
        /// </summary>
        public bool AutoConvert
        {
            get { return _editor.AutoConvert; }
            set { _editor.AutoConvert = value; }
        }

        /// <summary>
        /// A negative value throws from the editor and leaves the old limit; 0 means no limit.
        /// </summary>
        public int MaxLength
        {
            get { return _editor.MaxLength; }
            set { _editor.MaxLength = value; }
        }

        public LengthUnit MaxLengthUnit
        {
            get { return _editor.MaxLengthUnit; }
            set { _editor.MaxLengthUnit = value; }
        }

        /// <summary>
        /// Applied whenever text is filtered: Cut keeps only the text before the first line break,
        /// Filter drops every break, and other modes keep breaks only while Multiline is on.
        /// </summary>
        public CrLfMode AcceptsCrLf
        {
            get { return _editor.AcceptsCrLf; }
            set { _editor.AcceptsCrLf = value; }
        }

        /// <summary>
        /// Changing it makes the editor re-coerce AcceptsReturn and TextWrapping on the container;
        /// while it is off, input loses its line breaks unless AcceptsCrLf is Cut.
        /// </summary>
        public bool Multiline
        {
            get { return _editor.MultiLine; }
            set { _editor.MultiLine = value; }
        }

        public EditMode EditMode
        {
            get { return _editor.EditMode; }
            set { _editor.EditMode = value; }
        }

        /// <summary>
        /// Raises a key exit after an insert that fills MaxLength with the caret at the end; never
        /// fires while MaxLength is 0.
        /// </summary>
        public bool ExitOnLastChar
        {
            get { return _editor.ExitOnLastChar; }
            set { _editor.ExitOnLastChar = value; }
        }

        /// <summary>
        /// Off by default; while it is off Ctrl+Enter changes nothing and the command reports that
        /// it cannot run.
        /// </summary>
        public bool ShowRecommendedValue { get; set; }

        /// <summary>
        /// The text Ctrl+Enter puts in when ShowRecommendedValue is on.
        /// </summary>
        public string RecommendedValue { get; set; }

        #endregion

        /// <summary>
        /// The container gets the editor's text only when it is first made, because text set before
        /// any template existed had no container to be pushed to.
        /// </summary>
        public override void OnApplyTemplate()
        {
            base.OnApplyTemplate();
            ContentControl host = GetTemplateChild(ContentHostPartName) as ContentControl;
            if (host != null)
            {
                if (_inputContainer == null)
                {
                    _inputContainer = new PureTextInputContainer(_editor);
                    _inputContainer.SetText(_editor.Text);
                }
                // Content is set on every template application, so a new template's host receives
                // the existing container.
                host.Content = _inputContainer;
            }
        }

        /// <summary>
        /// Checking NewFocus against this control forwards only focus given to the control itself,
        /// not focus already moved into the container.
        /// </summary>
        protected override void OnGotKeyboardFocus(KeyboardFocusChangedEventArgs e)
        {
            base.OnGotKeyboardFocus(e);
            if (e.NewFocus == this && _inputContainer != null)
            {
                _inputContainer.Focus();
            }
        }

        private static void OnApplyRecommendedValue(object sender, ExecutedRoutedEventArgs e)
        {
            GcTextBox textBox = (GcTextBox)sender;
            // Read-only blocks the change; when the condition fails, Handled stays false and the
            // command keeps routing.
            if (textBox.ShowRecommendedValue && textBox.RecommendedValue != null && !textBox.IsReadOnly)
            {
                // Goes through the editor's Text setter, so the value is filtered and cut to
                // MaxLength: with no Format, MaxLength 4 in Char units turns "abcdef" into "abcd".
                textBox._editor.Text = textBox.RecommendedValue;
                textBox._editor.Select(textBox._editor.TextLength, 0);
                e.Handled = true;
            }
        }

        private static void OnCanApplyRecommendedValue(object sender, CanExecuteRoutedEventArgs e)
        {
            GcTextBox textBox = (GcTextBox)sender;
            // Unlike the executing handler, this one also requires IsEnabled; the query is marked
            // handled even when the answer is false, so it goes no further.
            e.CanExecute = textBox.ShowRecommendedValue && textBox.RecommendedValue != null && textBox.IsEnabled && !textBox.IsReadOnly;
            e.Handled = true;
        }
    }
}
