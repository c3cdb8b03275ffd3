/*
 * Provides an integer input control whose editing is done by an EditorIntegerInput item that it
 * owns. When an input group is assigned, the item is added to the group, and this control's
 * properties are bound to the item's, so values flow both ways. Value is coerced into [MinValue,
 * MaxValue] and may be null only when AllowEmptyState is on. Min and max changes re-coerce it. The
 * item's ValueChanged is raised again as this control's event, except while the bindings are being
 * set up. Free text is turned into a value by stripping, parsing, then the ConvertFreeTextEntry
 * event, and finally 0.
 */
using GrapeCity.Wpf.SpreadSheet.Controls.Primitives;
using System;
using System.ComponentModel;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;

namespace GrapeCity.Wpf.SpreadSheet.Controls
{
    /// <summary>
    /// Represents user interface for integer type input control including a literal control and spin button control.
    /// </summary>
    [DefaultEvent("ValueChanged")]
    [DesignTimeVisible(true)]
    internal class IntegerInput : InputNumericControl
    {
        #region Static main handlers 

        #region Dependency properties

        /// <summary>
        /// Default null, two-way by default, and journaled. Animation is prohibited and the coerce
        /// callback clamps every assignment. The default UpdateSourceTrigger of LostFocus applies
        /// to outside bindings only; the internal binding to the item overrides it.
        /// </summary>
        public static readonly DependencyProperty ValueProperty =
                DependencyProperty.Register("Value", typeof(int?), typeof(IntegerInput),
                    new FrameworkPropertyMetadata(null, FrameworkPropertyMetadataOptions.AffectsMeasure |
                        FrameworkPropertyMetadataOptions.AffectsArrange | FrameworkPropertyMetadataOptions.BindsTwoWayByDefault |
                        FrameworkPropertyMetadataOptions.Journal, null,
                            new CoerceValueCallback(OnCoerceValue), true, UpdateSourceTrigger.LostFocus));

        /// <summary>
        /// Defaults cover the whole int range, so nothing is clamped until a bound is set. A change
        /// re-coerces Value.
        /// </summary>
        public static readonly DependencyProperty MinValueProperty =
            DependencyProperty.Register("MinValue", typeof(int), typeof(IntegerInput),
            new FrameworkPropertyMetadata(int.MinValue, OnMinValueChanged));

        public static readonly DependencyProperty MaxValueProperty =
            DependencyProperty.Register("MaxValue", typeof(int), typeof(IntegerInput),
            new FrameworkPropertyMetadata(int.MaxValue, OnMaxValueChanged));

        /// <summary>
        /// No callback or coercion; the value only flows to the item through its two-way binding.
        /// </summary>
        public static readonly DependencyProperty IncrementProperty =
            DependencyProperty.Register("Increment", typeof(int), typeof(IntegerInput),
            new FrameworkPropertyMetadata(1));

        #endregion // Dependency properties

        static IntegerInput()
        {
            FrameworkElement.DefaultStyleKeyProperty.OverrideMetadata(typeof(IntegerInput),
                new FrameworkPropertyMetadata(typeof(IntegerInput)));
        }

        #endregion // Static main handlers

        #region Fields

        /// <summary>
        /// Created once in the constructor and reused; it is placed into the group only when
        /// OnInputGroupAssigned runs.
        /// </summary>
        private EditorIntegerInput _EditControl;

        /// <summary>
        /// True only while UpdateBindings runs. Setting bindings makes the item take this control's
        /// values and raise ValueChanged, and this flag keeps those echoes from being reported as
        /// user changes.
        /// </summary>
        private bool _UpdatingBindings = false;

        #endregion // Fields

        #region Constructors

        /// <summary>
        /// The item is created and wired here, but it stays outside any group and unbound until
        /// OnInputGroupAssigned.
        /// </summary>
        public IntegerInput()
            : base()
        {
            _EditControl = new EditorIntegerInput();
            _EditControl.VerticalAlignment = VerticalAlignment.Center;
            _EditControl.HorizontalAlignment = HorizontalAlignment.Left;
            _EditControl.ValueChanged += new RoutedEventHandler(EditControlValueChanged);
        }

        #endregion // Constructors

        #region Methods

        /// <summary>
        /// Binds each setting of the item to the matching property on this control; calling it
        /// again replaces the earlier bindings. The finally block clears the flag even if a
        /// SetBinding call throws.
        /// </summary>
        private void UpdateBindings()
        {
            _UpdatingBindings = true;
            try
            {
                Binding binding = new Binding("Value");
                binding.Mode = BindingMode.TwoWay;
                binding.Source = this;
                // PropertyChanged makes edits in the item reach Value at once, instead of waiting
                // for the property's LostFocus default.
                binding.UpdateSourceTrigger = UpdateSourceTrigger.PropertyChanged;
                _EditControl.SetBinding(EditorIntegerInput.ValueProperty, binding);

                binding = new Binding("MinValue");
                binding.Mode = BindingMode.TwoWay;
                binding.Source = this;
                _EditControl.SetBinding(EditorIntegerInput.MinValueProperty, binding);

                binding = new Binding("MaxValue");
                binding.Mode = BindingMode.TwoWay;
                binding.Source = this;
                _EditControl.SetBinding(EditorIntegerInput.MaxValueProperty, binding);

                binding = new Binding("AutoOverwrite");
                binding.Mode = BindingMode.TwoWay;
                binding.Source = this;
                _EditControl.SetBinding(EditorIntegerInput.AutoOverwriteProperty, binding);

                binding = new Binding("Increment");
                binding.Mode = BindingMode.TwoWay;
                binding.Source = this;
                _EditControl.SetBinding(EditorIntegerInput.IncrementProperty, binding);

                binding = new Binding("AllowEmptyState");
                binding.Mode = BindingMode.TwoWay;
                binding.Source = this;
                _EditControl.SetBinding(EditorIntegerInput.AllowEmptyStateProperty, binding);

                // IsReadOnly is bound one-way on the group, not the item, and only when the group
                // is an EditorInputGroup; other group types keep their own read-only state.
                EditorInputGroup group = GetInputGroup() as EditorInputGroup;
                if (group != null)
                {
                    binding = new Binding("IsReadOnly");
                    binding.Mode = BindingMode.OneWay;
                    binding.UpdateSourceTrigger = UpdateSourceTrigger.PropertyChanged;
                    binding.Source = this;
                    group.SetBinding(EditorInputGroup.IsReadOnlyProperty, binding);
                }

                binding = new Binding("DisplayFormat");
                binding.Mode = BindingMode.TwoWay;
                binding.Source = this;
                _EditControl.SetBinding(EditorIntegerInput.DisplayFormatProperty, binding);

                binding = new Binding("NavigationKeyValueChange");
                binding.Mode = BindingMode.OneWay;
                binding.Source = this;
                _EditControl.SetBinding(EditorNumericInput.NavigationKeyValueChangeProperty, binding);

                binding = new Binding("MouseWheelValueChangeEnabled");
                binding.Mode = BindingMode.OneWay;
                binding.Source = this;
                _EditControl.SetBinding(EditorNumericInput.MouseWheelValueChangeEnabledProperty, binding);
            }
            finally
            {
                _UpdatingBindings = false;
            }
        }

        #endregion // Methods

        #region Overridden methods

        /// <summary>
        /// The item must be in the group's Items before the up/down button position is computed
        /// from its index. Bindings are set even when there is no group.
        /// </summary>
        protected override void OnInputGroupAssigned()
        {
            EditorGroup group = GetInputGroup();
            if (group != null)
            {
                group.Items.Add(_EditControl);
            }

            UpdateBindings();

            base.OnInputGroupAssigned();
        }

        /// <summary>
        /// The text box is refreshed even while bindings are being set up. Marking the item's event
        /// handled stops it bubbling; callers see this control's ValueChanged instead.
        /// </summary>
        private void EditControlValueChanged(object sender, RoutedEventArgs e)
        {
            if (!_UpdatingBindings)
            {
                OnValueChanged(new RoutedEventArgs(ValueChangedEvent));
            }

            UpdateFreeTextBoxValue();

            e.Handled = true;
        }

        /// <summary>
        /// Places the spin buttons right after the item. With no group, or with the item missing
        /// from Items (IndexOf gives -1), this returns 0.
        /// </summary>
        protected override int GetUpDownButtonInsertPosition()
        {
            EditorGroup group = GetInputGroup();
            if (group == null)
            {
                return 0;
            }

            int editIndex = group.Items.IndexOf(_EditControl);
            return editIndex + 1;
        }

        protected override EditorInputBase GetDefaultInputItem()
        {
            return this._EditControl;
        }

        /// <summary>
        /// The value is set on the item and reaches Value through the two-way binding, where
        /// coercion applies: with MinValue 5 and no empty state, the 0 ends up as 5.
        /// </summary>
        protected override void ResetValue()
        {
            if (AllowEmptyState)
            {
                _EditControl.Value = null;
            }
            else
            {
                _EditControl.Value = 0;
            }
        }

        /// <summary>
        /// A null Value yields an empty string; otherwise the item formats the number.
        /// </summary>
        protected override string GetInputStringValue()
        {
            if (!Value.HasValue)
            {
                return "";
            }

            return _EditControl.ToString();
        }

        protected override void OnClear()
        {
            ResetValue();
        }

        /// <summary>
        /// Text that int.TryParse rejects, such as "3.5", is ignored. A parsed number is still
        /// clamped, so pasting 999 with MaxValue 100 gives 100.
        /// </summary>
        protected override void OnClipboardPaste()
        {
            if (Clipboard.ContainsText())
            {
                int result = 0;
                if (int.TryParse(Clipboard.GetText(), out result))
                {
                    Value = result;
                }
            }
        }

        public override string ToString()
        {
            return GetInputStringValue();
        }

        /// <summary>
        /// Tries in order: an empty stripped text gives null, text the item can parse gives that
        /// number, the ConvertFreeTextEntry handlers come next, and 0 is the fallback. Each result
        /// passes through coercion, so a null with AllowEmptyState off keeps the current Value. The
        /// finally block clears _IsApplyingTextBoxValue on every early return or throw.
        /// </summary>
        protected override void ApplyFreeTextValue()
        {
            if (_FreeTextEntryBox == null)
            {
                return;
            }

            try
            {
                _IsApplyingTextBoxValue = true;
                int result = 0;
                string text = _EditControl.StripNonNumeric(_FreeTextEntryBox.Text);
                if (string.IsNullOrEmpty(text))
                {
                    Value = null;
                    return;
                }

                if (_EditControl.TryParse(text, out result))
                {
                    Value = result;
                    return;
                }

                FreeTextEntryConversionEventArgs args = new FreeTextEntryConversionEventArgs(ConvertFreeTextEntryEvent, this, text);
                OnConvertFreeTextEntry(args);
                if (args.IsValueConverted)
                {
                    if (args.ControlValue is int)
                    {
                        Value = (int)args.ControlValue;
                        return;
                    }

                    if (args.ControlValue == null)
                    {
                        Value = null;
                        return;
                    }

                    // A handler that marks the value converted must supply an int or null; any
                    // other type ends the apply with this exception.
                    throw new ArgumentException("ControlValue assigned is not int type.");
                }

                // Reached when neither parsing nor a handler produced a value; coercion then
                // clamps 0 into the range.
                Value = 0;
            }
            finally
            {
                _IsApplyingTextBoxValue = false;
            }
        }

        #endregion // Overridden methods

        #region Dependency property main handlers

        #region Value

        public int? Value
        {
            get { return (int?)GetValue(ValueProperty); }
            set { SetValue(ValueProperty, value); }
        }

        private static object OnCoerceValue(DependencyObject o, object value)
        {
            IntegerInput obj = o as IntegerInput;
            if (obj != null)
            {
                return obj.OnCoerceValue((int?)value);
            }
            return value;
        }

        /// <summary>
        /// A null with empty state off is replaced by the current Value, so the assignment has no
        /// effect. The max check runs before the min check. With MinValue 0 and MaxValue 10, 15
        /// becomes 10 and -3 becomes 0.
        /// </summary>
        protected virtual int? OnCoerceValue(int? value)
        {
            if (!value.HasValue && !this.AllowEmptyState)
            {
                value = this.Value;
            }
            else if (value.HasValue)
            {
                if (value > MaxValue)
                {
                    value = MaxValue;
                }
                else if (value < MinValue)
                {
                    value = MinValue;
                }
            }
            return value;
        }

        #endregion // Value

        #region MinValue

        public int MinValue
        {
            get { return (int)GetValue(MinValueProperty); }
            set { SetValue(MinValueProperty, value); }
        }

        private static void OnMinValueChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            ((IntegerInput)d).OnMinValueChanged((int)e.OldValue, (int)e.NewValue);
        }

        /// <summary>
        /// Re-runs coercion on the stored Value, so narrowing the range moves it: Value 50 with
        /// MinValue raised to 60 becomes 60.
        /// </summary>
        private void OnMinValueChanged(int oldValue, int newValue)
        {
            CoerceValue(ValueProperty);
        }

        #endregion // MinValue

        #region MaxValue

        public int MaxValue
        {
            get { return (int)GetValue(MaxValueProperty); }
            set { SetValue(MaxValueProperty, value); }
        }

        private static void OnMaxValueChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            ((IntegerInput)d).OnMaxValueChanged((int)e.OldValue, (int)e.NewValue);
        }

        /// <summary>
        /// Same re-coercion for the upper bound: Value 50 with MaxValue lowered to 20 becomes 20.
        /// </summary>
        private void OnMaxValueChanged(int oldValue, int newValue)
        {
            CoerceValue(ValueProperty);
        }

        #endregion // MaxValue

        #region Increment

        public int Increment
        {
            get { return (int)GetValue(IncrementProperty); }
            set { SetValue(IncrementProperty, value); }
        }
        #endregion // Increment

        #endregion // Dependency property main handlers
    }
}
