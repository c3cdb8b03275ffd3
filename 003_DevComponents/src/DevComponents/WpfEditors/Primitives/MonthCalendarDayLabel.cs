/*
 * A toggle button that stands for one day in a month calendar and shows that day's number as its
 * content. Its state lives in dependency properties: Date and IsTrailing can be read by anyone but
 * written only from inside the assembly, while IsToday, Selectable and AutoToggle are public. A
 * Date change goes through a static callback into the virtual OnDateChanged, which rewrites
 * Content. A click reaches OnToggle, which first applies the AutoToggle rule and then asks
 * CanToggle, which also looks at the templated parent calendar.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;

namespace DevComponents.WpfEditors.Primitives
{
    /// <summary>
    /// Day number in the month calendar.
    /// </summary>
    [System.ComponentModel.DesignTimeVisibleAttribute(false)]
    public class MonthCalendarDayLabel : System.Windows.Controls.Primitives.ToggleButton
    {
        #region Dependency Properties
        /// <summary>
        /// Identifies the <see cref="AutoToggle"/> dependency property.
        /// </summary>
        public static readonly DependencyProperty AutoToggleProperty =
            DependencyProperty.Register("AutoToggle", typeof(bool), typeof(MonthCalendarDayLabel),
            new UIPropertyMetadata(true));
        /// <summary>
        /// Defaults to true. It is read only in OnToggle, where false means a checked label stays
        /// checked when it is clicked again.
        /// </summary>
        [System.ComponentModel.DescriptionAttribute("Indicates whether day when clicked will automatically toggle its state from selected to unselected. When set to false day will be selected when clicked but not unselected when clicked again.")]
        public bool AutoToggle
        {
            get { return (bool)GetValue(AutoToggleProperty); }
            set { SetValue(AutoToggleProperty, value); }
        }

        /// <summary>
        /// Identifies the <see cref="Date"/> dependency property.
        /// </summary>
        private static readonly DependencyPropertyKey DatePropertyKey =
            DependencyProperty.RegisterReadOnly("Date", typeof(DateTime), typeof(MonthCalendarDayLabel),
            new UIPropertyMetadata(DateTime.MinValue, new PropertyChangedCallback(DatePropertyChanged)));
        /// <summary>
        /// This public identifier lets bindings and styles read Date, but a write needs
        /// DatePropertyKey, so only the internal setter can change it.
        /// </summary>
        public static readonly DependencyProperty DateProperty = DatePropertyKey.DependencyProperty;

        public DateTime Date
        {
            get { return (DateTime)GetValue(DateProperty); }
            internal set { SetValue(DatePropertyKey, value); }
        }
        /// <summary>
        /// Forwards each Date change to the virtual instance method, so derived labels can override
        /// how a date is shown.
        /// </summary>
        private static void DatePropertyChanged(DependencyObject o, DependencyPropertyChangedEventArgs e)
        {
            MonthCalendarDayLabel button = o as MonthCalendarDayLabel;
            if (button != null)
                button.OnDateChanged((System.DateTime)e.OldValue, (System.DateTime)e.NewValue);
        }
        /// <summary>
        /// Called when <see cref="Date"/> property has changed.
        /// </summary>
        /// <param name="oldValue">Old property value.</param>
        /// <param name="newValue">New property value.</param>
        protected virtual void OnDateChanged(DateTime oldValue, DateTime newValue)
        {
            // Only the day of the month is shown, so a Date of 7 March gives "7". The callback
            // runs only on a change, so Content stays unset while Date keeps its default
            // DateTime.MinValue.
            Content = newValue.Day.ToString();
        }

        /// <summary>
        /// Identifies the <see cref="IsToday"/> dependency property.
        /// </summary>
        public static readonly DependencyProperty IsTodayProperty =
            DependencyProperty.Register("IsToday", typeof(bool), typeof(MonthCalendarDayLabel),
            new FrameworkPropertyMetadata(false));
        public bool IsToday
        {
            get { return (bool)GetValue(IsTodayProperty); }
            set { SetValue(IsTodayProperty, value); }
        }

        /// <summary>
        /// Identifies the <see cref="IsTrailing"/> dependency property.
        /// </summary>
        private static readonly DependencyPropertyKey IsTrailingPropertyKey =
            DependencyProperty.RegisterReadOnly("IsTrailing", typeof(bool), typeof(MonthCalendarDayLabel),
            new UIPropertyMetadata(false));
        /// <summary>
        /// Same read-only pattern as Date: outside code can read IsTrailing, but only the internal
        /// setter can write it.
        /// </summary>
        public static readonly DependencyProperty IsTrailingProperty = IsTrailingPropertyKey.DependencyProperty;

        [System.ComponentModel.DefaultValueAttribute(false)]
        public bool IsTrailing
        {
            get { return (bool)GetValue(IsTrailingProperty); }
            internal set { SetValue(IsTrailingPropertyKey, value); }
        }

        /// <summary>
        /// Identifies the <see cref="Selectable"/> dependency property.
        /// </summary>
        public static readonly DependencyProperty SelectableProperty =
            DependencyProperty.Register("Selectable", typeof(bool), typeof(MonthCalendarDayLabel),
            new FrameworkPropertyMetadata(true, new PropertyChangedCallback(SelectablePropertyChanged)));

        [System.ComponentModel.DefaultValueAttribute(true)]
        [System.ComponentModel.DescriptionAttribute("Indicates whether label is selectable.")]
        public bool Selectable
        {
            get { return (bool)GetValue(SelectableProperty); }
            set { SetValue(SelectableProperty, value); }
        }

        /// <summary>
        /// Forwards to OnSelectableChanged, which does nothing here. Override it in a derived class
        /// to react to the change.
        /// </summary>
        private static void SelectablePropertyChanged(DependencyObject o, DependencyPropertyChangedEventArgs e)
        {
            MonthCalendarDayLabel label = o as MonthCalendarDayLabel;
            if (label != null)
                label.OnSelectableChanged((bool)e.OldValue, (bool)e.NewValue);
        }
        protected virtual void OnSelectableChanged(bool oldValue, bool newValue)
        {
        }
        #endregion

        #region Constructor
        /// <summary>
        /// Static constructor that registers global styling information.
        /// </summary>
        static MonthCalendarDayLabel()
        {
            FrameworkElement.DefaultStyleKeyProperty.OverrideMetadata(typeof(MonthCalendarDayLabel), new FrameworkPropertyMetadata(typeof(MonthCalendarDayLabel)));
        }
        #endregion

        #region Internal Implementation
        /// <summary>
        /// Only Saturday and Sunday count as weekend days, whatever the culture.
        /// </summary>
        internal static bool IsWeekend(DateTime d)
        {
            return d.DayOfWeek == DayOfWeek.Saturday || d.DayOfWeek == DayOfWeek.Sunday;
        }
        protected override void OnToggle()
        {
            if (IsChecked != null)
            {
                // An indeterminate (null) IsChecked skips this guard. A checked label with
                // AutoToggle false returns early, so a click can select but never unselect it.
                if (IsChecked.Value && !AutoToggle)
                    return;
            }
            // Every other case still needs CanToggle. For example, an unchecked, selectable label
            // inside a SingleMonthCalendar whose AutoSelect is false stays unchecked.
            if (CanToggle())
                base.OnToggle();
        }
        private bool CanToggle()
        {
            // When the label was not created by a SingleMonthCalendar template, the cast yields
            // null and only Selectable decides.
            SingleMonthCalendar cal = TemplatedParent as SingleMonthCalendar;
            if (cal != null)
                return Selectable && cal.AutoSelect;
            return Selectable;
        }
        #endregion
    }
}
