using System.Collections.Specialized;
using System.ComponentModel;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Markup;

namespace GrapeCity.Wpf.SpreadSheet.CellType.Editors
{
    /// <summary>
    /// An input control whose text is made of fields: literal text the user cannot change, and
    /// pattern fields that take only the characters their pattern allows.
    /// </summary>
    [ContentProperty("Fields")]
    [TemplatePart(Name = "PART_FieldsPresenter", Type = typeof(FieldsPresenter))]
    public class GcMask : FieldsEditorControl
    {
        #region 依存プロパティ

        public static readonly DependencyProperty AutoConvertProperty = DependencyProperty.Register(
            "AutoConvert", typeof(bool), typeof(GcMask), new FrameworkPropertyMetadata(true, FrameworkPropertyMetadataOptions.Inherits, OnEditorPropertyChanged));

        public static readonly DependencyProperty PromptCharProperty = DependencyProperty.Register(
            "PromptChar", typeof(char), typeof(GcMask), new FrameworkPropertyMetadata('_', FrameworkPropertyMetadataOptions.Inherits | FrameworkPropertyMetadataOptions.AffectsMeasure, OnEditorPropertyChanged));

        public static readonly DependencyProperty ShowLiteralsProperty = DependencyProperty.Register(
            "ShowLiterals", typeof(ShowLiterals), typeof(GcMask), new FrameworkPropertyMetadata(ShowLiterals.Always, OnEditorPropertyChanged));

        public static readonly DependencyProperty RecommendedValueProperty = DependencyProperty.Register(
            "RecommendedValue", typeof(string), typeof(GcMask), new FrameworkPropertyMetadata(null));

        public static readonly DependencyProperty ShowRecommendedValueProperty = DependencyProperty.Register(
            "ShowRecommendedValue", typeof(bool), typeof(GcMask), new FrameworkPropertyMetadata(false));

        public static readonly DependencyProperty TabActionProperty = DependencyProperty.Register(
            "TabAction", typeof(TabAction), typeof(GcMask), new FrameworkPropertyMetadata(TabAction.Control));

        public static readonly DependencyProperty SpinButtonVisibilityProperty = DependencyProperty.Register(
            "SpinButtonVisibility", typeof(ButtonVisibility), typeof(GcMask), new FrameworkPropertyMetadata(ButtonVisibility.NotShown));

        public static readonly DependencyProperty SpinButtonStyleProperty = DependencyProperty.Register(
            "SpinButtonStyle", typeof(Style), typeof(GcMask), new FrameworkPropertyMetadata(null));

        public static readonly DependencyProperty ExitOnLastCharProperty = DependencyProperty.Register(
            "ExitOnLastChar", typeof(bool), typeof(GcMask), new FrameworkPropertyMetadata(false, OnEditorPropertyChanged));

        #endregion 依存プロパティ

        /// <summary>
        /// The name of the template part that shows the input container.
        /// </summary>
        internal const string FieldsPresenterPartName = "PART_FieldsPresenter";

        readonly FieldCollection _fields;
        MaskFieldSet _fieldSet;
        readonly MaskEditor _editor;
        InputContainer _inputContainer;

        static GcMask()
        {
            DefaultStyleKeyProperty.OverrideMetadata(typeof(GcMask), new FrameworkPropertyMetadata(typeof(GcMask)));
            MaskEditor.RegisterCommands(typeof(GcMask));
        }

        public GcMask()
        {
            _fields = new FieldCollection();
            _editor = new MaskEditor(this);
            _fields.CollectionChanged += OnFieldsChanged;
        }

        /// <summary>
        /// A mask made for a cell; the cell types pass no settings here, the cell type applies
        /// them afterwards.
        /// </summary>
        internal GcMask(MaskFieldSet fieldSet)
            : this()
        {
            if (fieldSet != null)
            {
                foreach (MaskField field in fieldSet.Fields)
                {
                    _fields.Add(field);
                }
            }
        }

        #region プロパティ

        /// <summary>
        /// The fields, in the order they make the text.
        /// </summary>
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
        public FieldCollection Fields
        {
            get { return _fields; }
        }

        public bool AutoConvert
        {
            get { return (bool)GetValue(AutoConvertProperty); }
            set { SetValue(AutoConvertProperty, value); }
        }

        public char PromptChar
        {
            get { return (char)GetValue(PromptCharProperty); }
            set { SetValue(PromptCharProperty, value); }
        }

        public ShowLiterals ShowLiterals
        {
            get { return (ShowLiterals)GetValue(ShowLiteralsProperty); }
            set { SetValue(ShowLiteralsProperty, value); }
        }

        /// <summary>
        /// The text offered to the user while the mask is empty.
        /// </summary>
        public string RecommendedValue
        {
            get { return (string)GetValue(RecommendedValueProperty); }
            set { SetValue(RecommendedValueProperty, value); }
        }

        public bool ShowRecommendedValue
        {
            get { return (bool)GetValue(ShowRecommendedValueProperty); }
            set { SetValue(ShowRecommendedValueProperty, value); }
        }

        public TabAction TabAction
        {
            get { return (TabAction)GetValue(TabActionProperty); }
            set { SetValue(TabActionProperty, value); }
        }

        /// <summary>
        /// Whether typing the last character of the last field moves the focus to the next
        /// control.
        /// </summary>
        public bool ExitOnLastChar
        {
            get { return (bool)GetValue(ExitOnLastCharProperty); }
            set { SetValue(ExitOnLastCharProperty, value); }
        }

        #endregion プロパティ

        #region メソッド

        public ButtonVisibility SpinButtonVisibility
        {
            get { return (ButtonVisibility)GetValue(SpinButtonVisibilityProperty); }
            set { SetValue(SpinButtonVisibilityProperty, value); }
        }

        public Style SpinButtonStyle
        {
            get { return (Style)GetValue(SpinButtonStyleProperty); }
            set { SetValue(SpinButtonStyleProperty, value); }
        }

        /// <summary>
        /// The field set the mask shows; setting it replaces the fields by the set's fields.
        /// </summary>
        public MaskFieldSet FieldSet
        {
            get { return _fieldSet; }
            set
            {
                _fieldSet = value;
                _fields.Clear();
                if (value != null)
                {
                    foreach (MaskField maskField in value.Fields)
                    {
                        _fields.Add(maskField);
                    }
                }
            }
        }

        /// <summary>
        /// What was entered, without the literals: the texts of the fields that take input, in
        /// order. Setting it fills those fields in order, each with as many characters as it takes;
        /// a field whose pattern refuses its characters is left empty.
        /// </summary>
        public string Value
        {
            get
            {
                System.Text.StringBuilder value = new System.Text.StringBuilder();
                foreach (Field item in _fields)
                {
                    if (item.IsInputable && item.Segment != null)
                    {
                        value.Append(item.Segment.Text);
                    }
                }
                return value.ToString();
            }
            set
            {
                string rest = value ?? string.Empty;
                foreach (Field item in _fields)
                {
                    MaskField maskField = item as MaskField;
                    if (maskField == null || !maskField.IsInputable || maskField.Segment == null)
                    {
                        continue;
                    }
                    int length = System.Math.Min(rest.Length, maskField.Segment.MaximumLength);
                    try
                    {
                        maskField.SetText(rest.Substring(0, length));
                    }
                    catch (System.ArgumentException)
                    {
                        maskField.SetText(null);
                    }
                    rest = rest.Substring(length);
                }
            }
        }

        /// <summary>
        /// The text the mask shows.
        /// </summary>
        public string DisplayText
        {
            get { return Text; }
        }

        /// <summary>
        /// The field the caret stands in.
        /// </summary>
        public MaskField ActiveField
        {
            get { return _editor.ActiveField as MaskField; }
            set
            {
                if (value != null && _fields.Contains(value))
                {
                    value.BeginEdit();
                }
            }
        }

        /// <summary>
        /// The input container the template shows.
        /// </summary>
        internal InputContainer TemplateInputContainer
        {
            get { return _inputContainer; }
        }

        public void Clear()
        {
            _editor.Clear();
        }

        /// <summary>
        /// After a value was put in from outside: the fields show their segments' texts again.
        /// </summary>
        internal void RefreshFieldText()
        {
            _editor.UpdateFieldText();
            _editor.Refresh();
        }

        /// <summary>
        /// Where the caret stands in the text.
        /// </summary>
        public int CaretIndex
        {
            get
            {
                if (_editor.CaretPosition.IsEmpty)
                {
                    return 0;
                }
                return GrapeCity.Windows.Text.CharPosition.GetAbsoluteOffset(_editor.CaretPosition, _editor.Segments);
            }
        }

        /// <summary>
        /// Whether the mask shows a hover highlight; a display-only mask does not.
        /// </summary>
        internal virtual bool SupportsHoverHighlight
        {
            get { return true; }
        }

        /// <summary>
        /// The input container the template shows; null for a mask that only displays.
        /// </summary>
        internal virtual InputContainer GetInputContainer()
        {
            if (_inputContainer == null)
            {
                _inputContainer = new MaskInputContainer(_editor);
            }
            return _inputContainer;
        }

        /// <summary>
        /// Forgets what was edited: the text counts as unchanged again.
        /// </summary>
        internal virtual void ResetEditState()
        {
            _editor.Modified = false;
        }

        /// <summary>
        /// Takes the state a cell hands its editor when the edit ends; a mask outside a cell has
        /// none to take.
        /// </summary>
        internal virtual void ApplyCellState(EditStateInfo state)
        {
        }

        /// <summary>
        /// Raised for each change of the text, as a text box raises it.
        /// </summary>
        protected virtual void OnTextChanged(TextChangedEventArgs e)
        {
        }

        protected override void OnTextPropertyChanged(string oldText, string newText)
        {
            base.OnTextPropertyChanged(oldText, newText);
            OnTextChanged(new TextChangedEventArgs(System.Windows.Controls.Primitives.TextBoxBase.TextChangedEvent, UndoAction.None));
        }

        /// <summary>
        /// The typing part (the input container) goes into the template's fields presenter.
        /// </summary>
        public override void OnApplyTemplate()
        {
            base.OnApplyTemplate();
            InputContainer container = GetInputContainer();
            if (container != null)
            {
                ContentControl oldPresenter = container.Parent as ContentControl;
                if (oldPresenter != null)
                {
                    oldPresenter.Content = null;
                }
            }
            FieldsPresenter presenter = GetTemplateChild(FieldsPresenterPartName) as FieldsPresenter;
            if (presenter != null)
            {
                presenter.Content = container;
            }
            _editor.OnFieldsCollectionChanged(new NotifyCollectionChangedEventArgs(NotifyCollectionChangedAction.Reset));
        }

        void OnFieldsChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            if (e.NewItems != null)
            {
                foreach (object item in e.NewItems)
                {
                    AddLogicalField(item);
                }
            }
            if (e.OldItems != null)
            {
                foreach (object item in e.OldItems)
                {
                    RemoveLogicalField(item);
                }
            }
            _editor.OnFieldsCollectionChanged(e);
        }

        static void OnEditorPropertyChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            GcMask mask = (GcMask)d;
            if (mask._editor != null)
            {
                mask._editor.OnOwnerPropertyChanged(e);
            }
        }

        #endregion メソッド
    }
}
