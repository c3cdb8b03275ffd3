using System;
using System.Collections.Specialized;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

namespace GrapeCity.Wpf.SpreadSheet.CellType.Editors
{
    /// <summary>
    /// The date-time editor: the date is typed part by part in the input fields of its field set,
    /// shown through its display fields while the control is not active, and picked from the
    /// drop-down calendar. Value is the date (null for none); Number is the same date as the
    /// number yyyyMMddHHmmss.
    /// </summary>
    [TemplatePart(Name = ContentHostPartName, Type = typeof(Decorator))]
    [TemplatePart(Name = DropDownWindowPartName, Type = typeof(DropDownWindow))]
    public class GcDateTime : FieldsEditorControl, IDropDown
    {
        private const string ContentHostPartName = "PART_ContentHost";
        private const string DropDownWindowPartName = "PART_DropDownWindow";
        internal const string DefaultFieldSetPattern = "yyyy/MM/dd";

        public static readonly DependencyProperty ValueProperty = DependencyProperty.Register(
            "Value", typeof(DateTime?), typeof(GcDateTime),
            new FrameworkPropertyMetadata(null, FrameworkPropertyMetadataOptions.BindsTwoWayByDefault, OnValueChanged));

        public static readonly DependencyProperty NumberProperty = DependencyProperty.Register(
            "Number", typeof(long), typeof(GcDateTime),
            new FrameworkPropertyMetadata(0L, FrameworkPropertyMetadataOptions.BindsTwoWayByDefault, OnNumberChanged));

        public static readonly DependencyProperty MinDateProperty = DependencyProperty.Register(
            "MinDate", typeof(DateTime), typeof(GcDateTime),
            new FrameworkPropertyMetadata(DateTime.MinValue, OnRangeChanged));

        public static readonly DependencyProperty MaxDateProperty = DependencyProperty.Register(
            "MaxDate", typeof(DateTime), typeof(GcDateTime),
            new FrameworkPropertyMetadata(DateTime.MaxValue, OnRangeChanged, CoerceMaxDate));

        public static readonly DependencyProperty FieldSetProperty = DependencyProperty.Register(
            "FieldSet", typeof(DateFieldSet), typeof(GcDateTime),
            new FrameworkPropertyMetadata(null, OnFieldSetChanged, CoerceFieldSet));

        public static readonly DependencyProperty DisplayFieldSetProperty = DependencyProperty.Register(
            "DisplayFieldSet", typeof(DateDisplayFieldSet), typeof(GcDateTime),
            new FrameworkPropertyMetadata(null, OnDisplayFieldSetChanged));

        public static readonly DependencyProperty ControlValidatorSetProperty = DependencyProperty.Register(
            "ControlValidatorSet", typeof(ControlValidatorSet), typeof(GcDateTime),
            new FrameworkPropertyMetadata(null, OnControlValidatorSetChanged));

        public static readonly DependencyProperty RecommendedValueProperty = DependencyProperty.Register(
            "RecommendedValue", typeof(DateTime?), typeof(GcDateTime), new FrameworkPropertyMetadata(null));

        public static readonly DependencyProperty DefaultActiveFieldIndexProperty = DependencyProperty.Register(
            "DefaultActiveFieldIndex", typeof(int), typeof(GcDateTime), new FrameworkPropertyMetadata(0, OnDefaultActiveFieldIndexChanged));

        public static readonly DependencyProperty ValidationTriggerProperty = DependencyProperty.Register(
            "ValidationTrigger", typeof(ValidationTrigger), typeof(GcDateTime), new FrameworkPropertyMetadata(ValidationTrigger.LostFocus));

        public static readonly DependencyProperty FieldsEditModeProperty = DependencyProperty.Register(
            "FieldsEditMode", typeof(FieldsEditMode), typeof(GcDateTime),
            new FrameworkPropertyMetadata(FieldsEditMode.LeftSide, OnFieldsEditModeChanged));

        public static readonly DependencyProperty IsDropDownOpenProperty = DependencyProperty.Register(
            "IsDropDownOpen", typeof(bool), typeof(GcDateTime),
            new FrameworkPropertyMetadata(false, FrameworkPropertyMetadataOptions.BindsTwoWayByDefault, OnIsDropDownOpenChanged));

        private static readonly DependencyPropertyKey IsInvalidTextPropertyKey = DependencyProperty.RegisterReadOnly(
            "IsInvalidText", typeof(bool), typeof(GcDateTime), new FrameworkPropertyMetadata(false));

        public static readonly DependencyProperty IsInvalidTextProperty = IsInvalidTextPropertyKey.DependencyProperty;

        /// <summary>
        /// Puts the current date and time into the control (F5).
        /// </summary>
        public static readonly RoutedCommand SetNowCommand = new RoutedCommand("SetNow", typeof(GcDateTime));

        /// <summary>
        /// Opens or closes the drop-down calendar (Alt+Up, Alt+Down, F4).
        /// </summary>
        public static readonly RoutedCommand SwitchDropDownCommand = new RoutedCommand("SwitchDropDown", typeof(GcDateTime));

        /// <summary>
        /// Puts the recommended value into the control (Ctrl+Enter).
        /// </summary>
        public static readonly RoutedCommand ApplyRecommendedValueCommand = new RoutedCommand("ApplyRecommendedValue", typeof(GcDateTime));

        private readonly DateFieldsEditor _editor;
        private readonly DateInputContainer _inputContainer;
        private readonly GcDropDownCalendar _calendar;
        private readonly ValidValueCache _validValueCache = new ValidValueCache();
        private Decorator _contentHost;
        private DropDownWindow _dropDownWindow;
        private bool _isValueSet;
        private bool _isNumberSet;

        static GcDateTime()
        {
            var type = typeof(GcDateTime);
            DefaultStyleKeyProperty.OverrideMetadata(type, new FrameworkPropertyMetadata(type));
        }

        public GcDateTime()
        {
            _editor = new DateFieldsEditor(this);
            _inputContainer = new DateInputContainer(_editor);
            _calendar = new GcDropDownCalendar();
            _calendar.SelectedDateChanged += OnCalendarDatePicked;
            _editor.EditMode = FieldsEditMode;
        }

        public DateTime? Value
        {
            get { return (DateTime?)GetValue(ValueProperty); }
            set { SetValue(ValueProperty, value); }
        }

        public long Number
        {
            get { return (long)GetValue(NumberProperty); }
            set { SetValue(NumberProperty, value); }
        }

        public DateTime MinDate
        {
            get { return (DateTime)GetValue(MinDateProperty); }
            set { SetValue(MinDateProperty, value); }
        }

        public DateTime MaxDate
        {
            get { return (DateTime)GetValue(MaxDateProperty); }
            set { SetValue(MaxDateProperty, value); }
        }

        /// <summary>
        /// The input fields the date is typed in; a control without one gets the default
        /// yyyy/MM/dd.
        /// </summary>
        public DateFieldSet FieldSet
        {
            get { return (DateFieldSet)GetValue(FieldSetProperty); }
            set { SetValue(FieldSetProperty, value); }
        }

        /// <summary>
        /// The display fields that show the date while the control is not active.
        /// </summary>
        public DateDisplayFieldSet DisplayFieldSet
        {
            get { return (DateDisplayFieldSet)GetValue(DisplayFieldSetProperty); }
            set { SetValue(DisplayFieldSetProperty, value); }
        }

        public DateDisplayFieldCollection DisplayFields
        {
            get
            {
                DateDisplayFieldSet set = DisplayFieldSet;
                return set == null ? null : set.DisplayFields;
            }
        }

        public ControlValidatorSet ControlValidatorSet
        {
            get { return (ControlValidatorSet)GetValue(ControlValidatorSetProperty); }
            set { SetValue(ControlValidatorSetProperty, value); }
        }

        /// <summary>
        /// The date Ctrl+Enter puts into the control.
        /// </summary>
        public DateTime? RecommendedValue
        {
            get { return (DateTime?)GetValue(RecommendedValueProperty); }
            set { SetValue(RecommendedValueProperty, value); }
        }

        /// <summary>
        /// The input field that is active when the control gets the focus.
        /// </summary>
        public int DefaultActiveFieldIndex
        {
            get { return (int)GetValue(DefaultActiveFieldIndexProperty); }
            set { SetValue(DefaultActiveFieldIndexProperty, value); }
        }

        public ValidationTrigger ValidationTrigger
        {
            get { return (ValidationTrigger)GetValue(ValidationTriggerProperty); }
            set { SetValue(ValidationTriggerProperty, value); }
        }

        public FieldsEditMode FieldsEditMode
        {
            get { return (FieldsEditMode)GetValue(FieldsEditModeProperty); }
            set { SetValue(FieldsEditModeProperty, value); }
        }

        public bool IsDropDownOpen
        {
            get { return (bool)GetValue(IsDropDownOpenProperty); }
            set { SetValue(IsDropDownOpenProperty, value); }
        }

        /// <summary>
        /// Something is typed that does not make a date.
        /// </summary>
        public bool IsInvalidText
        {
            get { return (bool)GetValue(IsInvalidTextProperty); }
            internal set { SetValue(IsInvalidTextPropertyKey, value); }
        }

        /// <summary>
        /// No date and nothing typed.
        /// </summary>
        public bool IsEmpty
        {
            get { return !Value.HasValue && _editor.ValueHolder.IsFullyEmpty; }
        }

        /// <summary>
        /// The drop-down of the template, which shows the calendar.
        /// </summary>
        public DropDownWindow DropDownWindow
        {
            get { return _dropDownWindow; }
        }

        bool IDropDown.AllowDropDownOpen
        {
            get { return IsEnabled && !IsReadOnly && _dropDownWindow != null; }
        }

        bool IDropDown.AutoOpenDropDown
        {
            get { return false; }
        }

        // What the date editor reads and sets.

        /// <summary>
        /// Sets Value from the editor.
        /// </summary>
        internal void SetValueFromEditor(DateTime? value)
        {
            SetCurrentValue(ValueProperty, value);
        }

        /// <summary>
        /// Sets Number from the editor.
        /// </summary>
        internal void SetNumberFromEditor(long value)
        {
            SetCurrentValue(NumberProperty, value);
        }

        /// <summary>
        /// The input field at an index of the field set, or null.
        /// </summary>
        internal Field GetInputField(int index)
        {
            DateFieldSet set = FieldSet;
            if (set == null || index < 0 || index >= set.FieldsInternal.Count)
            {
                return null;
            }
            return set.FieldsInternal[index] as Field;
        }

        /// <summary>
        /// The field set has input fields, so typed dates are kept within MinDate..MaxDate.
        /// </summary>
        internal bool HasInputFields
        {
            get { return FieldSet != null && FieldSet.HasFields; }
        }

        /// <summary>
        /// Value was set from outside since the control was made.
        /// </summary>
        internal bool IsValueSet
        {
            get { return _isValueSet; }
        }

        /// <summary>
        /// Number was set from outside since the control was made.
        /// </summary>
        internal bool IsNumberSet
        {
            get { return _isNumberSet; }
        }

        /// <summary>
        /// The last valid date, to go back to when a typed date is refused.
        /// </summary>
        internal ValidValueCache LastValidValue
        {
            get { return _validValueCache; }
        }

        /// <summary>
        /// Neither input fields nor display fields could show a date, so the editor drops one.
        /// </summary>
        internal bool HasNoDateFields
        {
            get { return !HasInputFields && (DisplayFieldSet == null || !DisplayFieldSet.HasFields); }
        }

        public override void OnApplyTemplate()
        {
            if (_contentHost != null)
            {
                _contentHost.Child = null;
            }
            if (_dropDownWindow != null)
            {
                _dropDownWindow.Content = null;
            }
            base.OnApplyTemplate();
            _contentHost = GetTemplateChild(ContentHostPartName) as Decorator;
            if (_contentHost != null)
            {
                _contentHost.Child = _inputContainer;
            }
            _dropDownWindow = GetTemplateChild(DropDownWindowPartName) as DropDownWindow;
            if (_dropDownWindow != null)
            {
                _dropDownWindow.Content = _calendar;
                _dropDownWindow.IsOpen = IsDropDownOpen;
            }
        }

        /// <summary>
        /// Focus given to the control goes on to its input container, where the keys and the caret
        /// of the fields are handled.
        /// </summary>
        protected override void OnGotKeyboardFocus(KeyboardFocusChangedEventArgs e)
        {
            base.OnGotKeyboardFocus(e);
            if (e.NewFocus == this)
            {
                _inputContainer.Focus();
            }
        }

        protected override void OnPropertyChanged(DependencyPropertyChangedEventArgs e)
        {
            base.OnPropertyChanged(e);
            if (e.Property == SpinIncrementProperty)
            {
                _editor.OnSpinIncrementChanged(e);
            }
        }

        private static void OnValueChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            GcDateTime control = (GcDateTime)d;
            if (control._editor.IsSyncingValue)
            {
                return;
            }
            control._isValueSet = true;
            control._editor.Value = (DateTime?)e.NewValue;
        }

        private static void OnNumberChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            GcDateTime control = (GcDateTime)d;
            if (control._editor.IsSyncingNumber)
            {
                return;
            }
            control._isNumberSet = true;
            control._editor.Number = (long)e.NewValue;
        }

        private static void OnRangeChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            GcDateTime control = (GcDateTime)d;
            if (e.Property == MinDateProperty)
            {
                d.CoerceValue(MaxDateProperty);
            }
            control._editor.MinDateLimit = control.MinDate;
            control._editor.MaxDateLimit = control.MaxDate;
            control._calendar.MinDate = control.MinDate;
            control._calendar.MaxDate = control.MaxDate;
        }

        private static object CoerceMaxDate(DependencyObject d, object baseValue)
        {
            DateTime min = ((GcDateTime)d).MinDate;
            return (DateTime)baseValue < min ? min : baseValue;
        }

        /// <summary>
        /// A control without a field set gets one in the default input format.
        /// </summary>
        private static object CoerceFieldSet(DependencyObject d, object baseValue)
        {
            return baseValue ?? new DateFieldSet(DefaultFieldSetPattern);
        }

        private static void OnFieldSetChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            GcDateTime control = (GcDateTime)d;
            DateFieldSet oldSet = e.OldValue as DateFieldSet;
            DateFieldSet newSet = e.NewValue as DateFieldSet;
            if (oldSet != null)
            {
                oldSet.FieldsInternal.CollectionChanged -= control.OnFieldsChanged;
            }
            if (newSet != null)
            {
                newSet.FieldsInternal.CollectionChanged += control.OnFieldsChanged;
            }
            control._editor.OnFieldsCollectionChanged(new NotifyCollectionChangedEventArgs(NotifyCollectionChangedAction.Reset));
        }

        private void OnFieldsChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            _editor.OnFieldsCollectionChanged(e);
        }

        private static void OnDisplayFieldSetChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            GcDateTime control = (GcDateTime)d;
            DateDisplayFieldSet oldSet = e.OldValue as DateDisplayFieldSet;
            DateDisplayFieldSet newSet = e.NewValue as DateDisplayFieldSet;
            if (oldSet != null)
            {
                oldSet.DisplayFields.CollectionChanged -= control.OnDisplayFieldsChanged;
            }
            if (newSet != null)
            {
                newSet.DisplayFields.CollectionChanged += control.OnDisplayFieldsChanged;
            }
            control._editor.OnDisplayFieldsChanged(new NotifyCollectionChangedEventArgs(NotifyCollectionChangedAction.Reset));
        }

        private void OnDisplayFieldsChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            _editor.OnDisplayFieldsChanged(e);
        }

        private static void OnControlValidatorSetChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            ((GcDateTime)d)._editor.OnControlValidatorSetChanged(e);
        }

        private static void OnDefaultActiveFieldIndexChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            ((GcDateTime)d)._editor.OnDefaultActiveFieldChanged();
        }

        private static void OnFieldsEditModeChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            ((GcDateTime)d)._editor.EditMode = (FieldsEditMode)e.NewValue;
        }

        /// <summary>
        /// Opening the drop-down shows the control's date in the calendar (today's month without
        /// one).
        /// </summary>
        private static void OnIsDropDownOpenChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            GcDateTime control = (GcDateTime)d;
            bool open = (bool)e.NewValue;
            if (open)
            {
                control._calendar.DisplayMode = CalendarMode.Month;
                control._calendar.SelectedDate = control.Value.HasValue ? control.Value.Value.Date : (DateTime?)null;
            }
            if (control._dropDownWindow != null)
            {
                control._dropDownWindow.IsOpen = open;
            }
        }

        /// <summary>
        /// A day picked in the calendar becomes the date, keeping the control's time of day, and
        /// the drop-down closes.
        /// </summary>
        private void OnCalendarDatePicked(object sender, EventArgs e)
        {
            DateTime? picked = _calendar.SelectedDate;
            if (picked.HasValue && !IsReadOnly)
            {
                TimeSpan time = Value.HasValue ? Value.Value.TimeOfDay : TimeSpan.Zero;
                _editor.Value = picked.Value.Date + time;
            }
            SetCurrentValue(IsDropDownOpenProperty, false);
        }

        /// <summary>
        /// The last valid date of a control.
        /// </summary>
        internal sealed class ValidValueCache
        {
            internal DateTime? Date;
        }
    }
}
