/*
 * Implements a numeric up/down editor: a templated text box plus up and down repeat buttons that
 * edit an object-typed Value, which binds two-way by default. OnApplyTemplate finds the template
 * parts UpButton, DownButton and TextBox. It wires relay commands that step Value by an increment
 * clamped to Minimum and Maximum, and text-box handlers that filter typing and write parsed text
 * back on Enter or loss of keyboard focus. Every change to Value, from either path or from
 * outside, goes through ProcessValueChange. That method fixes ValueType from the first numeric
 * value, reformats the text and raises ValueChanged. The _isUpdatingText flag marks text the
 * control writes itself, so the TextChanged filter leaves it alone.
 */
using System;
using System.ComponentModel;
using System.Globalization;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Input;
#nullable disable
namespace DevComponents.WPF.Controls
{
    [global::System.ComponentModel.DesignTimeVisible(false)]
    public class NumericSpinner : global::System.Windows.Controls.Control
    {
        /// <summary>
        /// Defaults follow the system keyboard settings. KeyboardDelay ranges 0 to 3, so Delay is
        /// 250 to 1000 ms. RepeatInterval is floor(1000 / (KeyboardSpeed + 2.5)); for example, a
        /// speed of 31 gives floor(29.85) = 29 ms and a speed of 0 gives 400 ms. Increment and
        /// Precision default to NaN, meaning unset, and Minimum and Maximum to the infinities.
        /// </summary>
        static NumericSpinner()
        {
            // ValueChanged routed event
            NumericSpinner.ValueChangedEvent = global::System.Windows.EventManager.RegisterRoutedEvent("ValueChanged", global::System.Windows.RoutingStrategy.Bubble, typeof(global::System.Windows.RoutedEventHandler), typeof(NumericSpinner));
            
            // ButtonVisibility dependency property
            NumericSpinner.ButtonVisibilityProperty = global::System.Windows.DependencyProperty.Register("ButtonVisibility", typeof(global::System.Windows.Visibility), typeof(NumericSpinner), new global::System.Windows.UIPropertyMetadata(global::System.Windows.Visibility.Visible));
            
            // Delay dependency property
            NumericSpinner.DelayProperty = global::System.Windows.DependencyProperty.Register("Delay", typeof(int), typeof(NumericSpinner), new global::System.Windows.UIPropertyMetadata(global::System.Windows.SystemParameters.KeyboardDelay * 250 + 250));
            
            // Increment dependency property
            NumericSpinner.IncrementProperty = global::System.Windows.DependencyProperty.Register("Increment", typeof(double), typeof(NumericSpinner), new global::System.Windows.UIPropertyMetadata(double.NaN));
            
            // Interval dependency property
            NumericSpinner.IntervalProperty = global::System.Windows.DependencyProperty.Register("Interval", typeof(double), typeof(NumericSpinner), new global::System.Windows.UIPropertyMetadata(double.NaN));
            
            // IsTextBoxReadOnly dependency property
            NumericSpinner.IsTextBoxReadOnlyProperty = global::System.Windows.DependencyProperty.Register("IsTextBoxReadOnly", typeof(bool), typeof(NumericSpinner), new global::System.Windows.UIPropertyMetadata(false, delegate (global::System.Windows.DependencyObject d, global::System.Windows.DependencyPropertyChangedEventArgs e)
                {   
                    NumericSpinner control = (NumericSpinner)d;
                    // Runs on every change of IsTextBoxReadOnly, but only a change to false moves
                    // focus to the text box.
                    control.SetFocusOrSelection((bool)e.NewValue);
                }));

            // Maximum dependency property
            NumericSpinner.MaximumProperty = global::System.Windows.DependencyProperty.Register("Maximum", typeof(double), typeof(NumericSpinner), new global::System.Windows.UIPropertyMetadata(double.PositiveInfinity));
            
            // Minimum dependency property
            NumericSpinner.MinimumProperty = global::System.Windows.DependencyProperty.Register("Minimum", typeof(double), typeof(NumericSpinner), new global::System.Windows.UIPropertyMetadata(double.NegativeInfinity));
            
            // NullValueDisplayString dependency property
            NumericSpinner.NullValueDisplayStringProperty = global::System.Windows.DependencyProperty.Register("NullValueDisplayString", typeof(string), typeof(NumericSpinner), new global::System.Windows.UIPropertyMetadata((object)null));
            
            // Precision dependency property
            NumericSpinner.PrecisionProperty = global::System.Windows.DependencyProperty.Register("Precision", typeof(double), typeof(NumericSpinner), new global::System.Windows.UIPropertyMetadata(double.NaN, delegate (global::System.Windows.DependencyObject d, global::System.Windows.DependencyPropertyChangedEventArgs e)
                {   
                    double precision = (double)e.NewValue;
                    // NaN is the unset default, so clearing Precision back to NaN leaves
                    // ValueFormat as it is.
                    if (double.IsNaN(precision) || double.IsInfinity(precision))
                        return;
                    NumericSpinner control = (NumericSpinner)d;
                    // Only fills in a format nobody has set. For example, Precision 2 with a null
                    // ValueFormat gives "F2", which shows 3.14159 as 3.14. A format already
                    // present, including one produced by an earlier Precision, is not replaced.
                    if (control.ValueFormat == null && precision >= 0)
                        control.ValueFormat = ("F" + precision.ToString());
                }));

            // RejectNonNumericCharacters dependency property
            NumericSpinner.RejectNonNumericCharactersProperty = global::System.Windows.DependencyProperty.Register("RejectNonNumericCharacters", typeof(bool), typeof(NumericSpinner), new global::System.Windows.UIPropertyMetadata(true));
            
            // RepeatButtonStyle dependency property
            NumericSpinner.RepeatButtonStyleProperty = global::System.Windows.DependencyProperty.Register("RepeatButtonStyle", typeof(global::System.Windows.Style), typeof(NumericSpinner), new global::System.Windows.UIPropertyMetadata((object)null));
            
            // RepeatInterval dependency property
            NumericSpinner.RepeatIntervalProperty = global::System.Windows.DependencyProperty.Register("RepeatInterval", typeof(int), typeof(NumericSpinner), new global::System.Windows.UIPropertyMetadata((int)Math.Floor(1000 / (global::System.Windows.SystemParameters.KeyboardSpeed + 2.5))));
            
            // TextBoxStyle dependency property
            NumericSpinner.TextBoxStyleProperty = global::System.Windows.DependencyProperty.Register("TextBoxStyle", typeof(global::System.Windows.Style), typeof(NumericSpinner), new global::System.Windows.UIPropertyMetadata((object)null));
            
            // Value dependency property
            NumericSpinner.ValueProperty = global::System.Windows.DependencyProperty.Register("Value", typeof(object), typeof(NumericSpinner), new global::System.Windows.FrameworkPropertyMetadata((object)null, global::System.Windows.FrameworkPropertyMetadataOptions.BindsTwoWayByDefault, (global::System.Windows.DependencyObject d, global::System.Windows.DependencyPropertyChangedEventArgs e)=> { 
                NumericSpinner control = (NumericSpinner)d;
                // Every change to Value, whether from a binding, stepping or typed text, passes
                // through here.
                control.ProcessValueChange(e.OldValue, e.NewValue);
            }));
            
            // ValueFormat dependency property
            NumericSpinner.ValueFormatProperty = global::System.Windows.DependencyProperty.Register("ValueFormat", typeof(string), typeof(NumericSpinner), new global::System.Windows.UIPropertyMetadata((object)null));

            // ValueType dependency property
            NumericSpinner.ValueTypeProperty = global::System.Windows.DependencyProperty.Register("ValueType", typeof(global::System.Type), typeof(NumericSpinner), new global::System.Windows.UIPropertyMetadata((object)null));

            // DefaultStyleKey dependency property
            global::System.Windows.FrameworkElement.DefaultStyleKeyProperty.OverrideMetadata(typeof(NumericSpinner), new global::System.Windows.FrameworkPropertyMetadata(typeof(NumericSpinner)));
            // ValueOutOfRangeExceptionStringKey resource key (not a dependency property)
            NumericSpinner.ValueOutOfRangeExceptionStringKey = new ComponentResourceKey(typeof(NumericSpinner), "ValueOutOfRangeExceptionStringKey");
        }

        public event global::System.Windows.RoutedEventHandler ValueChanged
        {
            add
            {
                this.AddHandler(NumericSpinner.ValueChangedEvent, value);
            }
            remove
            {
                this.RemoveHandler(NumericSpinner.ValueChangedEvent, value);
            }
        }

        public global::System.Windows.Visibility ButtonVisibility
        {
            get
            {
                return (global::System.Windows.Visibility)base.GetValue(NumericSpinner.ButtonVisibilityProperty);
            }
            set
            {
                base.SetCurrentValue(NumericSpinner.ButtonVisibilityProperty, value);
            }
        }

        public int Delay
        {
            get
            {
                return (int)base.GetValue(NumericSpinner.DelayProperty);
            }
            set
            {
                base.SetCurrentValue(NumericSpinner.DelayProperty, value);
            }
        }

        public double Increment
        {
            get
            {
                return (double)base.GetValue(NumericSpinner.IncrementProperty);
            }
            set
            {
                base.SetCurrentValue(NumericSpinner.IncrementProperty, value);
            }
        }

        public double Interval
        {
            get
            {
                return (double)base.GetValue(NumericSpinner.IntervalProperty);
            }
            set
            {
                base.SetCurrentValue(NumericSpinner.IntervalProperty, value);
            }
        }

        public bool IsTextBoxReadOnly
        {
            get
            {
                return (bool)base.GetValue(NumericSpinner.IsTextBoxReadOnlyProperty);
            }
            set
            {
                base.SetCurrentValue(NumericSpinner.IsTextBoxReadOnlyProperty, value);
            }
        }

        public double Maximum
        {
            get
            {
                return (double)base.GetValue(NumericSpinner.MaximumProperty);
            }
            set
            {
                base.SetCurrentValue(NumericSpinner.MaximumProperty, value);
            }
        }

        public double Minimum
        {
            get
            {
                return (double)base.GetValue(NumericSpinner.MinimumProperty);
            }
            set
            {
                base.SetCurrentValue(NumericSpinner.MinimumProperty, value);
            }
        }

        public string NullValueDisplayString
        {
            get
            {
                return (string)base.GetValue(NumericSpinner.NullValueDisplayStringProperty);
            }
            set
            {
                base.SetCurrentValue(NumericSpinner.NullValueDisplayStringProperty, value);
            }
        }

        public double Precision
        {
            get
            {
                return (double)base.GetValue(NumericSpinner.PrecisionProperty);
            }
            set
            {
                base.SetCurrentValue(NumericSpinner.PrecisionProperty, value);
            }
        }

        public bool RejectNonNumericCharacters
        {
            get
            {
                return (bool)base.GetValue(NumericSpinner.RejectNonNumericCharactersProperty);
            }
            set
            {
                base.SetCurrentValue(NumericSpinner.RejectNonNumericCharactersProperty, value);
            }
        }

        public global::System.Windows.Style RepeatButtonStyle
        {
            get
            {
                return (global::System.Windows.Style)base.GetValue(NumericSpinner.RepeatButtonStyleProperty);
            }
            set
            {
                base.SetCurrentValue(NumericSpinner.RepeatButtonStyleProperty, value);
            }
        }

        public int RepeatInterval
        {
            get
            {
                return (int)base.GetValue(NumericSpinner.RepeatIntervalProperty);
            }
            set
            {
                base.SetCurrentValue(NumericSpinner.RepeatIntervalProperty, value);
            }
        }

        public global::System.Windows.Style TextBoxStyle
        {
            get
            {
                return (global::System.Windows.Style)base.GetValue(NumericSpinner.TextBoxStyleProperty);
            }
            set
            {
                base.SetCurrentValue(NumericSpinner.TextBoxStyleProperty, value);
            }
        }

        public object Value
        {
            get
            {
                return base.GetValue(NumericSpinner.ValueProperty);
            }
            // SetCurrentValue changes the value without removing a binding, so a two-way binding
            // on Value stays in place and receives values from stepping and typing.
            set
            {
                base.SetCurrentValue(NumericSpinner.ValueProperty, value);
            }
        }

        public string ValueFormat
        {
            get
            {
                return (string)base.GetValue(NumericSpinner.ValueFormatProperty);
            }
            set
            {
                base.SetCurrentValue(NumericSpinner.ValueFormatProperty, value);
            }
        }

        public global::System.Type ValueType
        {
            get
            {
                return (global::System.Type)base.GetValue(NumericSpinner.ValueTypeProperty);
            }
            set
            {
                base.SetCurrentValue(NumericSpinner.ValueTypeProperty, value);
            }
        }

        public override void OnApplyTemplate()
        {
            base.OnApplyTemplate();
            // All three parts are optional. A template without a part simply loses that feature,
            // because each piece of wiring is guarded by a null check.
            global::System.Windows.Controls.Primitives.RepeatButton upButton = this.GetTemplateChild("UpButton") as global::System.Windows.Controls.Primitives.RepeatButton;
            global::System.Windows.Controls.Primitives.RepeatButton downButton = this.GetTemplateChild("DownButton") as global::System.Windows.Controls.Primitives.RepeatButton;
            this._txtBox = (this.GetTemplateChild("TextBox") as global::System.Windows.Controls.TextBox);
            if (upButton != null)
            {
                // The can-execute predicates disable each button at its bound or when Value is not
                // numeric.
                upButton.Command = new RelayCommand(new global::System.Action<object>(this.IncreaseCommandExecuted), new global::System.Predicate<object>(this.IncreaseCommandCanExecute), null);
                upButton.PreviewMouseDoubleClick += new global::System.Windows.Input.MouseButtonEventHandler(NumericSpinner.HandleRepeatButtonDoubleClick);
            }
            if (downButton != null)
            {
                downButton.Command = new RelayCommand(new global::System.Action<object>(this.DecreaseCommandExecuted), new global::System.Predicate<object>(this.DecreaseCommandCanExecute), null);
                downButton.PreviewMouseDoubleClick += new global::System.Windows.Input.MouseButtonEventHandler(NumericSpinner.HandleRepeatButtonDoubleClick);
            }
            if (this._txtBox != null)
            {
                this._txtBox.KeyDown += new global::System.Windows.Input.KeyEventHandler(this.HandleTextBoxKeyDown);
                // The keyboard leaving the box stores its text, before an editor holding the spinner
                // sees the keyboard leave and commits.
                this._txtBox.LostKeyboardFocus += new global::System.Windows.Input.KeyboardFocusChangedEventHandler(this.HandleTextBoxLostFocus);
                this._txtBox.GotFocus += new global::System.Windows.RoutedEventHandler(this.HandleTextBoxGotFocus);
                this._txtBox.PreviewTextInput += new global::System.Windows.Input.TextCompositionEventHandler(this.HandleTextBoxPreviewTextInput);
                this._txtBox.TextChanged += new global::System.Windows.Controls.TextChangedEventHandler(this.HandleTextBoxTextChanged);
                // Set during the first text fill so HandleTextBoxTextChanged does not treat
                // formatted or NullValueDisplayString text as user input and clear it. The finally
                // block resets the flag even if formatting throws.
                this._isUpdatingText = true;
                try
                {
                    this.UpdateTextBoxText(this.Value);
                }
                finally
                {
                    this._isUpdatingText = false;
                }
            }
        }

        protected virtual void OnValueChanged()
        {
            base.RaiseEvent(new global::System.Windows.RoutedEventArgs(NumericSpinner.ValueChangedEvent, this));
        }

        /// <summary>
        /// The double-click is marked handled so the second press of a fast double-click is not
        /// lost. The step is then executed by hand and the button is put in its MouseDown visual
        /// state. The handler relies on OnApplyTemplate having set the button's Command before
        /// subscribing.
        /// </summary>
        private static void HandleRepeatButtonDoubleClick(object sender, global::System.Windows.Input.MouseButtonEventArgs e)
        {
            e.Handled = true;

            global::System.Windows.Controls.Primitives.RepeatButton btn = (global::System.Windows.Controls.Primitives.RepeatButton)sender;
            global::System.Windows.VisualStateManager.GoToState(btn, "MouseDown", true);

            global::System.Windows.Input.ICommand com = btn.Command;
            if (com.CanExecute(btn.CommandParameter))
                com.Execute(btn.CommandParameter);
        }

        /// <summary>
        /// A null Value counts as 0, so the first step from an empty spinner gives 0 + increment.
        /// </summary>
        private void IncreaseCommandExecuted(object parameter)
        {
            double currentValue = this.GetNumericValue();
            double increment = this.GetIncrement();
            double newValue = Math.Min(this.Maximum, currentValue + increment);
            // Snaps floating-point residue to exactly zero. For example, 0.1 + 0.2 - 0.3 leaves
            // about 5.55e-17, below 1e-05 × 0.1 = 1e-06, so 0 is stored instead of a tiny number.
            if (Math.Abs(newValue) < 1e-05 * increment)
            {
                newValue = 0;
            }
            // Converts back to the tracked type, unwrapping a Nullable type to its underlying
            // type, so a spinner bound to an int keeps receiving int values rather than double.
            if (this.ValueType != null)
            {
                this.Value = Convert.ChangeType(newValue, Nullable.GetUnderlyingType(this.ValueType) ?? this.ValueType, CultureInfo.CurrentUICulture);
                return;
            }
            this.Value = newValue;
        }

        /// <summary>
        /// A non-numeric Value gives NaN and disables the button, as does a value already at or
        /// above Maximum. Any exception counts as "cannot execute".
        /// </summary>
        private bool IncreaseCommandCanExecute(object parameter)
        {
            try
            {
                double currentValue = this.GetNumericValue();
                return !double.IsNaN(currentValue) && currentValue < this.Maximum;
            }
            catch
            {
                return false;
            }
        }

        private void DecreaseCommandExecuted(object parameter)
        {
            double currentValue = this.GetNumericValue();
            double increment = this.GetIncrement();
            // Mirrors IncreaseCommandExecuted: it subtracts, clamps to Minimum, snaps near-zero to
            // 0 and converts to ValueType.
            double newValue = Math.Max(this.Minimum, currentValue - increment);
            if (Math.Abs(newValue) < 1e-05 * increment)
            {
                newValue = 0;
            }
            if (this.ValueType != null)
            {
                this.Value = Convert.ChangeType(newValue, Nullable.GetUnderlyingType(this.ValueType) ?? this.ValueType, CultureInfo.CurrentUICulture);
                return;
            }
            this.Value = newValue;
        }

        /// <summary>
        /// Disabled when Value is not numeric or is already at or below Minimum.
        /// </summary>
        private bool DecreaseCommandCanExecute(object parameter)
        {
            try
            {
                double currentValue = this.GetNumericValue();
                return !double.IsNaN(currentValue) && currentValue > this.Minimum;
            }
            catch
            {
                return false;
            }
        }

        /// <summary>
        /// Returns 0 for null and NaN for anything Convert.ChangeType cannot turn into a double,
        /// such as unparseable text stored by PersistTextBoxNumericValue.
        /// </summary>
        private double GetNumericValue()
        {
            object value = this.Value;
            if (value == null)
            {
                return 0;
            }
            try
            {
                return (double)Convert.ChangeType(value, typeof(double));
            }
            catch
            {
                return double.NaN;
            }
        }

        /// <summary>
        /// NaN means no increment was set. Without a known ValueType the method returns 1 and
        /// caches nothing. For integral types it uses 1. For other types it uses one two-hundredth
        /// of a finite range, for example (100 - 0) / 200 = 0.5, or 1 if either bound is infinite.
        /// The derived value is written back to Increment, so it is computed once and later changes
        /// to Minimum or Maximum do not recompute it.
        /// </summary>
        private double GetIncrement()
        {
            double increment = this.Increment;
            if (double.IsNaN(increment))
            {
                Type valueType = this.ValueType;
                if (valueType == null)
                {
                    return 1;
                }
                if (valueType.IsNumericIntegral())
                {
                    increment = 1;
                }
                else
                {
                    if (this.Minimum > double.NegativeInfinity && this.Maximum < double.PositiveInfinity)
                        increment = (this.Maximum - this.Minimum) / 200.0;
                    else
                        increment = 1;
                }
                this.Increment = increment;
            }
            return increment;
        }

        /// <summary>
        /// Only the first non-null Value of a numeric type fixes ValueType. Later values of other
        /// types do not change it, and a ValueType set explicitly is never replaced.
        /// </summary>
        private void AssignValueType(object newValue)
        {
            if (this.ValueType == null && newValue != null)
            {
                Type valueType = newValue.GetType();
                if (valueType.IsNumeric())
                    this.ValueType = valueType;
            }
        }

        private void ProcessValueChange(object oldValue, object newValue)
        {
            // ValueType must be known before UpdateTextBoxText runs, because formatting applies
            // only when the value's type equals ValueType.
            this.AssignValueType(newValue);
            this._isUpdatingText = true;
            try
            {
                this.UpdateTextBoxText(newValue);
            }
            finally
            {
                this._isUpdatingText = false;
            }
            // ValueChanged is raised after the text reflects the new value.
            this.OnValueChanged();
        }

        private void SetFocusOrSelection(bool isTextBoxReadOnly)
        {
            if (!isTextBoxReadOnly)
                global::System.Windows.Input.FocusManager.SetFocusedElement(this, this._txtBox);
        }

        private void HandleTextBoxGotFocus(object sender, global::System.Windows.RoutedEventArgs e)
        {
            // Selects all only when the caret sits at the start with no selection, for example on
            // tabbing in. An existing selection or a caret placed elsewhere is left alone.
            if (!this.IsTextBoxReadOnly && this._txtBox.SelectionStart == 0 && this._txtBox.SelectionLength == 0)
            {
                this._txtBox.SelectAll();
            }
        }

        private void HandleTextBoxLostFocus(object sender, global::System.Windows.RoutedEventArgs e)
        {
            this.PersistTextBoxNumericValue(this._txtBox.Text);
        }

        private void HandleTextBoxKeyDown(object sender, global::System.Windows.Input.KeyEventArgs e)
        {
            // Key.Return and Key.Enter are the same WPF key value, so either spelling matches the
            // Enter key.
            if (e.Key == global::System.Windows.Input.Key.Return || e.Key == global::System.Windows.Input.Key.Enter)
            {
                this.PersistTextBoxNumericValue(this._txtBox.Text);
            }
        }

        private void HandleTextBoxPreviewTextInput(object sender, global::System.Windows.Input.TextCompositionEventArgs e)
        {
            // The candidate text is the current text with the selection replaced by the new input
            // at the caret.
            if (this.RejectNonNumericCharacters)
            {
                string stringValue = this._txtBox.Text.Remove(this._txtBox.SelectionStart, this._txtBox.SelectionLength).Insert(this._txtBox.SelectionStart, e.Text);
                // Returns without rejecting when the candidate text is empty.
                if (string.IsNullOrEmpty(stringValue))
                    return;
                // Marking the event handled discards the typed characters. For example, text
                // "12.5" with "2." selected and "7" typed gives the candidate "175", which is
                // checked against ValueType.
                e.Handled = !stringValue.IsNumber(this.ValueType);
            }
        }

        /// <summary>
        /// Catches edits that raise no PreviewTextInput, such as a paste or a deletion, and empties
        /// the box when the result is not a number. Text the control writes itself is skipped
        /// through _isUpdatingText.
        /// </summary>
        private void HandleTextBoxTextChanged(object sender, global::System.Windows.Controls.TextChangedEventArgs e)
        {
            if (!this.RejectNonNumericCharacters || this._isUpdatingText)
                return;
            string stringValue = this._txtBox.Text;
            if (!stringValue.IsNumber(this.ValueType))
            {
                this._txtBox.Text = string.Empty;
            }
        }

        /// <summary>
        /// When ToNumber yields null, the raw text is stored as Value. Its string type then differs
        /// from ValueType, so it is shown unformatted, and GetNumericValue gives NaN for it unless
        /// Convert can read it as a number.
        /// </summary>
        private void PersistTextBoxNumericValue(string stringValue)
        {
            object newValue = stringValue.ToNumber(this.ValueType);
            if (newValue != null)
            {
                this.Value = newValue;
            }
            else
            {
                this.Value = stringValue;
            }
        }

        /// <summary>
        /// Does nothing before the template supplies the text box. ProcessValueChange calls it
        /// again on every later change.
        /// </summary>
        private void UpdateTextBoxText(object value)
        {
            if (this._txtBox == null)
                return;
            if (value == null)
            {
                // A null Value shows NullValueDisplayString, which itself defaults to null,
                // leaving the box empty.
                this._txtBox.Text = this.NullValueDisplayString;
            }
            else
            {
                // A value whose type is not exactly ValueType is shown with ToString. This covers
                // a null ValueType, text stored after a failed parse and a value of a different
                // numeric type.
                if (value.GetType() != this.ValueType)
                {
                    this._txtBox.Text = value.ToString();
                    return;
                }
                string format = this.ValueFormat;
                if (string.IsNullOrWhiteSpace(format))
                {
                    this._txtBox.Text = value.ToString();
                    return;
                }
                // A composite format is used as a template. For example, "{0} kg" with 5 shows "5
                // kg".
                if (format.Contains("{0}"))
                {
                    this._txtBox.Text = string.Format(format, value);
                    return;
                }
                // Any other format is passed as a standard or custom numeric format with the
                // current UI culture. For example, "F2" formats 3.14159 as 3.14 with a culture
                // that uses '.' as decimal separator.
                if (this.ValueType.IsNumericIntegral())
                {
                    global::System.IFormattable valueInt = (global::System.IFormattable)value;
                    this._txtBox.Text = valueInt.ToString(format, CultureInfo.CurrentUICulture);
                }
                else
                {
                    global::System.IFormattable valueDouble = (global::System.IFormattable)value;
                    this._txtBox.Text = valueDouble.ToString(format, CultureInfo.CurrentUICulture);
                }
            }
        }

        /// <summary>
        /// Null until OnApplyTemplate finds a TextBox part. The handlers that use it are attached
        /// only after it is found.
        /// </summary>
        private global::System.Windows.Controls.TextBox _txtBox;

        /// <summary>
        /// True only while the control itself writes the text box, in OnApplyTemplate and
        /// ProcessValueChange.
        /// </summary>
        private bool _isUpdatingText;

        public static readonly global::System.Windows.ComponentResourceKey ValueOutOfRangeExceptionStringKey;

        public static readonly global::System.Windows.RoutedEvent ValueChangedEvent;

        public static readonly global::System.Windows.DependencyProperty ButtonVisibilityProperty;

        public static readonly global::System.Windows.DependencyProperty DelayProperty;

        public static readonly global::System.Windows.DependencyProperty IncrementProperty;

        public static readonly global::System.Windows.DependencyProperty IntervalProperty;

        public static readonly global::System.Windows.DependencyProperty IsTextBoxReadOnlyProperty;

        public static readonly global::System.Windows.DependencyProperty MaximumProperty;

        public static readonly global::System.Windows.DependencyProperty MinimumProperty;

        public static readonly global::System.Windows.DependencyProperty NullValueDisplayStringProperty;

        public static readonly global::System.Windows.DependencyProperty PrecisionProperty;

        public static readonly global::System.Windows.DependencyProperty RejectNonNumericCharactersProperty;

        public static readonly global::System.Windows.DependencyProperty RepeatButtonStyleProperty;

        public static readonly global::System.Windows.DependencyProperty RepeatIntervalProperty;

        public static readonly global::System.Windows.DependencyProperty TextBoxStyleProperty;

        public static readonly global::System.Windows.DependencyProperty ValueProperty;

        public static readonly global::System.Windows.DependencyProperty ValueFormatProperty;

        public static readonly global::System.Windows.DependencyProperty ValueTypeProperty;
    }
}
