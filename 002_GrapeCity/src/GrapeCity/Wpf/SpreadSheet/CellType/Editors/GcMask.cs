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
    [TemplatePart(Name = "PART_ContentHost", Type = typeof(Decorator))]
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

        public static readonly DependencyProperty ExitOnLastCharProperty = DependencyProperty.Register(
            "ExitOnLastChar", typeof(bool), typeof(GcMask), new FrameworkPropertyMetadata(false, OnEditorPropertyChanged));

        #endregion 依存プロパティ

        readonly FieldCollection _fields;
        readonly MaskEditor _editor;
        MaskInputContainer _inputContainer;

        static GcMask()
        {
            DefaultStyleKeyProperty.OverrideMetadata(typeof(GcMask), new FrameworkPropertyMetadata(typeof(GcMask)));
            MaskEditor.RegisterCommands(typeof(GcMask));
        }

        public GcMask()
        {
            _fields = new FieldCollection(this);
            _editor = new MaskEditor(this);
            _fields.CollectionChanged += OnFieldsChanged;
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

        /// <summary>
        /// The typing part (the input container) goes into the template's content host.
        /// </summary>
        public override void OnApplyTemplate()
        {
            base.OnApplyTemplate();
            if (_inputContainer == null)
            {
                _inputContainer = new MaskInputContainer(_editor);
            }
            Decorator host = _inputContainer.Parent as Decorator;
            if (host != null)
            {
                host.Child = null;
            }
            host = GetTemplateChild("PART_ContentHost") as Decorator;
            if (host != null)
            {
                host.Child = _inputContainer;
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
