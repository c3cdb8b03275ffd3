/*
 * Builds a numeric text box with two repeat buttons and keeps its text and its nullable Value
 * property in step. Typing goes through OnTextChanged, which parses the text and sets Value.
 * Setting Value any other way goes through OnValueChanged, which rewrites the text through
 * UpdateText. The shared _updatingText flag stops each path from setting off the other.
 * CoerceValue clamps every non-null value into the Minimum to Maximum range, and OnRangeChanged
 * runs it again whenever either bound changes, while the buttons and the arrow keys both go
 * through Step.
 */
using System;
using System.Globalization;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Input;

namespace GrapeCity.Wpf.SpreadSheet.Controls
{
    /// <summary>
    /// A number box with up and down buttons. The value may be empty (null), as it is once the
    /// text is cleared; other typed text that is not a number leaves the value as it was and is
    /// put back when the box loses focus. Values
    /// are kept between <see cref="Minimum"/> and <see cref="Maximum"/>.
    /// </summary>
    public class Spinner : UserControl
    {
        private readonly TextBox _textBox;
        /// <summary>
        /// True while one side is writing the other: OnTextChanged ignores text changes and
        /// OnValueChanged skips rewriting the text while it is set.
        /// </summary>
        private bool _updatingText;

        public static readonly DependencyProperty ValueProperty = DependencyProperty.Register(
            "Value", typeof(double?), typeof(Spinner),
            new FrameworkPropertyMetadata(null, FrameworkPropertyMetadataOptions.BindsTwoWayByDefault, OnValueChanged, CoerceValue));

        public static readonly DependencyProperty MinimumProperty = DependencyProperty.Register(
            "Minimum", typeof(double), typeof(Spinner), new PropertyMetadata(double.MinValue, OnRangeChanged));

        public static readonly DependencyProperty MaximumProperty = DependencyProperty.Register(
            "Maximum", typeof(double), typeof(Spinner), new PropertyMetadata(double.MaxValue, OnRangeChanged));

        public static readonly DependencyProperty IncrementProperty = DependencyProperty.Register(
            "Increment", typeof(double), typeof(Spinner), new PropertyMetadata(1.0));

        public static readonly RoutedEvent ValueChangedEvent = EventManager.RegisterRoutedEvent(
            "ValueChanged", RoutingStrategy.Bubble, typeof(RoutedPropertyChangedEventHandler<double?>), typeof(Spinner));

        public Spinner()
        {
            _textBox = new TextBox { VerticalContentAlignment = VerticalAlignment.Center, BorderThickness = new Thickness(0) };
            _textBox.TextChanged += (s, e) => OnTextChanged();
            // Typed text is only reformatted when focus leaves the box, so a clamped or unparsable
            // entry is replaced here; typing 20 with Maximum 15 sets Value to 15 at once but
            // leaves 20 showing until focus leaves.
            _textBox.LostKeyboardFocus += (s, e) => UpdateText();
            _textBox.PreviewKeyDown += OnTextBoxPreviewKeyDown;

            // The buttons cannot take focus, so clicking them leaves keyboard focus in the text
            // box and does not set off the focus-loss rewrite.
            var up = new RepeatButton { Content = "\u25B4", Padding = new Thickness(0), FontSize = 8, Width = 16, Focusable = false };
            var down = new RepeatButton { Content = "\u25BE", Padding = new Thickness(0), FontSize = 8, Width = 16, Focusable = false };
            up.Click += (s, e) => Step(1);
            down.Click += (s, e) => Step(-1);

            var buttons = new UniformGrid { Rows = 2, Columns = 1 };
            buttons.Children.Add(up);
            buttons.Children.Add(down);
            DockPanel.SetDock(buttons, Dock.Right);

            var panel = new DockPanel();
            panel.Children.Add(buttons);
            panel.Children.Add(_textBox);
            Content = new Border { BorderBrush = SystemColors.ControlDarkBrush, BorderThickness = new Thickness(1), Child = panel };
            // Fills the box from the initial null Value, which gives empty text.
            UpdateText();
        }

        public double? Value
        {
            get { return (double?)GetValue(ValueProperty); }
            set { SetValue(ValueProperty, value); }
        }

        public double Minimum
        {
            get { return (double)GetValue(MinimumProperty); }
            set { SetValue(MinimumProperty, value); }
        }

        public double Maximum
        {
            get { return (double)GetValue(MaximumProperty); }
            set { SetValue(MaximumProperty, value); }
        }

        public double Increment
        {
            get { return (double)GetValue(IncrementProperty); }
            set { SetValue(IncrementProperty, value); }
        }

        /// <summary>
        /// The text shown in the box.
        /// </summary>
        public string Text
        {
            get { return _textBox.Text; }
        }

        public event RoutedPropertyChangedEventHandler<double?> ValueChanged
        {
            add { AddHandler(ValueChangedEvent, value); }
            remove { RemoveHandler(ValueChangedEvent, value); }
        }

        /// <summary>
        /// Empties the box and the value.
        /// </summary>
        public void ResetText()
        {
            Value = null;
            // If Value was already null, OnValueChanged does not fire, so this call is what clears
            // leftover unparsable text.
            UpdateText();
        }

        private static object CoerceValue(DependencyObject d, object baseValue)
        {
            var spinner = (Spinner)d;
            var value = (double?)baseValue;
            if (value.HasValue)
            {
                // Null passes through unclamped; with a range of 0 to 15, 20 becomes 15 and -3
                // becomes 0.
                return Math.Max(spinner.Minimum, Math.Min(spinner.Maximum, value.Value));
            }
            return value;
        }

        private static void OnRangeChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            // Re-clamps the current value against the new bound; lowering Maximum to 10 while
            // Value is 12 changes Value to 10, which in turn updates the text.
            d.CoerceValue(ValueProperty);
        }

        private static void OnValueChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var spinner = (Spinner)d;
            // Skipped when the change came from typing, so the user's text is not rewritten
            // mid-edit (1.50 is not turned into 1.5).
            if (!spinner._updatingText)
            {
                spinner.UpdateText();
            }
            // Raised for every change, typed or set in code, after the text has been brought up to
            // date.
            spinner.RaiseEvent(new RoutedPropertyChangedEventArgs<double?>((double?)e.OldValue, (double?)e.NewValue, ValueChangedEvent));
        }

        private void Step(int direction)
        {
            // The first step on an empty spinner only fills in a start value, without adding the
            // increment: Minimum if it is positive, else 0. With Minimum 5 the first click gives
            // 5; with Minimum -10 it gives 0.
            double start = Value ?? (Minimum > 0 ? Minimum : 0);
            // A value that is already set moves by Increment in the given direction and is then
            // clamped, so stepping down from 0 with Minimum 0 stays at 0.
            Value = Value.HasValue ? start + direction * Increment : start;
            // Selecting the new text lets the next keystroke replace it.
            _textBox.SelectAll();
        }

        private void OnTextBoxPreviewKeyDown(object sender, KeyEventArgs e)
        {
            if (e.Key == Key.Up)
            {
                Step(1);
                // Marked handled so the key goes no further than the step.
                e.Handled = true;
            }
            else if (e.Key == Key.Down)
            {
                Step(-1);
                e.Handled = true;
            }
        }

        private void OnTextChanged()
        {
            if (_updatingText)
            {
                return;
            }
            double parsed = 0;
            string text = _textBox.Text;
            // Whitespace-only text counts as empty and clears the value.
            bool empty = string.IsNullOrWhiteSpace(text);
            // Text that fails to parse, or parses to NaN, changes nothing: the value stays, and
            // UpdateText puts the old text back when focus leaves.
            if (empty || (double.TryParse(text, NumberStyles.Float, CultureInfo.CurrentCulture, out parsed) && !double.IsNaN(parsed)))
            {
                // The flag stops OnValueChanged from overwriting the text the user just typed.
                _updatingText = true;
                Value = empty ? (double?)null : parsed;
                _updatingText = false;
            }
        }

        private void UpdateText()
        {
            // The flag makes OnTextChanged ignore the TextChanged event this assignment raises.
            _updatingText = true;
            _textBox.Text = Value.HasValue ? Value.Value.ToString(CultureInfo.CurrentCulture) : string.Empty;
            _updatingText = false;
        }
    }
}
