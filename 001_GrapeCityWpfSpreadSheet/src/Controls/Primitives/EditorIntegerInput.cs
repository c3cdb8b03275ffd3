using System;
using System.Globalization;
using System.Text;
using System.Windows;
using System.Windows.Input;

namespace GrapeCity.Wpf.SpreadSheet.Controls.Primitives
{
    /// <summary>
    /// The input part of a whole number. While the user types, the typed text is shown and the
    /// value follows it whenever it is a number within MinValue..MaxValue; when the part loses the
    /// focus the typed number is taken, brought into range. Otherwise the value is shown in
    /// DisplayFormat.
    /// </summary>
    internal class EditorIntegerInput : EditorNumericInput
    {
        public static readonly DependencyProperty ValueProperty =
            DependencyProperty.Register("Value", typeof(int?), typeof(EditorIntegerInput),
                new FrameworkPropertyMetadata(null, FrameworkPropertyMetadataOptions.BindsTwoWayByDefault,
                    OnValueChanged, OnCoerceValue));

        public static readonly DependencyProperty MinValueProperty =
            DependencyProperty.Register("MinValue", typeof(int), typeof(EditorIntegerInput),
                new FrameworkPropertyMetadata(int.MinValue, OnRangeChanged));

        public static readonly DependencyProperty MaxValueProperty =
            DependencyProperty.Register("MaxValue", typeof(int), typeof(EditorIntegerInput),
                new FrameworkPropertyMetadata(int.MaxValue, OnRangeChanged));

        public static readonly DependencyProperty IncrementProperty =
            DependencyProperty.Register("Increment", typeof(int), typeof(EditorIntegerInput),
                new FrameworkPropertyMetadata(1));

        public static readonly DependencyProperty AllowEmptyStateProperty =
            DependencyProperty.Register("AllowEmptyState", typeof(bool), typeof(EditorIntegerInput),
                new FrameworkPropertyMetadata(true, OnRangeChanged));

        public static readonly DependencyProperty DisplayFormatProperty =
            DependencyProperty.Register("DisplayFormat", typeof(string), typeof(EditorIntegerInput),
                new FrameworkPropertyMetadata("", OnDisplayFormatChanged));

        public static readonly RoutedEvent ValueChangedEvent =
            EventManager.RegisterRoutedEvent("ValueChanged", RoutingStrategy.Bubble, typeof(RoutedEventHandler), typeof(EditorIntegerInput));

        /// <summary>
        /// The text typed since the part got the focus or the value last changed from outside;
        /// null while nothing is being typed.
        /// </summary>
        private string _InputText;

        /// <summary>
        /// Set while typing changes the value, so the change keeps the typed text.
        /// </summary>
        private bool _SettingFromInput;

        /// <summary>
        /// Set when the part gets the focus with AutoOverwrite on; the next typed character then
        /// starts a new number.
        /// </summary>
        private bool _OverwritePending;

        public event RoutedEventHandler ValueChanged
        {
            add { AddHandler(ValueChangedEvent, value); }
            remove { RemoveHandler(ValueChangedEvent, value); }
        }

        public int? Value
        {
            get { return (int?)GetValue(ValueProperty); }
            set { SetValue(ValueProperty, value); }
        }

        public int MinValue
        {
            get { return (int)GetValue(MinValueProperty); }
            set { SetValue(MinValueProperty, value); }
        }

        public int MaxValue
        {
            get { return (int)GetValue(MaxValueProperty); }
            set { SetValue(MaxValueProperty, value); }
        }

        public int Increment
        {
            get { return (int)GetValue(IncrementProperty); }
            set { SetValue(IncrementProperty, value); }
        }

        public bool AllowEmptyState
        {
            get { return (bool)GetValue(AllowEmptyStateProperty); }
            set { SetValue(AllowEmptyStateProperty, value); }
        }

        public string DisplayFormat
        {
            get { return (string)GetValue(DisplayFormatProperty); }
            set { SetValue(DisplayFormatProperty, value); }
        }

        private static object OnCoerceValue(DependencyObject d, object value)
        {
            EditorIntegerInput input = (EditorIntegerInput)d;
            int? v = (int?)value;
            if (!v.HasValue)
            {
                // Empty is refused by keeping the current value when empty state is not allowed.
                return input.AllowEmptyState ? v : input.Value;
            }
            return input.Clamp(v.Value);
        }

        private static void OnValueChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            EditorIntegerInput input = (EditorIntegerInput)d;
            if (!input._SettingFromInput)
            {
                input._InputText = null;
            }
            input.InvalidateText();
            input.RaiseEvent(new RoutedEventArgs(ValueChangedEvent, input));
        }

        private static void OnRangeChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            d.CoerceValue(ValueProperty);
        }

        private static void OnDisplayFormatChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            ((EditorIntegerInput)d).InvalidateText();
        }

        private int Clamp(int value)
        {
            if (value > MaxValue)
            {
                return MaxValue;
            }
            if (value < MinValue)
            {
                return MinValue;
            }
            return value;
        }

        /// <summary>
        /// Keeps the digits of the text and a minus sign that comes before them, dropping every
        /// other character: "1,234" gives "1234" and " -5 " gives "-5".
        /// </summary>
        public string StripNonNumeric(string text)
        {
            if (text == null)
            {
                return "";
            }
            string negativeSign = NumberFormatInfo.CurrentInfo.NegativeSign;
            StringBuilder sb = new StringBuilder();
            for (int i = 0; i < text.Length; i++)
            {
                char c = text[i];
                if (c >= '0' && c <= '9')
                {
                    sb.Append(c);
                }
                else if (sb.Length == 0 && (c == '-' || string.CompareOrdinal(text, i, negativeSign, 0, negativeSign.Length) == 0))
                {
                    sb.Append('-');
                }
            }
            return sb.ToString();
        }

        /// <summary>
        /// Reads a whole number made of digits and an optional leading minus sign; false when the
        /// text is not one or lies outside the range of int.
        /// </summary>
        public bool TryParse(string text, out int value)
        {
            return int.TryParse(text, NumberStyles.AllowLeadingSign, CultureInfo.InvariantCulture, out value);
        }

        /// <summary>
        /// The value as plain text in the current culture; empty when there is no value.
        /// </summary>
        public override string ToString()
        {
            int? value = Value;
            return value.HasValue ? value.Value.ToString(CultureInfo.CurrentCulture) : "";
        }

        protected override string GetDisplayText()
        {
            if (_InputText != null)
            {
                return _InputText;
            }
            int? value = Value;
            if (!value.HasValue)
            {
                return "";
            }
            try
            {
                return value.Value.ToString(DisplayFormat, CultureInfo.CurrentCulture);
            }
            catch (FormatException)
            {
                return value.Value.ToString(CultureInfo.CurrentCulture);
            }
        }

        internal override void Increase()
        {
            Step(Increment);
        }

        internal override void Decrease()
        {
            Step(-(long)Increment);
        }

        private void Step(long amount)
        {
            CommitInputText();
            long next = (long)Value.GetValueOrDefault() + amount;
            next = Math.Max(int.MinValue, Math.Min(int.MaxValue, next));
            Value = (int)next;
        }

        protected override void InputText(string text)
        {
            string current = _OverwritePending ? "" : (_InputText ?? ToInvariantText());
            _OverwritePending = false;
            foreach (char c in text)
            {
                string next;
                if (c >= '0' && c <= '9')
                {
                    next = current == "0" ? c.ToString() : current + c;
                }
                else if (c == '-' && current.Length == 0)
                {
                    next = "-";
                }
                else
                {
                    continue;
                }
                // A digit that would carry the number past the range of int is not taken.
                int parsed;
                if (next != "-" && !TryParse(next, out parsed))
                {
                    continue;
                }
                current = next;
            }
            ApplyInputText(current);
        }

        protected override void RemoveLastCharacter()
        {
            string current = _OverwritePending ? "" : (_InputText ?? ToInvariantText());
            _OverwritePending = false;
            if (current.Length > 0)
            {
                current = current.Substring(0, current.Length - 1);
            }
            ApplyInputText(current);
        }

        private string ToInvariantText()
        {
            int? value = Value;
            return value.HasValue ? value.Value.ToString(CultureInfo.InvariantCulture) : "";
        }

        /// <summary>
        /// Shows the typed text and lets the value follow it where it can: an empty text empties
        /// the value when that is allowed, and a number within range becomes the value.
        /// </summary>
        private void ApplyInputText(string text)
        {
            _InputText = text;
            _SettingFromInput = true;
            try
            {
                int parsed;
                if (text.Length == 0 || text == "-")
                {
                    if (AllowEmptyState)
                    {
                        Value = null;
                    }
                }
                else if (TryParse(text, out parsed) && parsed >= MinValue && parsed <= MaxValue)
                {
                    Value = parsed;
                }
            }
            finally
            {
                _SettingFromInput = false;
            }
            InvalidateText();
        }

        /// <summary>
        /// Takes the typed number as the value, brought into range, and ends the typing.
        /// </summary>
        private void CommitInputText()
        {
            string text = _InputText;
            if (text == null)
            {
                return;
            }
            _InputText = null;
            int parsed;
            if (TryParse(text, out parsed))
            {
                Value = parsed;
            }
            else
            {
                // No number: empty when allowed, otherwise coercion keeps the current value.
                Value = null;
            }
            InvalidateText();
        }

        protected override void OnGotKeyboardFocus(KeyboardFocusChangedEventArgs e)
        {
            _OverwritePending = AutoOverwrite;
            base.OnGotKeyboardFocus(e);
        }

        protected override void OnLostKeyboardFocus(KeyboardFocusChangedEventArgs e)
        {
            _OverwritePending = false;
            CommitInputText();
            base.OnLostKeyboardFocus(e);
        }
    }
}
