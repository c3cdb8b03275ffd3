/*
 * A WPF number input control that keeps a nullable decimal Value in step with a
 * NumberFieldsEditor, which owns the typed fields, the spin and the range limits. Values set from
 * outside are pushed into the editor while a suspend counter is raised. Values coming from the
 * editor arrive through SetValueFromEditor, whose flag makes OnValueChanged only raise
 * ValueChanged instead of pushing the value back. Field sets and display field sets are hooked
 * through collection-change handlers, which add or remove their fields as logical children and
 * forward each change to the editor. The template's content host receives the input container, and
 * its drop-down window follows IsDropDownOpen.
 */
using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;

namespace GrapeCity.Wpf.SpreadSheet.CellType.Editors
{
    /// <summary>
    /// A number input control: a sign, an integer part, a decimal separator, a decimal part and a
    /// trailing sign that are typed in as fields, with spin, range checks and display fields for
    /// the value while it is not being edited.
    /// </summary>
    public class GcNumber : FieldsEditorControl, IDropDown
    {
        /// <summary>
        /// Template part names looked up in OnApplyTemplate; when a template lacks a part, the
        /// matching field stays null and every use of it is skipped.
        /// </summary>
        private const string NumberPresenterPartName = "PART_NumberPresenter";
        private const string DropDownWindowPartName = "PART_DropDownWindow";
        private const string ContentHostPartName = "PART_ContentHost";

        public static readonly RoutedUICommand SwitchDropDownCommand = new RoutedUICommand("Switch Drop Down", "SwitchDropDown", typeof(GcNumber));
        public static readonly RoutedUICommand ThreeZeroCommand = new RoutedUICommand("Three Zero", "ThreeZero", typeof(GcNumber));
        public static readonly RoutedUICommand SetZeroCommand = new RoutedUICommand("Set Zero", "SetZero", typeof(GcNumber));
        public static readonly RoutedUICommand SwitchSignCommand = new RoutedUICommand("Switch Sign", "SwitchSign", typeof(GcNumber));
        public static readonly RoutedUICommand ApplyRecommendedValueCommand = new RoutedUICommand("Apply Recommended Value", "ApplyRecommendedValue", typeof(GcNumber));

        /// <summary>
        /// Binds two-way by default, so edits made in the fields reach a bound source;
        /// OnValueChanged decides whether the change must be pushed into the editor.
        /// </summary>
        public static readonly DependencyProperty ValueProperty = DependencyProperty.Register(
            "Value", typeof(decimal?), typeof(GcNumber), new FrameworkPropertyMetadata(null, FrameworkPropertyMetadataOptions.BindsTwoWayByDefault, OnValueChanged));

        /// <summary>
        /// Both limits default to the editor's own numeric bounds; OnRangeChanged hands each new
        /// limit to the editor and re-coerces RecommendedValue.
        /// </summary>
        public static readonly DependencyProperty MaxValueProperty = DependencyProperty.Register(
            "MaxValue", typeof(decimal), typeof(GcNumber), new FrameworkPropertyMetadata(NumberFieldsEditor.MaxNumericValue, OnRangeChanged));

        public static readonly DependencyProperty MinValueProperty = DependencyProperty.Register(
            "MinValue", typeof(decimal), typeof(GcNumber), new FrameworkPropertyMetadata(NumberFieldsEditor.MinNumericValue, OnRangeChanged));

        /// <summary>
        /// The null default never survives: CoerceFieldSet turns it into a fresh default set, and
        /// the constructor forces that coercion so the editor gets fields at once.
        /// </summary>
        public static readonly DependencyProperty FieldSetProperty = DependencyProperty.Register(
            "FieldSet", typeof(NumberFieldSet), typeof(GcNumber), new FrameworkPropertyMetadata(null, OnFieldSetChanged, CoerceFieldSet));

        public static readonly DependencyProperty DisplayFieldSetProperty = DependencyProperty.Register(
            "DisplayFieldSet", typeof(NumberDisplayFieldSet), typeof(GcNumber), new FrameworkPropertyMetadata(null, OnDisplayFieldSetChanged));

        /// <summary>
        /// No public setter exists; the coerce callback replaces any proposed value with the
        /// editor's numeric value while fields exist, so calling CoerceValue on this property
        /// refreshes it.
        /// </summary>
        public static readonly DependencyProperty RecommendedValueProperty = DependencyProperty.Register(
            "RecommendedValue", typeof(decimal), typeof(GcNumber), new FrameworkPropertyMetadata(0m, null, CoerceRecommendedValue));

        public static readonly DependencyProperty ControlValidatorSetProperty = DependencyProperty.Register(
            "ControlValidatorSet", typeof(ControlValidatorSet), typeof(GcNumber), new FrameworkPropertyMetadata(null, OnControlValidatorSetChanged));

        /// <summary>
        /// No change callback is registered, so setting the trigger does not notify the editor from
        /// this class.
        /// </summary>
        public static readonly DependencyProperty ValidationTriggerProperty = DependencyProperty.Register(
            "ValidationTrigger", typeof(ValidationTrigger), typeof(GcNumber), new FrameworkPropertyMetadata(ValidationTrigger.LostFocus));

        public static readonly DependencyProperty SpinModeProperty = DependencyProperty.Register(
            "SpinMode", typeof(NumberSpinMode), typeof(GcNumber), new FrameworkPropertyMetadata(NumberSpinMode.Field, OnSpinModeChanged));

        /// <summary>
        /// Two-way by default; the change callback reverts an opening to false when
        /// AllowDropDownOpen is false.
        /// </summary>
        public static readonly DependencyProperty IsDropDownOpenProperty = DependencyProperty.Register(
            "IsDropDownOpen", typeof(bool), typeof(GcNumber), new FrameworkPropertyMetadata(false, FrameworkPropertyMetadataOptions.BindsTwoWayByDefault, OnIsDropDownOpenChanged));

        /// <summary>
        /// Has no callback, so turning this off does not close a drop-down that is already open; in
        /// this class it is checked only when IsDropDownOpen becomes true.
        /// </summary>
        public static readonly DependencyProperty AllowDropDownOpenProperty = DependencyProperty.Register(
            "AllowDropDownOpen", typeof(bool), typeof(GcNumber), new FrameworkPropertyMetadata(true));

        public static readonly DependencyProperty AutoOpenDropDownProperty = DependencyProperty.Register(
            "AutoOpenDropDown", typeof(bool), typeof(GcNumber), new FrameworkPropertyMetadata(false));

        public static readonly RoutedEvent ValueChangedEvent = EventManager.RegisterRoutedEvent(
            "ValueChanged", RoutingStrategy.Bubble, typeof(RoutedEventHandler), typeof(GcNumber));

        public static readonly RoutedEvent SpinUpEvent = EventManager.RegisterRoutedEvent(
            "SpinUp", RoutingStrategy.Bubble, typeof(RoutedEventHandler), typeof(GcNumber));

        public static readonly RoutedEvent SpinDownEvent = EventManager.RegisterRoutedEvent(
            "SpinDown", RoutingStrategy.Bubble, typeof(RoutedEventHandler), typeof(GcNumber));

        /// <summary>
        /// Created in the constructor with this control as owner; every value, range, field and
        /// spin change is forwarded to it.
        /// </summary>
        private readonly NumberFieldsEditor _editor;
        /// <summary>
        /// Wraps the editor and is placed into the template's content host, where it takes keyboard
        /// focus.
        /// </summary>
        private readonly NumberInputContainer _inputContainer;
        private ContentControl _contentHost;
        private readonly RecommendedValueHolder _recommendedValueHolder = new RecommendedValueHolder();
        /// <summary>
        /// A counter rather than a flag, so nested pushes into the editor unwind correctly;
        /// IsValueSyncSuspended reports whether it is above zero.
        /// </summary>
        private int _valueSyncSuspendCount;
        /// <summary>
        /// Set only for the duration of SetValueFromEditor, so OnValueChanged can tell editor
        /// changes from outside changes.
        /// </summary>
        private bool _isSettingValueFromEditor;
        private DropDownWindow _dropDownWindow;

        // The element that shows the display fields, from the template.
        internal FrameworkElement m_numberPresenter;

        // True while the control loads a saved layout; the fields keep their values then.
        internal bool wgcr;
        // True when the fields' own values take part in the value.
        internal bool _useFieldValue;
        // True once a field's value is bound.
        internal bool _hasFieldBinding;

        /// <summary>
        /// Class-wide setup: the default style key for the template, focusability, and command
        /// handlers registered once for the type.
        /// </summary>
        static GcNumber()
        {
            DefaultStyleKeyProperty.OverrideMetadata(typeof(GcNumber), new FrameworkPropertyMetadata(typeof(GcNumber)));
            FocusableProperty.OverrideMetadata(typeof(GcNumber), new FrameworkPropertyMetadata(true));
            NumberFieldsEditor.RegisterCommands(typeof(GcNumber), true);
            GrapeCity.Windows.Views.FieldsEditor.RegisterFieldsCommandHandlers(typeof(GcNumber), true);
        }

        public GcNumber()
        {
            // The editor must exist before the FieldSet coercion below, because coercing null into
            // a new set fires OnFieldSetChanged, which uses the editor.
            _editor = new NumberFieldsEditor(this);
            _inputContainer = new NumberInputContainer(_editor);
            CoerceValue(FieldSetProperty);
            // The editor's spin notifications are re-raised as bubbling routed events that carry
            // this control as their source.
            _editor.NumberSpin.SpinUp += delegate { RaiseEvent(new RoutedEventArgs(SpinUpEvent, this)); };
            _editor.NumberSpin.SpinDown += delegate { RaiseEvent(new RoutedEventArgs(SpinDownEvent, this)); };
        }

        /// <summary>
        /// Raised when Value changes, from the editor or from outside.
        /// </summary>
        public event RoutedEventHandler ValueChanged
        {
            add { AddHandler(ValueChangedEvent, value); }
            remove { RemoveHandler(ValueChangedEvent, value); }
        }

        /// <summary>
        /// Raised after the value is spun up.
        /// </summary>
        public event RoutedEventHandler SpinUp
        {
            add { AddHandler(SpinUpEvent, value); }
            remove { RemoveHandler(SpinUpEvent, value); }
        }

        /// <summary>
        /// Raised after the value is spun down.
        /// </summary>
        public event RoutedEventHandler SpinDown
        {
            add { AddHandler(SpinDownEvent, value); }
            remove { RemoveHandler(SpinDownEvent, value); }
        }

        #region Value and range

        public decimal? Value
        {
            get { return (decimal?)GetValue(ValueProperty); }
            set { SetValue(ValueProperty, value); }
        }

        public decimal MaxValue
        {
            get { return (decimal)GetValue(MaxValueProperty); }
            set { SetValue(MaxValueProperty, value); }
        }

        public decimal MinValue
        {
            get { return (decimal)GetValue(MinValueProperty); }
            set { SetValue(MinValueProperty, value); }
        }

        /// <summary>
        /// The smallest value the control takes (the same as MinValue).
        /// </summary>
        public decimal Minimum
        {
            get { return MinValue; }
            set { MinValue = value; }
        }

        /// <summary>
        /// The number of digits after the decimal separator: the decimal part takes exactly as
        /// many.
        /// </summary>
        public int DecimalPlaces
        {
            get
            {
                // Reads the decimal part's maximum digit count; a field set with no decimal part
                // gives 0.
                NumberDecimalPartField decimalPart = FieldSet == null ? null : FieldSet.FieldsInternal.DecimalPart;
                return decimalPart == null ? 0 : decimalPart.MaxDigits;
            }
            set
            {
                // A negative count throws; a field set without a decimal part silently ignores the
                // new value.
                if (value < 0)
                {
                    throw new ArgumentOutOfRangeException("value");
                }
                NumberDecimalPartField decimalPart = FieldSet == null ? null : FieldSet.FieldsInternal.DecimalPart;
                if (decimalPart != null)
                {
                    // The order keeps MinDigits from ever rising above MaxDigits partway through.
                    // With both at 2, setting 1 lowers Min and then Max; setting 4 raises Max to 4
                    // first and then Min.
                    if (value < decimalPart.MinDigits)
                    {
                        decimalPart.MinDigits = value;
                        decimalPart.MaxDigits = value;
                    }
                    else
                    {
                        decimalPart.MaxDigits = value;
                        decimalPart.MinDigits = value;
                    }
                }
            }
        }

        /// <summary>
        /// The value the fields spell out, which Ctrl+Enter commits.
        /// </summary>
        public decimal RecommendedValue
        {
            // Read-only; its value comes only from CoerceRecommendedValue.
            get { return (decimal)GetValue(RecommendedValueProperty); }
        }

        internal RecommendedValueHolder RecommendedValueHolder
        {
            get { return _recommendedValueHolder; }
        }

        /// <summary>
        /// True while the control hands its own value to the editor, so the editor does not send
        /// it back.
        /// </summary>
        internal bool IsValueSyncSuspended
        {
            // True while OnValueChanged is writing a value into the editor.
            get { return _valueSyncSuspendCount > 0; }
        }

        /// <summary>
        /// Takes the editor's value without handing it back to the editor.
        /// </summary>
        internal void SetValueFromEditor(decimal? value)
        {
            // Tells OnValueChanged to skip the push back into the editor; the finally block clears
            // the flag even if setting the value throws.
            _isSettingValueFromEditor = true;
            try
            {
                // SetCurrentValue changes the value without replacing a binding or style setter
                // that supplies it.
                SetCurrentValue(ValueProperty, value);
            }
            finally
            {
                _isSettingValueFromEditor = false;
            }
        }

        /// <summary>
        /// A value handed to the editor from outside: when it is to be adjusted, a value outside
        /// the range is moved to the nearer limit.
        /// </summary>
        internal decimal? CoerceEditorValue(decimal? value, bool adjustToRange)
        {
            // Null, or a value that is not to be adjusted, passes through unchanged.
            if (!value.HasValue || !adjustToRange)
            {
                return value;
            }
            // The maximum is tested first. With MinValue 0 and MaxValue 100, 150 becomes 100, -5
            // becomes 0, and 42 stays 42.
            if (value.Value > MaxValue)
            {
                return MaxValue;
            }
            if (value.Value < MinValue)
            {
                return MinValue;
            }
            return value;
        }

        #endregion

        #region Fields

        public NumberFieldSet FieldSet
        {
            get { return (NumberFieldSet)GetValue(FieldSetProperty); }
            set { SetValue(FieldSetProperty, value); }
        }

        public NumberDisplayFieldSet DisplayFieldSet
        {
            get { return (NumberDisplayFieldSet)GetValue(DisplayFieldSetProperty); }
            set { SetValue(DisplayFieldSetProperty, value); }
        }

        /// <summary>
        /// The display fields, or null when there is no display field set.
        /// </summary>
        internal NumberDisplayFieldCollection DisplayFields
        {
            get { return DisplayFieldSet == null ? null : DisplayFieldSet.FieldsInternal; }
        }

        internal bool IsLoadingLayout
        {
            get { return wgcr; }
            set { wgcr = value; }
        }

        internal bool UseFieldValue
        {
            get { return _useFieldValue; }
            set { _useFieldValue = value; }
        }

        internal bool HasFieldBinding
        {
            get { return _hasFieldBinding; }
            set { _hasFieldBinding = value; }
        }

        #endregion

        #region Validation and spin

        public ControlValidatorSet ControlValidatorSet
        {
            get { return (ControlValidatorSet)GetValue(ControlValidatorSetProperty); }
            set { SetValue(ControlValidatorSetProperty, value); }
        }

        public ValidationTrigger ValidationTrigger
        {
            get { return (ValidationTrigger)GetValue(ValidationTriggerProperty); }
            set { SetValue(ValidationTriggerProperty, value); }
        }

        public NumberSpinMode SpinMode
        {
            get { return (NumberSpinMode)GetValue(SpinModeProperty); }
            set { SetValue(SpinModeProperty, value); }
        }

        #endregion

        #region Drop-down

        public bool IsDropDownOpen
        {
            get { return (bool)GetValue(IsDropDownOpenProperty); }
            set { SetValue(IsDropDownOpenProperty, value); }
        }

        public bool AllowDropDownOpen
        {
            get { return (bool)GetValue(AllowDropDownOpenProperty); }
            set { SetValue(AllowDropDownOpenProperty, value); }
        }

        public bool AutoOpenDropDown
        {
            get { return (bool)GetValue(AutoOpenDropDownProperty); }
            set { SetValue(AutoOpenDropDownProperty, value); }
        }

        internal DropDownWindow DropDownWindow
        {
            get { return _dropDownWindow; }
        }

        #endregion

        public override void OnApplyTemplate()
        {
            // Takes the input container out of the old template's host first, because an element
            // can have only one parent and the new host must take it.
            if (_contentHost != null)
            {
                _contentHost.Content = null;
            }
            base.OnApplyTemplate();
            // The parts are looked up again on each template application, so parts from an old
            // template are dropped.
            m_numberPresenter = GetTemplateChild(NumberPresenterPartName) as FrameworkElement;
            _contentHost = GetTemplateChild(ContentHostPartName) as ContentControl;
            if (_contentHost != null)
            {
                _contentHost.Content = _inputContainer;
            }
            // The window takes the current open state, which may have been set before the template
            // was applied.
            _dropDownWindow = GetTemplateChild(DropDownWindowPartName) as DropDownWindow;
            if (_dropDownWindow != null)
            {
                _dropDownWindow.IsOpen = IsDropDownOpen;
            }
            // Refreshes the editor once the new parts are in place.
            _editor.Refresh();
        }

        /// <summary>
        /// Focus given to the control goes on to its input container, where the keys and the caret
        /// of the fields are handled.
        /// </summary>
        protected override void OnGotKeyboardFocus(KeyboardFocusChangedEventArgs e)
        {
            base.OnGotKeyboardFocus(e);
            // Focus is forwarded only when it lands on the control itself, so focus moving to an
            // inner element is left alone.
            if (e.NewFocus == this)
            {
                _inputContainer.Focus();
            }
        }

        protected override void OnTextPropertyChanged(string oldText, string newText)
        {
            // Text set by the editor itself, or equal to the editor's text already, is not written
            // back, which keeps the two from echoing each other.
            if (!IsSettingTextFromEditor && _editor.Text != newText)
            {
                _editor.Text = newText;
            }
        }

        private static void OnValueChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            GcNumber number = (GcNumber)d;
            // A change coming from the editor is only announced; pushing it back would loop.
            if (number._isSettingValueFromEditor)
            {
                number.RaiseEvent(new RoutedEventArgs(ValueChangedEvent, number));
                return;
            }
            // The raised counter lets the editor see IsValueSyncSuspended and not send this value
            // back through SetValueFromEditor.
            number._valueSyncSuspendCount++;
            try
            {
                number._editor.Value = (decimal?)e.NewValue;
            }
            finally
            {
                number._valueSyncSuspendCount--;
            }
            // ValueChanged is raised on both paths, after the editor has taken the value.
            number.RaiseEvent(new RoutedEventArgs(ValueChangedEvent, number));
        }

        private static void OnRangeChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            GcNumber number = (GcNumber)d;
            // One callback serves both limits, chosen by the property that changed.
            if (e.Property == MaxValueProperty)
            {
                number._editor.MaxValueLimit = (decimal)e.NewValue;
            }
            else
            {
                number._editor.MinValueLimit = (decimal)e.NewValue;
            }
            // A new limit can change what the editor reports as its numeric value, so the
            // recommended value is recomputed.
            number.CoerceValue(RecommendedValueProperty);
        }

        /// <summary>
        /// A control always has a field set; null stands for the default one.
        /// </summary>
        private static object CoerceFieldSet(DependencyObject d, object value)
        {
            // Each coercion of null builds a new default set, so FieldSet never reads as null.
            return value ?? new NumberFieldSet();
        }

        private static void OnFieldSetChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            GcNumber number = (GcNumber)d;
            NumberFieldSet oldSet = e.OldValue as NumberFieldSet;
            NumberFieldSet newSet = e.NewValue as NumberFieldSet;
            // The rebuild runs inside an editor transaction that is always closed by the finally
            // block, even when detaching or adding fields throws.
            number._editor.BeginFieldSetTransaction();
            try
            {
                if (oldSet != null)
                {
                    // Unhooked first, so changes to the old set no longer reach this control while
                    // its fields are being detached.
                    oldSet.FieldsInternal.CollectionChanged -= number.OnFieldsCollectionChanged;
                    foreach (Field field in oldSet.FieldsInternal)
                    {
                        field.Detach();
                        number.RemoveLogicalField(field);
                    }
                }
                if (newSet != null)
                {
                    foreach (Field field in newSet.FieldsInternal)
                    {
                        number.AddLogicalField(field);
                    }
                    newSet.FieldsInternal.CollectionChanged += number.OnFieldsCollectionChanged;
                    // A Reset tells the editor to rebuild from the whole new set rather than from
                    // single items.
                    number._editor.OnFieldsCollectionChanged(new NotifyCollectionChangedEventArgs(NotifyCollectionChangedAction.Reset));
                }
            }
            finally
            {
                number._editor.EndFieldSetTransaction(null);
            }
        }

        private void OnFieldsCollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            // Old items are removed before new ones are added, so a Replace swaps the logical
            // children. A Reset carries neither list, so only the editor hears of it.
            if (e.OldItems != null)
            {
                foreach (object item in e.OldItems)
                {
                    RemoveLogicalField(item);
                }
            }
            if (e.NewItems != null)
            {
                foreach (object item in e.NewItems)
                {
                    AddLogicalField(item);
                }
            }
            _editor.OnFieldsCollectionChanged(e);
        }

        private static void OnDisplayFieldSetChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            GcNumber number = (GcNumber)d;
            NumberDisplayFieldSet oldSet = e.OldValue as NumberDisplayFieldSet;
            NumberDisplayFieldSet newSet = e.NewValue as NumberDisplayFieldSet;
            if (oldSet != null)
            {
                oldSet.FieldsInternal.CollectionChanged -= number.OnDisplayFieldsCollectionChanged;
                // The items are copied into a list because collection-change arguments need an
                // IList. The old set is announced as a removal of everything through the same
                // handler that serves live changes.
                List<object> oldItems = new List<object>(oldSet.FieldsInternal);
                number.OnDisplayFieldsCollectionChanged(oldSet.FieldsInternal, new NotifyCollectionChangedEventArgs(NotifyCollectionChangedAction.Remove, oldItems, 0));
            }
            if (newSet != null)
            {
                // The new set is announced as one addition of all its fields, after the handler is
                // hooked to it.
                List<object> newItems = new List<object>(newSet.FieldsInternal);
                newSet.FieldsInternal.CollectionChanged += number.OnDisplayFieldsCollectionChanged;
                number.OnDisplayFieldsCollectionChanged(newSet.FieldsInternal, new NotifyCollectionChangedEventArgs(NotifyCollectionChangedAction.Add, newItems, 0));
            }
        }

        private void OnDisplayFieldsCollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            if (e.OldItems != null)
            {
                foreach (object item in e.OldItems)
                {
                    RemoveLogicalField(item);
                }
            }
            if (e.NewItems != null)
            {
                foreach (object item in e.NewItems)
                {
                    AddLogicalField(item);
                }
            }
            // Logical children are updated first, then the editor learns of the display field
            // change.
            _editor.OnDisplayFieldsChanged(e);
        }

        /// <summary>
        /// The recommended value is what the fields spell out now.
        /// </summary>
        private static object CoerceRecommendedValue(DependencyObject d, object value)
        {
            GcNumber number = (GcNumber)d;
            // While the editor does not exist yet, or the set has no fields, the proposed value is
            // kept.
            if (number._editor == null || number.FieldSet == null || !number.FieldSet.HasFields)
            {
                return value;
            }
            // Otherwise the editor's current numeric value wins over whatever value was proposed.
            return number._editor.NumericValue;
        }

        private static void OnControlValidatorSetChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            ((GcNumber)d)._editor.OnControlValidatorSetChanged(e);
        }

        private static void OnSpinModeChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            ((GcNumber)d)._editor.NumberSpin.SpinMode = (NumberSpinMode)e.NewValue;
        }

        private static void OnIsDropDownOpenChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            GcNumber number = (GcNumber)d;
            // A refused opening resets the property to false. That re-enters this callback with
            // false, which closes the editor's drop-down and the window, so this call returns at
            // once.
            if ((bool)e.NewValue && !number.AllowDropDownOpen)
            {
                number.SetCurrentValue(IsDropDownOpenProperty, false);
                return;
            }
            // The editor is told first, and then the template's window is opened or closed to
            // match.
            number._editor.SetDropDownOpen((bool)e.NewValue);
            if (number._dropDownWindow != null)
            {
                number._dropDownWindow.IsOpen = (bool)e.NewValue;
            }
        }
    }

    /// <summary>
    /// The value a number editor suggests (the last value within its limits).
    /// </summary>
    internal sealed class RecommendedValueHolder
    {
        /// <summary>
        /// Nullable, so having no stored value can be told apart from a stored zero.
        /// </summary>
        public decimal? StoredValue { get; set; }
    }

    /// <summary>
    /// The input fields of a number editor.
    /// </summary>
    public class NumberFieldSet
    {
        private readonly NumberFieldCollection _fields;

        /// <summary>
        /// The default layout: sign prefix, integer part, decimal separator, decimal part, sign
        /// suffix.
        /// </summary>
        public NumberFieldSet()
        {
            // The order of these additions is the order of the fields in the editor.
            _fields = new NumberFieldCollection();
            _fields.Add(new NumberSignPrefixField());
            _fields.Add(new NumberIntegerPartField());
            _fields.Add(new NumberDecimalSeparatorField());
            _fields.Add(new NumberDecimalPartField());
            _fields.Add(new NumberSignSuffixField());
        }

        internal NumberFieldCollection FieldsInternal
        {
            get { return _fields; }
        }

        internal bool HasFields
        {
            // False once every field is removed; CoerceRecommendedValue then keeps the proposed
            // value.
            get { return _fields.Count > 0; }
        }

        internal NumberSignPrefixField SignPrefix
        {
            get { return _fields.SignPrefix; }
        }

        internal NumberSignSuffixField SignSuffix
        {
            get { return _fields.SignSuffix; }
        }
    }

    /// <summary>
    /// The display fields of a number editor.
    /// </summary>
    public class NumberDisplayFieldSet
    {
        private readonly NumberDisplayFieldCollection _fields;

        public NumberDisplayFieldSet()
        {
            _fields = new NumberDisplayFieldCollection();
        }

        internal NumberDisplayFieldCollection FieldsInternal
        {
            get { return _fields; }
        }
    }

    internal static class VisualTreeExtensions
    {
        /// <summary>
        /// Every element of the given type below the element in the visual tree; null for no
        /// element.
        /// </summary>
        public static List<T> GetVisualElementsRecursive<T>(this DependencyObject element) where T : DependencyObject
        {
            // A null element gives null rather than an empty list, so callers must check for both.
            return element == null ? null : TreeSearch.FindVisualChildren<T>(element);
        }
    }
}
