/*
 * A mask field whose input is a ListSegment of choices built from Items. The segment is rebuilt
 * whenever the list is replaced or any of its contents change, and AutoConvert and PromptChar are
 * copied into it on every rebuild and whenever either property changes. Both are taken from GcMask
 * with Inherits, so a containing mask's values flow down unless the field sets its own. Once the
 * field has an edit host, a new choice list is applied through EditHost.Execute instead of by
 * direct assignment.
 */
using System.Collections.ObjectModel;
using System.Collections.Specialized;
using System.ComponentModel;
using System.Windows;
using GrapeCity.Windows.Text;

namespace GrapeCity.Wpf.SpreadSheet.CellType.Editors
{
    /// <summary>
    /// A mask field that takes one of a list of texts (<see cref="Items"/>): typing picks the
    /// item the text starts, spinning steps through the items.
    /// </summary>
    [DesignTimeVisible(false)]
    public sealed class MaskEnumerationField : MaskField
    {
        /// <summary>
        /// These three are assigned in the static constructor, so their AddOwner calls run after
        /// StaticInitialize; the inline registrations below run before it.
        /// </summary>
        public static readonly DependencyProperty AutoConvertProperty;

        public static readonly DependencyProperty PromptCharProperty;

        public static readonly DependencyProperty SpinIncrementProperty;

        public static readonly DependencyProperty AutoOpenDropDownProperty = DependencyProperty.Register(
            "AutoOpenDropDown", typeof(bool), typeof(MaskEnumerationField), new FrameworkPropertyMetadata(false));

        public static readonly DependencyProperty AllowDropDownOpenProperty = DependencyProperty.Register(
            "AllowDropDownOpen", typeof(bool), typeof(MaskEnumerationField), new FrameworkPropertyMetadata(true));

        public static readonly DependencyProperty IsDropDownOpenProperty = DependencyProperty.Register(
            "IsDropDownOpen", typeof(bool), typeof(MaskEnumerationField), new FrameworkPropertyMetadata(false));

        ListSegment _segment;
        ObservableCollection<StringItem> _items;

        static MaskEnumerationField()
        {
            StaticInitialize();
            System.Type type = typeof(MaskEnumerationField);
            // Default true and inherited; the change callback copies the new value into the
            // segment once it exists.
            AutoConvertProperty = GcMask.AutoConvertProperty.AddOwner(type, new FrameworkPropertyMetadata(true, FrameworkPropertyMetadataOptions.Inherits, OnAutoConvertChanged));
            // Default '_', inherited; AffectsMeasure makes a change re-measure the field.
            PromptCharProperty = GcMask.PromptCharProperty.AddOwner(type, new FrameworkPropertyMetadata('_', FrameworkPropertyMetadataOptions.Inherits | FrameworkPropertyMetadataOptions.AffectsMeasure, OnPromptCharChanged));
            // Default 1 and, unlike the two above, not inherited.
            SpinIncrementProperty = FieldsEditorControl.SpinIncrementProperty.AddOwner(type, new FrameworkPropertyMetadata(1));
            DefaultStyleKeyProperty.OverrideMetadata(type, new FrameworkPropertyMetadata(type));
        }

        /// <summary>
        /// The texts the field was made with.
        /// </summary>
        internal string[] _initialItems;

        public MaskEnumerationField()
        {
            // Assigning through the Items setter hooks CollectionChanged and builds the segment,
            // so even a field with no items has a segment with one blank choice.
            Items = new ObservableCollection<StringItem>();
        }

        /// <summary>
        /// A field offering the given texts.
        /// </summary>
        public MaskEnumerationField(string[] items)
        {
            _initialItems = items;
            ObservableCollection<StringItem> list = new ObservableCollection<StringItem>();
            if (items != null)
            {
                foreach (string item in items)
                {
                    // A null entry in the array is passed to StringItem as it is; RebuildSegment
                    // later turns a null value into an empty choice.
                    list.Add(new StringItem(item));
                }
            }
            // Assigned only once the list is full, so the segment is built once rather than once
            // per added item.
            Items = list;
        }

        #region Properties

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

        public int SpinIncrement
        {
            get { return (int)GetValue(SpinIncrementProperty); }
            set { SetValue(SpinIncrementProperty, value); }
        }

        public bool AutoOpenDropDown
        {
            get { return (bool)GetValue(AutoOpenDropDownProperty); }
            set { SetValue(AutoOpenDropDownProperty, value); }
        }

        public bool AllowDropDownOpen
        {
            get { return (bool)GetValue(AllowDropDownOpenProperty); }
            set { SetValue(AllowDropDownOpenProperty, value); }
        }

        public bool IsDropDownOpen
        {
            get { return (bool)GetValue(IsDropDownOpenProperty); }
            set { SetValue(IsDropDownOpenProperty, value); }
        }

        /// <summary>
        /// The texts the field offers; the segment follows every change of the list.
        /// </summary>
        public ObservableCollection<StringItem> Items
        {
            get { return _items; }
            set
            {
                // Unhooks the old list so its later edits no longer rebuild this field's segment.
                if (_items != null)
                {
                    _items.CollectionChanged -= OnItemsChanged;
                }
                // Null becomes an empty collection, so _items is never null once a constructor has
                // run.
                _items = value ?? new ObservableCollection<StringItem>();
                _items.CollectionChanged += OnItemsChanged;
                RebuildSegment();
            }
        }

        internal override ISegment Segment
        {
            get { return _segment; }
        }

        internal override bool IsInputable
        {
            get { return true; }
        }

        #endregion

        /// <summary>
        /// Every kind of change (add, remove, move, replace or reset) rebuilds all the choices; the
        /// event data is not read.
        /// </summary>
        void OnItemsChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            RebuildSegment();
        }

        /// <summary>
        /// The segment's choices are the items' texts, numbered in order; a field with no item
        /// offers a single blank, as a new item starts.
        /// </summary>
        void RebuildSegment()
        {
            ListSegment.ChoiceItem[] choices;
            if (_items.Count == 0)
            {
                // A null value from a fresh StringItem falls back to a single space, so the lone
                // choice text is never null.
                choices = new[] { new ListSegment.ChoiceItem(new StringItem().Value ?? " ", 0, null) };
            }
            else
            {
                choices = new ListSegment.ChoiceItem[_items.Count];
                for (int i = 0; i < _items.Count; i++)
                {
                    // Choice numbers follow list order, so items "A", "B", "C" get 0, 1, 2; a null
                    // item or value gives an empty text but still takes its number.
                    choices[i] = new ListSegment.ChoiceItem(_items[i] == null || _items[i].Value == null ? string.Empty : _items[i].Value, i, null);
                }
            }
            // The first call, from a constructor, creates the segment; later calls keep the same
            // segment object and only swap its items.
            if (_segment == null)
            {
                _segment = new ListSegment(choices);
            }
            else if (EditHost != null)
            {
                // Once the field has an edit host, the swap runs inside EditHost.Execute as a
                // callback rather than as a direct assignment.
                EditHost.Execute(new OperationCallback((target, context) => { _segment.Items = choices; }), false, true, false);
            }
            else
            {
                _segment.Items = choices;
            }
            // Copied on every rebuild as well as in the change callbacks, which skip while there
            // is no segment.
            _segment.AutoConvert = AutoConvert;
            _segment.PromptChar = PromptChar;
            SyncSegmentText();
        }

        static void OnAutoConvertChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            MaskEnumerationField field = (MaskEnumerationField)d;
            if (field._segment != null)
            {
                field._segment.AutoConvert = (bool)e.NewValue;
            }
        }

        static void OnPromptCharChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            MaskEnumerationField field = (MaskEnumerationField)d;
            if (field._segment != null)
            {
                field._segment.PromptChar = (char)e.NewValue;
                // Unlike an AutoConvert change, a prompt change also re-syncs the segment text.
                field.SyncSegmentText();
            }
        }
    }
}
