/*
 * A spinner control for a time of day, split into hour, minute, second and AM/PM fields taken from
 * its template. A new Value (a DateTime or a TimeSpan) is split into Hours, Minutes, Seconds and,
 * in 12-hour mode, AmPm. A change to any of those fields goes through OnPropertyChanged to
 * _SetValue, which joins them back into a Value of the same kind. Typing in the template's text
 * boxes is checked in _OnTextChanged, which matches each box by its name. The up and down buttons,
 * the arrow keys and double clicks all step whichever field holds keyboard focus.
 */
using System;
using System.ComponentModel;
using System.Globalization;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Data;
using System.Windows.Input;
using DevComponents.WPF.Controls;

namespace DevComponents.WPF.Controls
{
    [DesignTimeVisible(false)]
    public class TimeOfDaySpinner : Control
    {
        #region Public Routed RoutedEvents

        /// <summary>
        /// Bubbling event raised by OnValueChanged after each new Value has been split into the
        /// fields.
        /// </summary>
        public static readonly RoutedEvent ValueChangedEvent = EventManager.RegisterRoutedEvent("ValueChanged", RoutingStrategy.Bubble, typeof(RoutedEventHandler), typeof(TimeOfDaySpinner));

        #endregion

        #region Public dependency Properties

        /// <summary>
        /// The default is read from the current UI culture once, when the type is initialised.
        /// </summary>
        public static readonly DependencyProperty AmPmProperty = DependencyProperty.Register("AmPm", typeof(string), typeof(TimeOfDaySpinner), 
            new UIPropertyMetadata(CultureInfo.CurrentUICulture.DateTimeFormat.AMDesignator));
        /// <summary>
        /// Coercion clamps rather than wraps; for example, 30 becomes 12 in 12-hour mode and 23 in
        /// 24-hour mode, and -1 becomes 0. Is24Hour is read at the moment of coercion.
        /// </summary>
        public static readonly DependencyProperty HoursProperty = DependencyProperty.Register("Hours", typeof(int), typeof(TimeOfDaySpinner), new UIPropertyMetadata(0,null,(obj, val) =>
            {
                int hour = (int)val;
                if (hour < 0) return 0;
                if ((bool)obj.GetValue(Is24HourProperty))
                {
                    if (hour > 23) return 23;
                    return hour;
                }
                if (hour > 12) return 12;
                return hour;
            }));
        public static readonly DependencyProperty IsReadOnlyProperty = DependencyProperty.Register("IsReadOnly", typeof(bool), typeof(TimeOfDaySpinner), new UIPropertyMetadata(false));
        [Browsable(true), Description("Specifies whether the value is in 24 hour format."), Category("Behavior")]
        public static readonly DependencyProperty Is24HourProperty = DependencyProperty.Register("Is24Hour", typeof(bool), typeof(TimeOfDaySpinner), new UIPropertyMetadata(false));
        public static readonly DependencyProperty MinutesProperty = DependencyProperty.Register("Minutes", typeof(int), typeof(TimeOfDaySpinner), new UIPropertyMetadata(0));
        public static readonly DependencyProperty RepeatButtonStyleProperty = DependencyProperty.Register("RepeatButtonStyle", typeof(Style), typeof(TimeOfDaySpinner), new UIPropertyMetadata(null));
        public static readonly DependencyProperty SecondsProperty = DependencyProperty.Register("Seconds", typeof(int), typeof(TimeOfDaySpinner), new UIPropertyMetadata(0));
        /// <summary>
        /// The Value change callback and OnPropertyChanged each lead to _OnValueChanged.
        /// </summary>
        public static readonly DependencyProperty ValueProperty = DependencyProperty.Register("Value", typeof(object), typeof(TimeOfDaySpinner), new UIPropertyMetadata(null, (obj, e) => ((TimeOfDaySpinner)obj)._OnValueChanged(e.OldValue, e.NewValue)));

        #endregion

        #region RoutedEvent handling (add/remove)

        public event RoutedEventHandler ValueChanged
        {
            add { AddHandler(ValueChangedEvent, value); }
            remove { RemoveHandler(ValueChangedEvent, value); }
        }

        #endregion

        #region Bindable Properties

        [Browsable(true), Description("The string which indicates AM or PM."), Category("Time")]
        public string AmPm
        {
            get { return (string)GetValue(AmPmProperty); }
            set { SetCurrentValue(AmPmProperty, value); }
        }

        [Browsable(true), Description("The hours component of the time."), Category("Time")]
        public int Hours
        {
            get { return (int)GetValue(HoursProperty); }
            set { SetCurrentValue(HoursProperty, value); }
        }

        [Browsable(true), Description("Determines whether the user can edit values directly with keyboard or if the only way to edit value is with spinner."), Category("Behavior")]
        public bool IsReadOnly
        {
            get { return (bool)GetValue(IsReadOnlyProperty); }
            set { SetCurrentValue(IsReadOnlyProperty, value); }
        }

        public bool Is24Hour
        {
            get { return (bool)GetValue(Is24HourProperty); }
            set { SetCurrentValue(Is24HourProperty, value); }
        }

        [Browsable(true), Description("The minutes component of the time."), Category("Time")]
        public int Minutes
        {
            get { return (int)GetValue(MinutesProperty); }
            set { SetCurrentValue(MinutesProperty, value); }
        }

        [Browsable(true), Description("A Style which is applied to the spinner buttons."), Category("General")]
        public Style RepeatButtonStyle
        {
            get { return (Style)GetValue(RepeatButtonStyleProperty); }
            set { SetCurrentValue(RepeatButtonStyleProperty, value); }
        }

        [Browsable(true), Description("The hours seconds of the time."), Category("Time")]
        public int Seconds
        {
            get { return (int)GetValue(SecondsProperty); }
            set { SetCurrentValue(SecondsProperty, value); }
        }

        [Browsable(true), Description("The currently selected time."), Category("Time")]
        public object Value
        {
            get { return (object)GetValue(ValueProperty); }
            set { SetCurrentValue(ValueProperty, value); }
        }

        #endregion

        #region Constructor

        static TimeOfDaySpinner()
        {
            //This OverrideMetadata call tells the system that this element wants to provide a style that is different than its base class.
            DefaultStyleKeyProperty.OverrideMetadata(typeof(TimeOfDaySpinner), new FrameworkPropertyMetadata(typeof(TimeOfDaySpinner)));
        }

        #endregion

        #region Overrides

        protected override void OnPropertyChanged(DependencyPropertyChangedEventArgs e)
        {
            base.OnPropertyChanged(e);
            // Changes flow in two directions: a new Value is split into the fields, while an
            // edited field is joined back into Value.
            if (e.Property == ValueProperty)
                _OnValueChanged(e.OldValue, e.NewValue);
            else if (e.Property == MinutesProperty || e.Property == HoursProperty || e.Property == SecondsProperty || e.Property == AmPmProperty)
                _SetValue();
        }

        public override void OnApplyTemplate()
        {
            base.OnApplyTemplate();

            // The button parts are optional; a template without them still works, with keyboard
            // stepping only.
            RepeatButton upButton = GetTemplateChild("UpButton") as RepeatButton;
            RepeatButton downButton = GetTemplateChild("DownButton") as RepeatButton;
            if (upButton != null)
            {
                upButton.Command = new RelayCommand(_UpdateValue, _CanUpdateValue, null);
                upButton.PreviewMouseDoubleClick += _DoubleClickPreview;
            }
            if (downButton != null)
            {
                downButton.Command = new RelayCommand(_DownUpdateValue, _CanDownUpdateValue, null);
                downButton.PreviewMouseDoubleClick += _DoubleClickPreview;
            }

            // Registered on the control itself, so TextChanged bubbling up from any text box in
            // the template reaches _OnTextChanged.
            this.AddHandler(TextBox.TextChangedEvent, new TextChangedEventHandler(_OnTextChanged));
            // Field widths are fixed in _Loaded, once layout has produced an ActualWidth.
            this.Loaded += _Loaded;
        }

        protected override void OnPreviewKeyDown(KeyEventArgs e)
        {
            // Up and Down step the focused field exactly like the spinner buttons, and are handled
            // so the text box never sees them.
            if (e.Key == Key.Up)
            {
                _UpdateValue();
                e.Handled = true;
                return;
            }
            if (e.Key == Key.Down)
            {
                _DownUpdateValue();
                e.Handled = true;
                return;
            }

            // Tab is moved on from the focused element itself, so it steps between the internal
            // fields; Tab with modifiers other than none or Shift is neither handled nor passed to
            // the base class.
            if (e.Key == Key.Tab)
            {
                UIElement uiElement = Keyboard.FocusedElement as UIElement;
                if (Keyboard.Modifiers == ModifierKeys.None)
                {
                    uiElement.MoveFocus(new TraversalRequest(FocusNavigationDirection.Next));
                    e.Handled = true;
                }
                else if (Keyboard.Modifiers == ModifierKeys.Shift)
                {
                    uiElement.MoveFocus(new TraversalRequest(FocusNavigationDirection.Previous));
                    e.Handled = true;
                }
            }
            else
            {
                base.OnPreviewKeyDown(e);
            }
        }

        protected virtual void OnValueChanged()
        {
            RoutedEventArgs args = new RoutedEventArgs(ValueChangedEvent, this);
            RaiseEvent(args);
        }

        #endregion

        #region Implementation

        private void _OnTextChanged(object sender, TextChangedEventArgs e)
        {
            // OriginalSource is the text box that was edited, since this handler sits on the
            // control and not on the boxes.
            TextBox box = e.OriginalSource as TextBox;
            if (box == null)
                return;
            // Only edits reported with the Create or Merge undo action are checked; any other undo
            // action is ignored.
            if (e.UndoAction != UndoAction.Create && e.UndoAction != UndoAction.Merge)
                return;

            string text = box.Text;
            // An emptied box is reset from its binding, not left blank.
            if (string.IsNullOrEmpty(text))
            {
                _InvalidValue(box, false);
                return;
            }

            int number;
            // The box's Name decides which rules apply, so the template's text boxes must be named
            // Hours, Minutes, Seconds and AmPm.
            switch (box.Name)
            {
                case "Hours":
                    if (text.IsNumber(true) == false)
                    {
                        _InvalidValue(box, false);
                        return;
                    }
                    // A third typed character is cut off rather than rejecting the whole text; for
                    // example, "123" becomes "12" with the caret after it.
                    if (text.Length > 2)
                    {
                        _InvalidValue(box, true);
                        return;
                    }

                    // Ranges match the spinner's wrap points, 0–23 or 0–12 for hours; an
                    // out-of-range number is reset through the binding.
                    number = text.ToNumber<int>();
                    if (Is24Hour)
                    {
                        if (number > 23)
                            _InvalidValue(box, false);
                    }
                    else
                    {
                        if (number > 12)
                            _InvalidValue(box, false);
                    }
                    break;
                case "Minutes":
                    if (text.IsNumber(true) == false)
                    {
                        _InvalidValue(box, false);
                        return;
                    }
                    if (text.Length > 2)
                    {
                        _InvalidValue(box, true);
                        return;
                    }

                    number = text.ToNumber<int>();
                    if (number > 59)
                        _InvalidValue(box, false);
                    break;
                case "Seconds":
                    if (text.IsNumber(true) == false)
                    {
                        _InvalidValue(box, false);
                        return;
                    }
                    if (text.Length > 2)
                    {
                        _InvalidValue(box, true);
                        return;
                    }

                    number = text.ToNumber<int>();
                    if (number > 59)
                        _InvalidValue(box, false);
                    break;
                case "AmPm":
                    // Both sides are upper-cased with the UI culture, so the comparison ignores
                    // case.
                    string upperText = text.ToUpper(CultureInfo.CurrentUICulture);
                    string upperAm = CultureInfo.CurrentUICulture.DateTimeFormat.AMDesignator.ToUpper(CultureInfo.CurrentUICulture);
                    string upperPm = CultureInfo.CurrentUICulture.DateTimeFormat.PMDesignator.ToUpper(CultureInfo.CurrentUICulture);
                    // An exact match is rewritten in the culture's own casing, so, for example,
                    // "pm" becomes "PM".
                    if (upperText == upperAm)
                    {
                        box.Text = CultureInfo.CurrentUICulture.DateTimeFormat.AMDesignator;
                        return;
                    }
                    if (upperText == upperPm)
                    {
                        box.Text = CultureInfo.CurrentUICulture.DateTimeFormat.PMDesignator;
                        return;
                    }

                    // A partial entry is accepted while it is still part of either designator, so
                    // typing can go on.
                    if (!upperAm.Contains(upperText) && !upperPm.Contains(upperText))
                    {
                        _InvalidValue(box, false);
                        return;
                    }

                    // A single letter is completed only when the two designators begin with
                    // different letters; for example, with AM and PM, typing "p" yields "PM". When
                    // both begin alike, one letter cannot choose, and the text is left as typed.
                    if (text.Length == 1 && !upperAm.StartsWith(upperPm.Substring(0, 1)))
                    {
                        if (upperAm.StartsWith(upperText))
                            box.Text = CultureInfo.CurrentUICulture.DateTimeFormat.AMDesignator;
                        else if(upperPm.StartsWith(upperText))
                            box.Text = CultureInfo.CurrentUICulture.DateTimeFormat.PMDesignator;

                        // Puts the caret after the completed designator.
                        box.SelectionStart = box.Text.Length;
                        box.SelectionLength = 0;
                    }
                    break;
            }
        }

        /// <summary>
        /// truncate keeps the first two characters; callers use it only when the text is longer
        /// than two. Otherwise the box's Text must be bound, because UpdateTarget reloads the last
        /// accepted value from the source before the text is selected for retyping.
        /// </summary>
        private void _InvalidValue(TextBox box, bool truncate)
        {
            if (truncate)
            {
                box.Text = box.Text.Substring(0, 2);
                box.SelectionStart = 2;
                box.SelectionLength = 0;
            }
            else
            {
                BindingExpression expression = box.GetBindingExpression(TextBox.TextProperty);
                expression.UpdateTarget();
                box.SelectAll();
            }
        }

        /// <summary>
        /// Any value that is neither a DateTime nor a TimeSpan is shown as 00:00:00. In 12-hour mode
        /// AmPm is derived from the value here.
        /// </summary>
        private void _OnValueChanged(object oldValue, object newValue)
        {
            // A DateTime contributes only its time of day; its date is used again in _SetValue.
            TimeSpan value;
            if (newValue is DateTime)
                value = ((DateTime) newValue).TimeOfDay;
            else if (newValue is TimeSpan)
                value = (TimeSpan)newValue;
            else
                value = new TimeSpan(0, 0, 0);

            // Converts to a 12-hour clock. For example, 15:30 becomes Hours 3 PM and 12:00 stays
            // 12 PM, while 0 stays 0 rather than becoming 12.
            if (Is24Hour == false)
                AmPm = value.Hours >= 12 ? CultureInfo.CurrentUICulture.DateTimeFormat.PMDesignator : CultureInfo.CurrentUICulture.DateTimeFormat.AMDesignator;
            if (Is24Hour == false && value.Hours > 12)
                Hours = value.Hours - 12;
            else
                Hours = value.Hours;

            // Each of these assignments, when it changes a field, passes through OnPropertyChanged
            // and so also runs _SetValue.
            Minutes = value.Minutes;
            Seconds = value.Seconds;

            // The event is raised even when Value is neither a DateTime nor a TimeSpan and the
            // fields show zero.
            OnValueChanged();
        }

        private void _SetValue()
        {
            int hours = Hours;
            int minutes = Minutes;
            int seconds = Seconds;
            // 12 counts as 0 before 12 is added in PM, so 12 AM is midnight and 12 PM is noon.
            if (Is24Hour == false && hours == 12)
                hours = 0;
            // Example: Hours 3 with the PM designator gives 15; Hours 12 with PM gives 12; Hours
            // 12 with AM gives 0.
            if (Is24Hour == false && AmPm == CultureInfo.CurrentUICulture.DateTimeFormat.PMDesignator)
                hours = hours + 12;

            // Out-of-range results leave Value unchanged instead of throwing from the TimeSpan or
            // DateTime constructors.
            if (hours < 0 || hours >= 24) return;
            if (minutes < 0 || minutes >= 60) return;
            if (seconds < 0 || seconds >= 60) return;
            object val = Value;
            // The kind of the current Value is kept: a TimeSpan stays a TimeSpan, and a DateTime
            // keeps its year, month and day.
            if (val is TimeSpan)
            {
                Value = new TimeSpan(hours, minutes, seconds);
            }
            else
            {
                DateTime date;
                if (val is DateTime)
                    date = (DateTime)val;
                else
                    date = DateTime.Now;
                Value = new DateTime(date.Year, date.Month, date.Day, hours, minutes, seconds);
            }
        }

        private void _UpdateValue(object parameter = null)
        {
            // The target field is found from keyboard focus, not from which button was pressed.
            DependencyProperty property = _FocusedProperty();
            if (property == HoursProperty)
            {
                // Stepping wraps: 23 goes to 0 in 24-hour mode, and 12 goes to 0 in 12-hour mode.
                if (Is24Hour)
                    Hours = Hours < 23 ? Hours + 1 : 0;
                else
                    Hours = Hours < 12 ? Hours + 1 : 0;
            }
            else if (property == MinutesProperty)
            {
                Minutes = Minutes < 59 ? Minutes + 1 : 0;
            }
            else if (property == SecondsProperty)
            {
                Seconds = Seconds < 59 ? Seconds + 1 : 0;
            }
            else if (property == AmPmProperty)
            {
                // Up and down both toggle between the two designators.
                if (AmPm == CultureInfo.CurrentUICulture.DateTimeFormat.PMDesignator)
                    AmPm = CultureInfo.CurrentUICulture.DateTimeFormat.AMDesignator;
                else
                    AmPm = CultureInfo.CurrentUICulture.DateTimeFormat.PMDesignator;
            }
            // Reselecting the text lets the next keystroke replace the stepped value.
            TextBox box = Keyboard.FocusedElement as TextBox;
            if (box != null)
                box.SelectAll();
        }

        private void _DownUpdateValue(object parameter = null)
        {
            DependencyProperty property = _FocusedProperty();
            if (property == HoursProperty)
            {
                // Stepping down mirrors the up wrap: 0 goes to 23 in 24-hour mode, or to 12 in
                // 12-hour mode.
                if (Is24Hour)
                    Hours = Hours > 0 ? Hours - 1 : 23;
                else
                    Hours = Hours > 0 ? Hours - 1 : 12;
            }
            if (property == MinutesProperty)
            {
                Minutes = Minutes > 0 ? Minutes - 1 : 59;
            }
            if (property == SecondsProperty)
            {
                Seconds = Seconds > 0 ? Seconds - 1 : 59;
            }
            else if (property == AmPmProperty)
            {
                if (AmPm == CultureInfo.CurrentUICulture.DateTimeFormat.PMDesignator)
                    AmPm = CultureInfo.CurrentUICulture.DateTimeFormat.AMDesignator;
                else
                    AmPm = CultureInfo.CurrentUICulture.DateTimeFormat.PMDesignator;
            }
            TextBox box = Keyboard.FocusedElement as TextBox;
            if (box != null)
                box.SelectAll();
        }

        /// <summary>
        /// Both buttons are always enabled.
        /// </summary>
        private bool _CanUpdateValue(object parameter)
        {
            return true;
        }

        private bool _CanDownUpdateValue(object parameter)
        {
            return true;
        }

        /// <summary>
        /// The double-click preview is handled, and the MouseDown visual state is shown again,
        /// before the button's command is run once directly, so a double click still steps the
        /// value.
        /// </summary>
        private static void _DoubleClickPreview(object sender, MouseButtonEventArgs e)
        {
            e.Handled = true;
            RepeatButton button = (RepeatButton)sender;
            VisualStateManager.GoToState(button, "MouseDown", true);
            ICommand command = button.Command;
            if (command.CanExecute(button.CommandParameter))
                command.Execute(button.CommandParameter);
        }

        /// <summary>
        /// Maps the focused element's Name to the property it edits; a focused element with any
        /// other name gives null, and stepping then changes nothing.
        /// </summary>
        private DependencyProperty _FocusedProperty()
        {
            FrameworkElement element = Keyboard.FocusedElement as FrameworkElement;
            switch (element.Name)
            {
                case "Hours":
                    return HoursProperty;
                case "Minutes":
                    return MinutesProperty;
                case "Seconds":
                    return SecondsProperty;
                case "AmPm":
                    return AmPmProperty;
            }
            return null;
        }

        /// <summary>
        /// The measured width of Minutes is pinned as its Width and copied to Seconds and Hours, so
        /// the three fields share one width.
        /// </summary>
        private void _Loaded(object sender, RoutedEventArgs e)
        {
            FrameworkElement minutes = GetTemplateChild("Minutes") as FrameworkElement;
            if (minutes != null && minutes.ActualWidth > 0)
                minutes.Width = minutes.ActualWidth;
            FrameworkElement seconds = GetTemplateChild("Seconds") as FrameworkElement;
            if (seconds != null) seconds.Width = minutes.Width;
            FrameworkElement hours = GetTemplateChild("Hours") as FrameworkElement;
            if (hours != null) hours.Width = minutes.Width;
        }

        #endregion

    }
}
