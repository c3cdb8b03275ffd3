/*
 * Draws one month as a grid of 42 day labels, seven day-name headers and six week-number labels,
 * all taken by name from the control template in OnApplyTemplate. Many dependency properties route
 * their changes through a static callback to a virtual instance method, and many of those call
 * UpdateCalendarDisplay. That method rebuilds every label from DisplayMonth and does nothing until
 * the template has been applied. Checking a day label sets SelectedDate through a class handler. A
 * SelectedDate change then rechecks the labels and raises PreviewSelectedDateChanged, followed by
 * SelectedDateChanged. Marked dates and their styles are read from OwnerMonthCalendar when one is
 * set.
 */
using DevComponents.WpfEditors.Primitives;
using System;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.ComponentModel.Design.Serialization;
using System.Globalization;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Markup;

namespace DevComponents.WpfEditors
{
    /// <summary>
    /// Represents single month calendar control.
    /// </summary>
	[DesignTimeVisible(false)]
    public class SingleMonthCalendar : System.Windows.Controls.Control
    {
        #region Internal Implementation

        /// <summary>
        /// One entry per grid row, filled from template parts WeekNumber1 to WeekNumber6. It is
        /// null until OnApplyTemplate runs, and an entry is null when the template lacks that part
        /// or the part has another type.
        /// </summary>
        private MonthCalendarWeekLabel[] _WeekLabels;
        /// <summary>
        /// Seven header labels, DayName1 to DayName7, in display order. Index 0 is whichever day
        /// FirstDayOfWeek names, not always Sunday.
        /// </summary>
        private MonthCalendarDayNameLabel[] _DayNameLabels;
        /// <summary>
        /// The 42 day cells, Day1 to Day42, row by row, seven per row. A null array is the sign
        /// used throughout the class that no template has been applied, so methods that touch
        /// labels test it first.
        /// </summary>
        private MonthCalendarDayLabel[] _DayLabels;
        /// <summary>
        /// The label arrays are only filled in OnApplyTemplate, so a new instance has no labels
        /// until its template is applied.
        /// </summary>
        public SingleMonthCalendar()
        {
        }

        #endregion

        #region FirstDayOfWeek
        /// <summary>
        /// Identifies the FirstDayOfWeek dependency property.
        /// </summary>
        public static readonly DependencyProperty FirstDayOfWeekProperty = DependencyProperty.Register("FirstDayOfWeek", typeof(DayOfWeek), typeof(SingleMonthCalendar),
                    new UIPropertyMetadata(DayOfWeek.Sunday, new PropertyChangedCallback(OnFirstDayOfWeekChanged)));

        /// <summary>
        /// Static change callbacks like this one receive the DependencyObject, cast it with as, and
        /// forward the typed old and new values to the protected virtual overload, which derived
        /// classes can override. The null check only skips objects of another type.
        /// </summary>
        private static void OnFirstDayOfWeekChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            SingleMonthCalendar mc = d as SingleMonthCalendar;
            if (mc != null)
                mc.OnFirstDayOfWeekChanged((DayOfWeek)e.OldValue, (DayOfWeek)e.NewValue);
        }
        /// <summary>
        /// Called when FirstDayOfWeek dependency lroperty changes.
        /// </summary>
        /// <param name="oldValue">Old value</param>
        /// <param name="newValue">New value.</param>
        protected virtual void OnFirstDayOfWeekChanged(DayOfWeek oldValue, DayOfWeek newValue)
        {
            // Header labels start at the new first day, so the headers and grid are rebuilt.
            // Before the template is applied this call returns at once, and the value is picked up
            // by the first rebuild.
            UpdateCalendarDisplay();
        }

        /// <summary>
        /// Indicates first day of week when calendar is displayed.
        /// </summary>
        [DefaultValue(DayOfWeek.Sunday), Description("Indicates first day of week displayed on the calendar.")]
        public DayOfWeek FirstDayOfWeek
        {
            get
            {
                // Values come from the dependency property system, so bindings, styles and
                // animations can supply them. The setter stores a local value.
                return (DayOfWeek)GetValue(FirstDayOfWeekProperty);
            }
            set
            {
                SetValue(FirstDayOfWeekProperty, value);
            }
        }
        #endregion

        #region TwoLetterDayName
        /// <summary>
        /// Identifies the TwoLetterDayName dependency property.
        /// </summary>
        public static readonly DependencyProperty TwoLetterDayNameProperty = DependencyProperty.Register("TwoLetterDayName", typeof(bool), typeof(SingleMonthCalendar),
                    new UIPropertyMetadata(true, new PropertyChangedCallback(OnTwoLetterDayNameChanged)));

        private static void OnTwoLetterDayNameChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            SingleMonthCalendar mc = d as SingleMonthCalendar;
            if (mc != null)
                mc.OnTwoLetterDayNameChanged((bool)e.OldValue, (bool)e.NewValue);
        }
        /// <summary>
        /// Called when TwoLetterDayName dependency lroperty changes.
        /// </summary>
        /// <param name="oldValue">Old value</param>
        /// <param name="newValue">New value.</param>
        protected virtual void OnTwoLetterDayNameChanged(bool oldValue, bool newValue)
        {
            // This switches where the header names come from. When true, the culture's shortest
            // names are cut to two characters and any custom DayNames are ignored. When false,
            // DayNames or the culture's abbreviated names are shown whole.
            UpdateCalendarDisplay();
        }

        /// <summary>
        /// Indicates whether two letter day names should be used when calendar is displayed.
        /// </summary>
        [DefaultValue(true), Description("Indicates whether control uses the two letter day names.")]
        public bool TwoLetterDayName
        {
            get
            {
                return (bool)GetValue(TwoLetterDayNameProperty);
            }
            set
            {
                SetValue(TwoLetterDayNameProperty, value);
            }
        }
        #endregion

        #region ShowTodayMarker
        /// <summary>
        /// Identifies the ShowTodayMarker dependency property.
        /// </summary>
        public static readonly DependencyProperty ShowTodayMarkerProperty = DependencyProperty.Register("ShowTodayMarker", typeof(bool), typeof(SingleMonthCalendar),
                    new UIPropertyMetadata(true, new PropertyChangedCallback(OnShowTodayMarkerChanged)));

        private static void OnShowTodayMarkerChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            SingleMonthCalendar mc = d as SingleMonthCalendar;
            if (mc != null)
                mc.OnShowTodayMarkerChanged((bool)e.OldValue, (bool)e.NewValue);
        }
        /// <summary>
        /// Called when ShowTodayMarker dependency lroperty changes.
        /// </summary>
        /// <param name="oldValue">Old value</param>
        /// <param name="newValue">New value.</param>
        protected virtual void OnShowTodayMarkerChanged(bool oldValue, bool newValue)
        {
            // With ShowTodayMarker false the rebuild sets today to DateTime.MinValue, which turns
            // off the IsToday check for every label.
            UpdateCalendarDisplay();
        }

        /// <summary>
        /// Gets or sets the value indicating whether the TodayMarker is shown on the calendar. 
        /// </summary>
        [DefaultValue(true), Description("Indicates whether today marker that indicates TodayDate is visible on the calendar.")]
        public bool ShowTodayMarker
        {
            get
            {
                return (bool)GetValue(ShowTodayMarkerProperty);
            }
            set
            {
                SetValue(ShowTodayMarkerProperty, value);
            }
        }
        #endregion

        #region ShowWeekNumbers
        /// <summary>
        /// Identifies the ShowWeekNumbers dependency property.
        /// </summary>
        public static readonly DependencyProperty ShowWeekNumbersProperty = DependencyProperty.Register("ShowWeekNumbers", typeof(bool), typeof(SingleMonthCalendar),
                    new UIPropertyMetadata(false, new PropertyChangedCallback(OnShowWeekNumbersChanged)));

        private static void OnShowWeekNumbersChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            SingleMonthCalendar mc = d as SingleMonthCalendar;
            if (mc != null)
                mc.OnShowWeekNumbersChanged((bool)e.OldValue, (bool)e.NewValue);
        }
        /// <summary>
        /// Called when ShowWeekNumbers dependency lroperty changes.
        /// </summary>
        /// <param name="oldValue">Old value</param>
        /// <param name="newValue">New value.</param>
        protected virtual void OnShowWeekNumbersChanged(bool oldValue, bool newValue)
        {
            // When false, the rebuild collapses all six week labels instead of filling them.
            UpdateCalendarDisplay();
        }

        /// <summary>
        /// Indicates whether week numbers should be shown on calendar.
        /// </summary>
        [DefaultValue(false), Description("Indicates whether week of year is visible.")]
        public bool ShowWeekNumbers
        {
            get
            {
                return (bool)GetValue(ShowWeekNumbersProperty);
            }
            set
            {
                SetValue(ShowWeekNumbersProperty, value);
            }
        }
        #endregion

        #region WeekendDaysSelectable
        /// <summary>
        /// Identifies the WeekendDaysSelectable dependency property.
        /// </summary>
        public static readonly DependencyProperty WeekendDaysSelectableProperty = DependencyProperty.Register("WeekendDaysSelectable", typeof(bool), typeof(SingleMonthCalendar),
                    new UIPropertyMetadata(true, new PropertyChangedCallback(OnWeekendDaysSelectableChanged)));

        private static void OnWeekendDaysSelectableChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            SingleMonthCalendar mc = d as SingleMonthCalendar;
            if (mc != null)
                mc.OnWeekendDaysSelectableChanged((bool)e.OldValue, (bool)e.NewValue);
        }
        /// <summary>
        /// Called when WeekendDaysSelectable dependency lroperty changes.
        /// </summary>
        /// <param name="oldValue">Old value</param>
        /// <param name="newValue">New value.</param>
        protected virtual void OnWeekendDaysSelectableChanged(bool oldValue, bool newValue)
        {
            // When this is false, the rebuild sets Selectable to false on weekend labels; all
            // other labels keep the cleared default.
            UpdateCalendarDisplay();
        }

        /// <summary>
        /// Indicates whether weekend days can be selected.
        /// </summary>
        [DefaultValue(true), Description("Indicates whether weekend days can be selected.")]
        public bool WeekendDaysSelectable
        {
            get
            {
                return (bool)GetValue(WeekendDaysSelectableProperty);
            }
            set
            {
                SetValue(WeekendDaysSelectableProperty, value);
            }
        }
        #endregion

        #region SelectedDate
        /// <summary>
        /// Identifies the SelectedDate dependency property.
        /// </summary>
        public static readonly DependencyProperty SelectedDateProperty = DependencyProperty.Register("SelectedDate", typeof(DateTime?), typeof(SingleMonthCalendar),
                    new UIPropertyMetadata((DateTime?)null, new PropertyChangedCallback(OnSelectedDateChanged), new CoerceValueCallback(OnCoerceSelectedDate)));

        /// <summary>
        /// Coercion runs before the change callback, so a non-null value that is stored and passed
        /// to OnSelectedDateChanged is midnight of its day.
        /// </summary>
        private static object OnCoerceSelectedDate(DependencyObject d, object value)
        {
            SingleMonthCalendar mc = d as SingleMonthCalendar;
            if (mc != null)
                return mc.OnCoerceSelectedDate((DateTime?)value);
            return value;
        }
        /// <summary>
        /// Coerce value called for SelectedDate property.
        /// </summary>
        /// <param name="value">Proposed value</param>
        /// <returns>Coerced value.</returns>
        protected virtual DateTime? OnCoerceSelectedDate(DateTime? value)
        {
            // Reset the time value of the selected date
            if (value.HasValue)
                value = new DateTime(value.Value.Year, value.Value.Month, value.Value.Day);
            // Example: a value on day 15 at 14:30 is stored as day 15 at 00:00, and null passes
            // through unchanged. Setting another time on the already selected day therefore
            // coerces to the same value, and WPF raises no change for it.
            return value;
        }

        private static void OnSelectedDateChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            SingleMonthCalendar mc = d as SingleMonthCalendar;
            if (mc != null)
                mc.OnSelectedDateChanged((DateTime?)e.OldValue, (DateTime?)e.NewValue);
        }
        /// <summary>
        /// Called when SelectedDate dependency lroperty changes.
        /// </summary>
        /// <param name="oldValue">Old value</param>
        /// <param name="newValue">New value.</param>
        protected virtual void OnSelectedDateChanged(DateTime? oldValue, DateTime? newValue)
        {
            // Null clears every checkmark. Otherwise each of the 42 labels is checked exactly when
            // its date falls on the selected day, which can include a trailing label of a
            // neighbouring month.
            if (newValue == null)
            {
                if (_DayLabels != null)
                {
                    foreach (MonthCalendarDayLabel label in _DayLabels)
                    {
                        label.IsChecked = false;
                    }
                }
            }
            else
            {
                if (_DayLabels != null)
                {
                    DateTime selDate = newValue.Value;
                    foreach (MonthCalendarDayLabel label in _DayLabels)
                    {
                        // Checking a label that was unchecked raises ToggleButton.Checked, which
                        // reaches OnDayChecked. That sets SelectedDate to the same midnight value
                        // again, and an equal value raises no further change, so this does not
                        // loop.
                        label.IsChecked = IsSameDate(label.Date, selDate);
                    }
                }
            }

            // The routed events are raised after the labels are updated, so handlers see the new
            // checkmarks. This runs for every change, including a change to null.
            OnSelectedDateChanged();
        }
        /// <summary>
        /// Gets or sets the value of selected date.
        /// </summary>
        public DateTime? SelectedDate
        {
            get
            {
                return (DateTime?)GetValue(SelectedDateProperty);
            }
            set
            {
                SetValue(SelectedDateProperty, value);
            }
        }
        #endregion

        #region WeekOfYearRule
        /// <summary>
        /// Identifies the WeekOfYearRule dependency property.
        /// </summary>
        public static readonly DependencyProperty WeekOfYearRuleProperty = DependencyProperty.Register("WeekOfYearRule", typeof(CalendarWeekRule), typeof(SingleMonthCalendar),
                    new UIPropertyMetadata(CalendarWeekRule.FirstDay, new PropertyChangedCallback(OnWeekOfYearRuleChanged)));

        private static void OnWeekOfYearRuleChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            SingleMonthCalendar mc = d as SingleMonthCalendar;
            if (mc != null)
                mc.OnWeekOfYearRuleChanged((CalendarWeekRule)e.OldValue, (CalendarWeekRule)e.NewValue);
        }
        /// <summary>
        /// Called when WeekOfYearRule dependency lroperty changes.
        /// </summary>
        /// <param name="oldValue">Old value</param>
        /// <param name="newValue">New value.</param>
        protected virtual void OnWeekOfYearRuleChanged(CalendarWeekRule oldValue, CalendarWeekRule newValue)
        {
            // The rule only affects week numbers, but week labels are filled inside the day loop,
            // so the whole grid is rebuilt.
            UpdateCalendarDisplay();
        }

        /// <summary>
        /// Gets or sets the rule used to determine first week of the year. 
        /// </summary>
        [DefaultValue(CalendarWeekRule.FirstDay), Description("Indicates rule used to determine first week of the year for week of year display on calendar.")]
        public CalendarWeekRule WeekOfYearRule
        {
            get
            {
                return (CalendarWeekRule)GetValue(WeekOfYearRuleProperty);
            }
            set
            {
                SetValue(WeekOfYearRuleProperty, value);
            }
        }
        #endregion

        #region TrailingDaysVisible
        /// <summary>
        /// Identifies the TrailingDaysVisible dependency property.
        /// </summary>
        public static readonly DependencyProperty TrailingDaysVisibleProperty = DependencyProperty.Register("TrailingDaysVisible", typeof(bool), typeof(SingleMonthCalendar),
                        new UIPropertyMetadata(true, new PropertyChangedCallback(OnTrailingDaysVisibleChanged)));

        private static void OnTrailingDaysVisibleChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            SingleMonthCalendar mc = d as SingleMonthCalendar;
            if (mc != null)
                mc.OnTrailingDaysVisibleChanged((bool)e.OldValue, (bool)e.NewValue);
        }
        /// <summary>
        /// Called when TrailingDaysVisible dependency lroperty changes.
        /// </summary>
        /// <param name="oldValue">Old value</param>
        /// <param name="newValue">New value.</param>
        protected virtual void OnTrailingDaysVisibleChanged(bool oldValue, bool newValue)
        {
            // Trailing day labels become Hidden rather than Collapsed, so their cells keep their
            // space, while a week row lying wholly outside the month is Collapsed.
            UpdateCalendarDisplay();
        }

        /// <summary>
        /// Gets or sets value indicating whether trailing days in a month (days from previous and following month) are visible.
        /// </summary>
        [DefaultValue(true)]
        public bool TrailingDaysVisible
        {
            get
            {
                return (bool)GetValue(TrailingDaysVisibleProperty);
            }
            set
            {
                SetValue(TrailingDaysVisibleProperty, value);
            }
        }
        #endregion

        #region DayNames
        /// <summary>
        /// Identifies the DayNames dependency property.
        /// </summary>
        public static readonly DependencyProperty DayNamesProperty = DependencyProperty.Register("DayNames", typeof(string[]), typeof(SingleMonthCalendar),
                        new UIPropertyMetadata((string[])null, new PropertyChangedCallback(OnDayNamesChanged), new CoerceValueCallback(OnCoerceDayNames)));

        private static object OnCoerceDayNames(DependencyObject d, object value)
        {
            SingleMonthCalendar mc = d as SingleMonthCalendar;
            if (mc != null)
                return mc.OnCoerceDayNames((string[])value);
            return value;
        }

        /// <summary>
        /// Forwards to OnDayNamesChanged, which is empty here. New names therefore appear only at
        /// the next rebuild, such as one caused by changing DisplayMonth or FirstDayOfWeek.
        /// </summary>
        private static void OnDayNamesChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            SingleMonthCalendar mc = d as SingleMonthCalendar;
            if (mc != null)
                mc.OnDayNamesChanged((string[])e.OldValue, (string[])e.NewValue);
        }
        /// <summary>
        /// Called when DayNames value needs to be coerced.
        /// </summary>
        /// <param name="value">Value being coerced.</param>
        /// <returns>New coerced value.</returns>
        protected virtual string[] OnCoerceDayNames(string[] value)
        {
            // A custom array must hold exactly seven names, indexed by DayOfWeek, so index 0 is
            // Sunday whatever FirstDayOfWeek says. Null means the culture's names are used, and
            // the exception propagates out of the SetValue call.
            if (value != null && value.Length != 7)
                throw new System.ArgumentException("DayNames must have exactly 7 items in collection.");
            return value;
        }
        /// <summary>
        /// Called when DayNames dependency property value changed.
        /// </summary>
        /// <param name="oldValue">Old value.</param>
        /// <param name="newValue">New value.</param>
        protected virtual void OnDayNamesChanged(string[] oldValue, string[] newValue)
        {
        }

        /// <summary>
        /// Gets or sets the custom array of names that get displayed on the calendar as day names in table.
        /// </summary>
        [DefaultValue(null), Description("Indicates array of custom names for days displayed on calendar header.")]
        [System.ComponentModel.Localizable(true)]
        public string[] DayNames
        {
            get
            {
                return (string[])GetValue(DayNamesProperty);
            }
            set
            {
                SetValue(DayNamesProperty, value);
            }
        }
        #endregion

        #region TodayDate
        /// <summary>
        /// Identifies the TodayDate dependency property.
        /// </summary>
        public static readonly DependencyProperty TodayDateProperty = DependencyProperty.Register("TodayDate", typeof(DateTime?), typeof(SingleMonthCalendar),
                        new UIPropertyMetadata((DateTime?)null, new PropertyChangedCallback(OnTodayDateChanged)));

        private static void OnTodayDateChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            SingleMonthCalendar mc = d as SingleMonthCalendar;
            if (mc != null)
                mc.OnTodayDateChanged((DateTime?)e.OldValue, (DateTime?)e.NewValue);
        }
        /// <summary>
        /// Called when TodayDate dependency lroperty changes.
        /// </summary>
        /// <param name="oldValue">Old value</param>
        /// <param name="newValue">New value.</param>
        protected virtual void OnTodayDateChanged(DateTime? oldValue, DateTime? newValue)
        {
            // A null TodayDate makes the rebuild use DateTime.Today, read at rebuild time, so the
            // marker follows the system date only as often as the grid is rebuilt.
            UpdateCalendarDisplay();
        }

        /// <summary>
        /// Gets or sets today date displayed on calendar. If not set, current date is taken.
        /// </summary>
        [Browsable(false), DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        public DateTime? TodayDate
        {
            get
            {
                return (DateTime?)GetValue(TodayDateProperty);
            }
            set
            {
                SetValue(TodayDateProperty, value);
            }
        }
        #endregion

        #region MinDate
        /// <summary>
        /// Identifies the MinDate dependency property.
        /// </summary>
        public static readonly DependencyProperty MinDateProperty = DependencyProperty.Register("MinDate", typeof(DateTime), typeof(SingleMonthCalendar),
                        new UIPropertyMetadata(DateTime.MinValue, new PropertyChangedCallback(OnMinDateChanged)));

        private static void OnMinDateChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            SingleMonthCalendar mc = d as SingleMonthCalendar;
            if (mc != null)
                mc.OnMinDateChanged((DateTime)e.OldValue, (DateTime)e.NewValue);
        }
        /// <summary>
        /// Called when MinDate dependency lroperty changes.
        /// </summary>
        /// <param name="oldValue">Old value</param>
        /// <param name="newValue">New value.</param>
        protected virtual void OnMinDateChanged(DateTime oldValue, DateTime newValue)
        {
            // Bounds are compared as full DateTime values, time included, and labels carry
            // midnight dates. So a MinDate of day 5 at 10:00 disables the label for day 5, while a
            // MaxDate of day 5 at 10:00 keeps it enabled.
            UpdateCalendarDisplay();
        }

        /// <summary>
        /// Gets or sets the minimum date and time supported by the calendar.
        /// </summary>
        [Description("Indicates minimum date and time that can be selected in the control.")]
        public DateTime MinDate
        {
            get
            {
                return (DateTime)GetValue(MinDateProperty);
            }
            set
            {
                SetValue(MinDateProperty, value);
            }
        }
        #endregion

        #region MaxDate
        /// <summary>
        /// Identifies the MaxDate dependency property.
        /// </summary>
        public static readonly DependencyProperty MaxDateProperty = DependencyProperty.Register("MaxDate", typeof(DateTime), typeof(SingleMonthCalendar),
                        new UIPropertyMetadata(DateTime.MaxValue, new PropertyChangedCallback(OnMaxDateChanged)));

        private static void OnMaxDateChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            SingleMonthCalendar mc = d as SingleMonthCalendar;
            if (mc != null)
                mc.OnMaxDateChanged((DateTime)e.OldValue, (DateTime)e.NewValue);
        }
        /// <summary>
        /// Called when MaxDate dependency property changes.
        /// </summary>
        /// <param name="oldValue">Old value</param>
        /// <param name="newValue">New value.</param>
        protected virtual void OnMaxDateChanged(DateTime oldValue, DateTime newValue)
        {
            // If MaxDate lies before MinDate, CanSelect fails for every date, so every label is
            // disabled.
            UpdateCalendarDisplay();
        }

        /// <summary>
        /// Gets or sets the maximum date and time supported by the calendar.
        /// </summary>
        [Description("Indicates maximum date and time that can be selected in the control.")]
        public DateTime MaxDate
        {
            get
            {
                return (DateTime)GetValue(MaxDateProperty);
            }
            set
            {
                SetValue(MaxDateProperty, value);
            }
        }
        #endregion

        #region TrailingDayStyle
        /// <summary>
        /// Identifies the TrailingDayStyle dependency property.
        /// </summary>
        public static readonly DependencyProperty TrailingDayStyleProperty = DependencyProperty.Register("TrailingDayStyle", typeof(Style), typeof(SingleMonthCalendar),
                    new UIPropertyMetadata(null, new PropertyChangedCallback(OnTrailingDayStyleChanged)));

        private static void OnTrailingDayStyleChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            SingleMonthCalendar mc = d as SingleMonthCalendar;
            if (mc != null)
                mc.OnTrailingDayStyleChanged((Style)e.OldValue, (Style)e.NewValue);
        }
        /// <summary>
        /// Called when TrailingDayStyle dependency lroperty changes.
        /// </summary>
        /// <param name="oldValue">Old value</param>
        /// <param name="newValue">New value.</param>
        protected virtual void OnTrailingDayStyleChanged(Style oldValue, Style newValue)
        {
            // Only labels marked IsTrailing are restyled, replacing any marked-date style they
            // carried. Before the template exists there is nothing to update.
            if (_DayLabels == null)
                return;

            Style style = newValue;
            foreach (MonthCalendarDayLabel day in _DayLabels)
            {
                if (day.IsTrailing)
                    day.Style = style;
            }
        }

        /// <summary>
        /// Gets or sets the styke used for day label that belongs to trailing perdiods of the month.
        /// </summary>
        [DefaultValue(null)]
        public Style TrailingDayStyle
        {
            get
            {
                return (Style)GetValue(TrailingDayStyleProperty);
            }
            set
            {
                SetValue(TrailingDayStyleProperty, value);
            }
        }
        #endregion

        #region DayNameLabelStyle
        /// <summary>
        /// Identifies the DayNameLabelStyle dependency property.
        /// </summary>
        public static readonly DependencyProperty DayNameLabelStyleProperty = DependencyProperty.Register("DayNameLabelStyle", typeof(Style), typeof(SingleMonthCalendar),
                    new UIPropertyMetadata(null, new PropertyChangedCallback(OnDayNameLabelStyleChanged)));

        private static void OnDayNameLabelStyleChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            SingleMonthCalendar mc = d as SingleMonthCalendar;
            if (mc != null)
                mc.OnDayNameLabelStyleChanged((Style)e.OldValue, (Style)e.NewValue);
        }
        /// <summary>
        /// Called when DayNameLabelStyle dependency lroperty changes.
        /// </summary>
        /// <param name="oldValue">Old value</param>
        /// <param name="newValue">New value.</param>
        protected virtual void OnDayNameLabelStyleChanged(Style oldValue, Style newValue)
        {
            Style style = newValue;
            // Every header label gets the new style, null included, without a full rebuild.
            if (_DayNameLabels != null)
            {
                foreach (MonthCalendarDayNameLabel lbl in _DayNameLabels)
                {
                    lbl.Style = style;
                }
            }
        }

        /// <summary>
        /// Gets or sets the style used for day name Label controls.
        /// </summary>
        [DefaultValue(null)]
        public Style DayNameLabelStyle
        {
            get
            {
                return (Style)GetValue(DayNameLabelStyleProperty);
            }
            set
            {
                SetValue(DayNameLabelStyleProperty, value);
            }
        }
        #endregion

        #region WeekLabelStyle
        /// <summary>
        /// Identifies the WeekLabelStyle dependency property.
        /// </summary>
        public static readonly DependencyProperty WeekLabelStyleProperty = DependencyProperty.Register("WeekLabelStyle", typeof(Style), typeof(SingleMonthCalendar),
                    new UIPropertyMetadata(null, new PropertyChangedCallback(OnWeekLabelStyleChanged)));

        private static void OnWeekLabelStyleChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            SingleMonthCalendar mc = d as SingleMonthCalendar;
            if (mc != null)
                mc.OnWeekLabelStyleChanged((Style)e.OldValue, (Style)e.NewValue);
        }
        /// <summary>
        /// Called when WeekLabelStyle dependency lroperty changes.
        /// </summary>
        /// <param name="oldValue">Old value</param>
        /// <param name="newValue">New value.</param>
        protected virtual void OnWeekLabelStyleChanged(Style oldValue, Style newValue)
        {
            Style style = newValue;
            // Applied to all six week labels, collapsed ones included, so the style is already in
            // place when ShowWeekNumbers turns on.
            if (_WeekLabels != null)
            {
                foreach (MonthCalendarWeekLabel lbl in _WeekLabels)
                {
                    lbl.Style = style;
                }
            }
        }

        /// <summary>
        /// Gets or sets the style used for week number labels.
        /// </summary>
        [DefaultValue(null)]
        public Style WeekLabelStyle
        {
            get
            {
                return (Style)GetValue(WeekLabelStyleProperty);
            }
            set
            {
                SetValue(WeekLabelStyleProperty, value);
            }
        }
        #endregion

        #region DayStyle
        /// <summary>
        /// Identifies the DayStyle dependency property.
        /// </summary>
        public static readonly DependencyProperty DayStyleProperty = DependencyProperty.Register("DayStyle", typeof(Style), typeof(SingleMonthCalendar),
                    new UIPropertyMetadata(null, new PropertyChangedCallback(OnDayStyleChanged)));

        private static void OnDayStyleChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            SingleMonthCalendar mc = d as SingleMonthCalendar;
            if (mc != null)
                mc.OnDayStyleChanged((Style)e.OldValue, (Style)e.NewValue);
        }
        /// <summary>
        /// Called when DayStyle dependency lroperty changes.
        /// </summary>
        /// <param name="oldValue">Old value</param>
        /// <param name="newValue">New value.</param>
        protected virtual void OnDayStyleChanged(Style oldValue, Style newValue)
        {
            Style style = newValue;
            // Only labels of the displayed month are restyled. This overwrites monthly, annual and
            // one-off marked styles on them until the next rebuild reapplies those marks.
            if (_DayLabels == null)
                return;

            foreach (MonthCalendarDayLabel day in _DayLabels)
            {
                if (!day.IsTrailing)
                    day.Style = style;
            }
        }

        /// <summary>
        /// Gets or sets the style used for Day labels,.
        /// </summary>
        [DefaultValue(null)]
        public Style DayStyle
        {
            get
            {
                return (Style)GetValue(DayStyleProperty);
            }
            set
            {
                SetValue(DayStyleProperty, value);
            }
        }
        #endregion

        #region MultiSelect
        /// <summary>
        /// Identifies the MultiSelect dependency property.
        /// </summary>
        public static readonly DependencyProperty MultiSelectProperty = DependencyProperty.Register("MultiSelect", typeof(bool), typeof(SingleMonthCalendar),
                    new UIPropertyMetadata(false));


        /// <summary>
        /// Gets or sets whether multiple days can be selected by clicking each day.
        /// </summary>
		[DefaultValue(false), Description("Indicates whether multiple days can be selected by clicking each day.")]
        public bool MultiSelect
        {
            // MultiSelect has no change callback. It is read only by OnDayChecked, which skips
            // single-day selection while it is true.
            get
            {
                return (bool)GetValue(MultiSelectProperty);
            }
            set
            {
                SetValue(MultiSelectProperty, value);
            }
        }
        #endregion

        #region DisplayMonth
        /// <summary>
        /// Identifies the DisplayMonth dependency property.
        /// </summary>
        public static readonly DependencyProperty DisplayMonthProperty = DependencyProperty.Register("DisplayMonth", typeof(DateTime), typeof(SingleMonthCalendar),
                    new UIPropertyMetadata(DateTime.Today, new PropertyChangedCallback(OnDisplayMonthChanged), new CoerceValueCallback(OnCoerceDisplayMonth)));


        private static object OnCoerceDisplayMonth(DependencyObject d, object value)
        {
            SingleMonthCalendar mc = d as SingleMonthCalendar;
            if (mc != null)
                return mc.OnCoerceDisplayMonth((DateTime)value);
            return value;
        }
        /// <summary>
        /// Coerce value callback for DisplayMonth property.
        /// </summary>
        /// <param name="value">Proposed value.</param>
        /// <returns>Coerced value.</returns>
        protected virtual DateTime OnCoerceDisplayMonth(DateTime value)
        {
            // Year 1, month 1, day 1 is the date of default(DateTime) and of DateTime.MinValue, so
            // an unset or default value falls back to today's date.
            if (value.Year == 1 && value.Month == 1 && value.Day == 1)
                value = DateTime.Today;
            else
            {
                // AddDays throws ArgumentOutOfRangeException when the result would fall before
                // DateTime.MinValue. The computed date is discarded; it only serves as a test, and
                // any failure falls back to today.
                try
                {
                    DateTime dt = value.AddDays(-1);
                }
                catch
                {
                    value = DateTime.Today;
                }
            }
            return value;
        }

        private static void OnDisplayMonthChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            SingleMonthCalendar mc = d as SingleMonthCalendar;
            if (mc != null)
                mc.OnDisplayMonthChanged((DateTime)e.OldValue, (DateTime)e.NewValue);
        }
        /// <summary>
        /// Called when DisplayMonth dependency lroperty changes.
        /// </summary>
        /// <param name="oldValue">Old value</param>
        /// <param name="newValue">New value.</param>
        protected virtual void OnDisplayMonthChanged(DateTime oldValue, DateTime newValue)
        {
            // The rebuild uses only the month and year of DisplayMonth; the day and time are kept
            // but ignored. Setting another day of the same month still runs a full rebuild.
            UpdateCalendarDisplay();
        }
        /// <summary>
        /// Gets or sets the month displayed on calendar.
        /// </summary>
        public DateTime DisplayMonth
        {
            get 
            {
                return (DateTime)GetValue(DisplayMonthProperty); 
            }
            set 
            { 
                SetValue(DisplayMonthProperty, value); 
            }
        }

        /// <summary>
        /// Writing needs the private key, which the internal setter wraps, so outside the assembly
        /// DisplayMonthName can only be read. UpdateMonthLabel sets it after every rebuild.
        /// </summary>
        private static readonly DependencyPropertyKey _DisplayMonthNamePropertyKey = DependencyProperty.RegisterReadOnly("DisplayMonthName", typeof(string), typeof(SingleMonthCalendar),
                        new UIPropertyMetadata(""));
        /// <summary>
        /// Identifies the DisplayMonthName dependency property.
        /// </summary>
        public static readonly DependencyProperty DisplayMonthNameProperty = _DisplayMonthNamePropertyKey.DependencyProperty;

        /// <summary>
        /// Gets the display month name.
        /// </summary>
        public string DisplayMonthName
        {
            get { return (string)GetValue(DisplayMonthNameProperty); }
            internal set { SetValue(_DisplayMonthNamePropertyKey, value); }
        }
        #endregion

        #region MonthNames
        /// <summary>
        /// Identifies the MonthNames dependency property.
        /// </summary>
        public static readonly DependencyProperty MonthNamesProperty = DependencyProperty.Register("MonthNames", typeof(string[]), typeof(SingleMonthCalendar),
                    new UIPropertyMetadata((string[])null, new PropertyChangedCallback(OnMonthNamesChanged), new CoerceValueCallback(OnCoerceMonthNames)));

        private static object OnCoerceMonthNames(DependencyObject d, object value)
        {
            SingleMonthCalendar mc = d as SingleMonthCalendar;
            if (mc != null)
                return mc.OnCoerceMonthNames((string[])value);
            return value;
        }
        private static void OnMonthNamesChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            SingleMonthCalendar mc = d as SingleMonthCalendar;
            if (mc != null)
                mc.OnMonthNamesChanged((string[])e.OldValue, (string[])e.NewValue);
        }
        /// <summary>
        /// Called when MonthNames dependency property value needs to be coerced.
        /// </summary>
        /// <param name="value">Value being coereced.</param>
        /// <returns>Proposed new value.</returns>
        protected virtual string[] OnCoerceMonthNames(string[] value)
        {
            // Exactly twelve names, with index 0 for month 1, or null for the culture's names. A
            // wrong length throws out of SetValue.
            if (value != null && value.Length != 12)
                throw new System.ArgumentException("MonthNames property must have 12 members");
            return value;
        }
        /// <summary>
        /// Called when MonthNames dependency property value changes.
        /// </summary>
        /// <param name="oldValue">Old value.</param>
        /// <param name="newValue">New value.</param>
        protected virtual void OnMonthNamesChanged(string[] oldValue, string[] newValue)
        {
            // Only a non-null array refreshes the header text. Resetting to null leaves the custom
            // name shown until the next rebuild calls UpdateMonthLabel.
            if (newValue != null)
                UpdateMonthLabel();
        }

        /// <summary>
        /// Gets or sets the custom names for month names that are displayed on month header.
        /// </summary>
        public string[] MonthNames
        {
            get
            {
                return (string[])GetValue(MonthNamesProperty);
            }
            set
            {
                SetValue(MonthNamesProperty, value);
            }
        }
        #endregion

        #region PreviousMonthButtonVisibility
        /// <summary>
        /// Identifies the PreviousMonthButtonVisibility dependency property.
        /// </summary>
        public static readonly DependencyProperty PreviousMonthButtonVisibilityProperty =
            DependencyProperty.Register("PreviousMonthButtonVisibility", typeof(Visibility), typeof(SingleMonthCalendar),
                    new UIPropertyMetadata(Visibility.Visible));

        /// <summary>
        /// Gets or sets the Visibility of the previous month navigation button.
        /// </summary>
        public Visibility PreviousMonthButtonVisibility
        {
            // PreviousMonthButtonVisibility and NextMonthButtonVisibility have no change callbacks
            // and are not read anywhere else in this class.
            get { return (Visibility)GetValue(PreviousMonthButtonVisibilityProperty); }
            set { SetValue(PreviousMonthButtonVisibilityProperty, value); }
        }
        #endregion

        #region NextMonthButtonVisibility
        /// <summary>
        /// Identifies the NextMonthButtonVisibility dependency property.
        /// </summary>
        public static readonly DependencyProperty NextMonthButtonVisibilityProperty =
            DependencyProperty.Register("NextMonthButtonVisibility", typeof(Visibility), typeof(SingleMonthCalendar),
                    new UIPropertyMetadata(Visibility.Visible));

        /// <summary>
        /// Gets or sets the Visibility of the next month navigation button.
        /// </summary>
        public Visibility NextMonthButtonVisibility
        {
            get { return (Visibility)GetValue(NextMonthButtonVisibilityProperty); }
            set { SetValue(NextMonthButtonVisibilityProperty, value); }
        }
        #endregion

        #region AutoNavigate
        /// <summary>
        /// Identifies the AutoNavigate dependency property.
        /// </summary>
        public static readonly DependencyProperty AutoNavigateProperty =
            DependencyProperty.Register("AutoNavigate", typeof(bool), typeof(SingleMonthCalendar),
                    new UIPropertyMetadata(true));


        /// <summary>
        /// Gets or sets whether previous and next buttons automatically navigate the MonthCalendar control through the months using built-in logic.
        /// </summary>
        public bool AutoNavigate
        {
            // Read by OnButtonClick. When false, clicks on the navigation buttons are left
            // unhandled and keep bubbling.
            get { return (bool)GetValue(AutoNavigateProperty); }
            set { SetValue(AutoNavigateProperty, value); }
        }
        #endregion

        #region AnimationEnabled
        /// <summary>
        /// Identifies the AnimationEnabled dependency property.
        /// </summary>
        public static readonly DependencyProperty AnimationEnabledProperty =
            DependencyProperty.Register("AnimationEnabled", typeof(bool), typeof(SingleMonthCalendar),
                    new UIPropertyMetadata(true));


        /// <summary>
        /// Gets or sets whether animation is used to animate transition from one month to next or previous.
        /// </summary>
        public bool AnimationEnabled
        {
            // Checked by PreviousMonth and NextMonth. When false, the month changes without the
            // StateAnimation transition.
            get { return (bool)GetValue(AnimationEnabledProperty); }
            set { SetValue(AnimationEnabledProperty, value); }
        }
        #endregion

        #region AutoSelect
        /// <summary>
        /// Identifies the AutoSelect dependency property.
        /// </summary>
        public static readonly DependencyProperty AutoSelectProperty =
            DependencyProperty.Register("AutoSelect", typeof(bool), typeof(SingleMonthCalendar),
                    new UIPropertyMetadata(true));


        /// <summary>
        /// Gets or sets whether clicking the day label sets the selected date to clicked date.
        /// </summary>
        [DefaultValue(true)]
        public bool AutoSelect
        {
            // When false, OnDayChecked ignores checked day labels, so SelectedDate changes only
            // when set from code.
            get { return (bool)GetValue(AutoSelectProperty); }
            set { SetValue(AutoSelectProperty, value); }
        }
        #endregion

        #region SelectedDateChangedEvent

        /// <summary>
        /// Identifies the SelectedDateChanged routed event.
        /// </summary>
        public static readonly RoutedEvent SelectedDateChangedEvent =
            EventManager.RegisterRoutedEvent("SelectedDateChanged", RoutingStrategy.Bubble,
            typeof(RoutedEventHandler), typeof(SingleMonthCalendar));


        /// <summary>
        /// Occurs after SelectedDate changes.
        /// </summary>
        public event RoutedEventHandler SelectedDateChanged
        {
            // Handlers are stored through the routed event system, so ancestors can also handle
            // this bubbling event.
            add { this.AddHandler(SelectedDateChangedEvent, value); }
            remove { this.RemoveHandler(SelectedDateChangedEvent, value); }
        }
        #endregion

        #region PreviewSelectedDateChangedEvent

        /// <summary>
        /// Identifies the PreviewSelectedDateChanged routed event.
        /// </summary>
        public static readonly RoutedEvent PreviewSelectedDateChangedEvent =
            EventManager.RegisterRoutedEvent("PreviewSelectedDateChanged", RoutingStrategy.Tunnel,
            typeof(RoutedEventHandler), typeof(SingleMonthCalendar));


        /// <summary>
        /// Occurs after SelectedDate changes. SelectedDateChanged event is fired after this event if event is not handled. 
        /// This routed event occurs before the SelectedDateChanged event so setting e.Handled to true will prevent SelectedDateChanged event from firing. 
        /// </summary>
        public event RoutedEventHandler PreviewSelectedDateChanged
        {
            // Tunnel routing delivers this event to ancestors before it reaches the control
            // itself.
            add { this.AddHandler(PreviewSelectedDateChangedEvent, value); }
            remove { this.RemoveHandler(PreviewSelectedDateChangedEvent, value); }
        }
        #endregion

        /// <summary>
        /// Raises the SelectedDateChanged routed event.
        /// </summary>
        protected virtual void OnSelectedDateChanged()
        {
            // The tunneling preview goes first, and marking it handled suppresses the bubbling
            // SelectedDateChanged. SelectedDate has already changed by then and is not restored.
            RoutedEventArgs args = new RoutedEventArgs(PreviewSelectedDateChangedEvent);
            this.RaiseEvent(args);
            if (args.Handled)
                return;
            RoutedEventArgs args2 = new RoutedEventArgs(SelectedDateChangedEvent);
            this.RaiseEvent(args2);
        }

        /// <summary>
        /// Gives other code in the assembly the label array; it is null before the template is
        /// applied.
        /// </summary>
        internal MonthCalendarDayLabel[] DayLabels { get { return _DayLabels; } }
        /// <summary>
        /// Gets the day label for the date provided.
        /// </summary>
        /// <param name="date">Date to get day label for.</param>
        /// <returns>Day label.</returns>
        public MonthCalendarDayLabel GetDay(DateTime date)
        {
            // Scans the 42 labels in grid order and returns the first with the same year, month
            // and day, ignoring time. It returns null when the date is outside the grid, and it
            // needs an applied template because _DayLabels is null before that.
            foreach (MonthCalendarDayLabel label in _DayLabels)
            {
                DateTime dt = label.Date;
                if (dt.Year == date.Year && dt.Month == date.Month && dt.Day == date.Day)
                    return label;
            }
            return null;
        }

        #region OwnerMonthCalendar
        /// <summary>
        /// Identifies the OwnerMonthCalendar dependency property.
        /// </summary>
        public static readonly DependencyProperty OwnerMonthCalendarProperty =
            DependencyProperty.Register("OwnerMonthCalendar", typeof(MonthCalendar), typeof(SingleMonthCalendar),
                    new UIPropertyMetadata(null));
        /// <summary>
        /// Gets or sets the MonthCalendar control that owns SingleMonthCalendar control.
        /// </summary>
        [Browsable(false), DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        public MonthCalendar OwnerMonthCalendar
        {
            get { return (MonthCalendar)GetValue(OwnerMonthCalendarProperty); }
            set { SetValue(OwnerMonthCalendarProperty, value); }
        }
        #endregion

        static SingleMonthCalendar()
        {
            // Points the default style lookup at this type, so the theme supplies the template
            // holding the named parts that OnApplyTemplate reads.
            DefaultStyleKeyProperty.OverrideMetadata(typeof(SingleMonthCalendar), new FrameworkPropertyMetadata(typeof(SingleMonthCalendar)));
            // Class handlers catch Checked and Click events bubbling up from any toggle button or
            // button inside the template, and WPF runs them before instance handlers on this
            // control.
            EventManager.RegisterClassHandler(typeof(SingleMonthCalendar), ToggleButton.CheckedEvent, new RoutedEventHandler(OnDayChecked));
            EventManager.RegisterClassHandler(typeof(SingleMonthCalendar), ButtonBase.ClickEvent, new RoutedEventHandler(OnButtonClick));
        }

        private static void OnDayChecked(object sender, RoutedEventArgs e)
        {
            ((SingleMonthCalendar)sender).OnDayChecked(e);
        }
        private void OnDayChecked(RoutedEventArgs e)
        {
            // In MultiSelect mode, or with AutoSelect off, checks stay on the labels only and
            // SelectedDate is left alone.
            if (MultiSelect || !AutoSelect)
                return;
            // A Checked event from a toggle button that is not a day label clears SelectedDate
            // instead of setting it.
            MonthCalendarDayLabel label = e.OriginalSource as MonthCalendarDayLabel;
            if (label == null)
                this.SelectedDate = null;
            else
                this.SelectedDate = label.Date;
        }

        private static void OnButtonClick(object sender, RoutedEventArgs e)
        {
            ((SingleMonthCalendar)sender).OnButtonClick(e);
        }
        private void OnButtonClick(RoutedEventArgs e)
        {
            // Buttons are recognised only by the Name given in the template. Handled stops the
            // click from bubbling further, while clicks on any other button pass through
            // untouched.
            if (this.AutoNavigate)
            {
                Button button = e.OriginalSource as Button;
                if (button != null)
                {
                    if (button.Name == "ButtonPreviousMonth")
                    {
                        e.Handled = true;
                        PreviousMonth();
                    }
                    else if (button.Name == "ButtonNextMonth")
                    {
                        e.Handled = true;
                        NextMonth();
                    }
                }
            }
        }

        /// <summary>
        /// Displays previous month
        /// </summary>
        public void PreviousMonth()
        {
            // The animation part is optional. Without it, while a transition is still running, or
            // with AnimationEnabled false, the month changes with no animation.
            StateAnimationControl stateAnimation = GetTemplateChild("StateAnimation") as StateAnimationControl;
            bool bUpdateDisplay = false;
            if (stateAnimation != null && !stateAnimation.IsAnimating && this.AnimationEnabled)
            {
                stateAnimation.AnimationType = eStateAnimationType.ScrollFromLeftToRight;
                // StartStateTransition runs while the old month is still shown.
                // AnimateStateTransition runs only after the DisplayMonth callback below has
                // rebuilt the grid synchronously.
                stateAnimation.StartStateTransition();
                bUpdateDisplay = true;
            }
            DateTime dt = this.DisplayMonth;
            // AddMonths keeps the day and clamps it to the shorter month, for example day 31 moved
            // into a 30-day month becomes day 30; only month and year matter to the display. At
            // the earliest representable month it throws ArgumentOutOfRangeException.
            dt = dt.AddMonths(-1);
            this.DisplayMonth = dt;
            if (bUpdateDisplay)
                stateAnimation.AnimateStateTransition();
        }
        /// <summary>
        /// Displays next month.
        /// </summary>
        public void NextMonth()
        {
            // Same as PreviousMonth, but with the opposite scroll direction and a step of one
            // month forward; past the month of DateTime.MaxValue AddMonths throws the same way.
            StateAnimationControl stateAnimation = GetTemplateChild("StateAnimation") as StateAnimationControl;
            bool bUpdateDisplay = false;
            if (stateAnimation != null && !stateAnimation.IsAnimating && this.AnimationEnabled)
            {
                stateAnimation.AnimationType = eStateAnimationType.ScrollFromRightToLeft;
                stateAnimation.StartStateTransition();
                bUpdateDisplay = true;
            }
            DateTime dt = this.DisplayMonth;
            dt = dt.AddMonths(1);
            this.DisplayMonth = dt;
            if (bUpdateDisplay)
                stateAnimation.AnimateStateTransition();
        }

        /// <summary>
        /// Builds the visual tree for the calendar control when a new template is applied.
        /// </summary>
        public override void OnApplyTemplate()
        {
            // Template parts are numbered from 1, so index i - 1 holds part i. The arrays are
            // rebuilt on every template change, so labels from an earlier template are not kept.
            _WeekLabels = new MonthCalendarWeekLabel[6];
            for (int i = 1; i < 7; i++)
            {
                _WeekLabels[i - 1] = this.GetTemplateChild("WeekNumber" + i.ToString()) as MonthCalendarWeekLabel;
            }
    
            _DayNameLabels = new MonthCalendarDayNameLabel[7];
            for (int i = 1; i < 8; i++)
            {
                _DayNameLabels[i - 1] = this.GetTemplateChild("DayName" + i.ToString()) as MonthCalendarDayNameLabel;
            }

            _DayLabels = new MonthCalendarDayLabel[42];
            for (int i = 1; i < 43; i++)
            {
                _DayLabels[i - 1] = this.GetTemplateChild("Day" + i.ToString()) as MonthCalendarDayLabel;
            }

            // The first full build happens here, because until now _DayLabels was null and every
            // property change skipped the rebuild.
            UpdateCalendarDisplay();

            base.OnApplyTemplate();
        }

        /// <summary>
        /// Updates the calendar display.
        /// </summary>
        public void UpdateCalendarDisplay()
        {
            // IsInitialized stays false until EndInit, so property values set while XAML is
            // loading do not each trigger a rebuild.
            if (!this.IsInitialized || _DayLabels == null)
                return;
            DateTime dt = this.DisplayMonth;
            
            UpdateCalendarDisplay(dt.Month, dt.Year);
        }

        /// <summary>
        /// Compares by calendar day only, ignoring time; a null date never matches.
        /// </summary>
        private bool IsSameDate(DateTime dt, DateTime? date)
        {
            if (!date.HasValue)
                return false;

            return IsSameDate(dt, date.Value);
        }

        private bool IsSameDate(DateTime dt, DateTime date)
        {
            return (dt.Year == date.Year && dt.Month == date.Month && dt.Day == date.Day);
        }

        private void UpdateCalendarDisplay(int month, int year)
        {
            // The grid is built from the first of the month at midnight. In the second loop this
            // variable becomes the running date of each cell.
            DateTime firstDay = new DateTime(year, month, 1);
            // Header names come from the culture EditorsSettings reports as active. Custom
            // DayNames replace only the abbreviated names, not the shortest ones used in
            // two-letter mode.
            string[] dayNames = EditorsSettings.GetActiveCulture().DateTimeFormat.AbbreviatedDayNames;
            string[] shortDayNames = EditorsSettings.GetActiveCulture().DateTimeFormat.ShortestDayNames;
            if (DayNames != null) dayNames = DayNames;

            // DayOfWeek runs from Sunday = 0 to Saturday = 6. With FirstDayOfWeek set to Monday,
            // the seven headers take names 1, 2, 3, 4, 5, 6, then wrap to 0.
            int iFirstDayOfWeek = (int)FirstDayOfWeek;
            int iDayName = iFirstDayOfWeek;
            Style dayLabelStyle = null;
            // A null style is assigned as well, which replaces any header style left from an
            // earlier build.
            if (DayNameLabelStyle != null)
                dayLabelStyle = DayNameLabelStyle;
            for (int iLabel = 0; iLabel < 7; iLabel++)
            {
                MonthCalendarDayNameLabel lbl = _DayNameLabels[iLabel];
                // The indexes assume both name arrays hold seven entries in DayOfWeek order, which
                // the DayNames coercion enforces for custom names.
                lbl.Content = (TwoLetterDayName == true ? GetTwoLetterDay(shortDayNames[iDayName]) : dayNames[iDayName]);
                lbl.Visibility = System.Windows.Visibility.Visible;
                lbl.Style = dayLabelStyle;
                iDayName++;
                if (iDayName > 6)
                    iDayName = 0;
            }

            Style trailingDayStyle = null;
            if (TrailingDayStyle != null)
                trailingDayStyle = TrailingDayStyle;

            // Three 31-entry flag arrays indexed by day of month minus one: monthly marks by day
            // number in any month, annual marks for this month in any year, and one-off marks for
            // this month and year only. A day-31 flag can show only where a label carries day 31.
            bool[] monthlyDates = GetMonthlyMarkedDates();
            bool[] annualDates = GetAnnualMarkedDates(month);
            bool[] dates = GetMarkedDates(month, year);
            Style monthlyMarkedStyle = GetMonthlyMarkedStyle();
            Style annualMarkedStyle = GetAnnuallyMarkedStyle();
            Style markedStyle = GetMarkedStyle();

            // today is DateTime.MinValue when the marker is off, and a TodayDate of MinValue also
            // turns the marker off.
            DateTime? today = (this.ShowTodayMarker ? (this.TodayDate == null ? DateTime.Today : this.TodayDate.Value) : DateTime.MinValue);
            bool bTodayEnabled = today != DateTime.MinValue;

            // Number of cells before the first of the month. Example: the first falls on Wednesday
            // (3) with weeks starting Monday (1), giving 2. A first on Sunday (0) gives -1,
            // wrapped to 6, so the whole first row shows the previous month; zero means the month
            // starts in the first cell.
            int iPadding = (int)(firstDay.DayOfWeek) - iFirstDayOfWeek;
            if (iPadding < 0)
                iPadding = 7 + iPadding;
            int iStartLabel = 0;
            if (iPadding > 0)
            {
                DateTime tmp = firstDay;
                // The catch covers the first representable month, where stepping back would go
                // below DateTime.MinValue.
                try { tmp = tmp.AddDays(-iPadding); }
                catch { }
                // Padding cells get consecutive dates up to the day before the first of the month.
                for (int iLabel = iStartLabel; iLabel < (iStartLabel + iPadding) ; iLabel++)
                {
                    MonthCalendarDayLabel daylbl = _DayLabels[iLabel];
                    daylbl.Date = tmp;
                    daylbl.Visibility = System.Windows.Visibility.Visible;
                    // Labels are reused across rebuilds, so local values from the previous month
                    // are cleared before new ones are set.
                    ResetDayLabelStyle(daylbl);
                    if (bTodayEnabled && today == tmp)
                        daylbl.IsToday = true;
                    if (WeekendDaysSelectable == false && MonthCalendarDayLabel.IsWeekend(tmp))
                        daylbl.Selectable = false;

                    daylbl.IsEnabled = this.CanSelect(tmp);

                    // Padding days are shown only when both TrailingDaysVisible and the internal
                    // PreviousDaysVisible flag allow it. Otherwise Hidden keeps their cells in the
                    // layout.
                    if (this.TrailingDaysVisible == true && PreviousDaysVisible == true)
                        daylbl.Visibility = System.Windows.Visibility.Visible;
                    else
                        daylbl.Visibility = System.Windows.Visibility.Hidden;
                    daylbl.IsTrailing = true;

                    // Monthly marks match by day number alone, so they also reach padding days of
                    // the previous month. Annual and one-off marks apply only when the label's
                    // month equals the displayed month, since their flags were gathered for that
                    // month.
                    if (monthlyDates[tmp.Day - 1])
                    {
                        ApplyMonthlyMarkedStyle(daylbl, monthlyMarkedStyle);
                    }
                    if (month == tmp.Month && annualDates[tmp.Day - 1])
                        ApplyAnnualMarkedStyle(daylbl, annualMarkedStyle);
                    if (month == tmp.Month && year == tmp.Year && dates[tmp.Day - 1])
                        ApplyMarkedStyle(daylbl, markedStyle);

                    // Each style assignment replaces the previous one, so here the trailing style,
                    // when set, wins over any marked style applied above.
                    if (trailingDayStyle != null)
                        daylbl.Style = trailingDayStyle;
                    tmp = tmp.AddDays(1);
                }
                // The second loop starts right after the padding cells, still within row 0.
                iStartLabel += iPadding;
            }

            Style weekLabelStyle = null;
            if (WeekLabelStyle != null)
                weekLabelStyle = WeekLabelStyle;
            Style dayStyle = null;
            if (DayStyle != null)
                dayStyle = DayStyle;

            int iWeekNumber = 0;
            // Column of the starting cell, 0 to 6. It equals iPadding, so the first row's week
            // label is still filled when the loop reaches column 6.
            int iDayCounter = iStartLabel % 7;
            // Fills the rest of the 42 cells with the days of the month, then with days of the
            // following month until the grid is full.
            for (int iLabel = iStartLabel; iLabel < 42; iLabel++)
            {
                MonthCalendarDayLabel daylbl = _DayLabels[iLabel];
                daylbl.Date = firstDay;
                ResetDayLabelStyle(daylbl);
                // IsToday compares by day only, so a TodayDate with a time of day still matches
                // here.
                if (bTodayEnabled && IsSameDate(today.Value, firstDay))
                    daylbl.IsToday = true;
                if (WeekendDaysSelectable == false && MonthCalendarDayLabel.IsWeekend(firstDay))
                    daylbl.Selectable = false;
                daylbl.IsEnabled = this.CanSelect(firstDay);
                daylbl.Visibility = System.Windows.Visibility.Visible;

                // Cells past the month's last day hold following-month days. Unlike the padding
                // loop, the marked styles below come after the trailing style, so a monthly mark
                // wins over the trailing style on these labels.
                if (firstDay.Month != month)
                {
                    if (trailingDayStyle != null)
                        daylbl.Style = trailingDayStyle;
                    daylbl.IsTrailing = true;
                    // NextDaysVisible plays the same role for following days that
                    // PreviousDaysVisible plays for padding.
                    if (this.TrailingDaysVisible == true && NextDaysVisible == true)
                        daylbl.Visibility = System.Windows.Visibility.Visible;
                    else
                        daylbl.Visibility = System.Windows.Visibility.Hidden;
                }
                else
                {
                    // In-month labels get DayStyle, possibly null, and they are the only ones this
                    // pass checks against SelectedDate; ResetDayLabelStyle has already cleared
                    // IsChecked on all the others.
                    daylbl.Style = dayStyle;
                    daylbl.IsTrailing = false;

                    if (IsSameDate(((DateTime)daylbl.Date), this.SelectedDate))
                    {
                        daylbl.IsChecked = true;
                    }
                }

                // Later assignments win: monthly, then annual, then the one-off marked style, each
                // replacing DayStyle or the trailing style.
                if (monthlyDates[firstDay.Day - 1])
                {
                    ApplyMonthlyMarkedStyle(daylbl, monthlyMarkedStyle);
                }
                if (month == firstDay.Month && annualDates[firstDay.Day - 1])
                    ApplyAnnualMarkedStyle(daylbl, annualMarkedStyle);
                if (month == firstDay.Month && year == firstDay.Year && dates[firstDay.Day - 1])
                {
                    ApplyMarkedStyle(daylbl, markedStyle);
                }

                // Column 6 ends a row, and the row's week number is that of its last date under
                // the active culture's calendar, WeekOfYearRule and FirstDayOfWeek. iWeekNumber
                // runs from 0 to 5 across the six rows.
                if (iDayCounter == 6)
                {
                    if (ShowWeekNumbers)
                    {
                        MonthCalendarWeekLabel weeklabel = _WeekLabels[iWeekNumber];
                        weeklabel.Content = EditorsSettings.GetActiveCulture().Calendar.GetWeekOfYear(firstDay, WeekOfYearRule, FirstDayOfWeek).ToString();
                        weeklabel.Visibility = System.Windows.Visibility.Visible;
                        // A week row lying wholly outside the month is shown only when TrailingDaysVisible is true
                        if (firstDay.Month != month && firstDay.AddDays(-iDayCounter).Month != month)
                            weeklabel.Visibility = (this.TrailingDaysVisible == true ? Visibility.Visible : Visibility.Collapsed);
                        else
                            weeklabel.Visibility = System.Windows.Visibility.Visible;
                        SetWeekLabelStyle(weeklabel, weekLabelStyle);
                    }
                    else
                        _WeekLabels[iWeekNumber].Visibility = System.Windows.Visibility.Collapsed;

                    // Set to -1 so the increment at the end of this iteration starts the next row
                    // at column 0.
                    iWeekNumber++;
                    iDayCounter = -1;
                }

                // We need to incement the days
                try
                {
                    // Stepping past DateTime.MaxValue throws. The loop then stops, and cells after
                    // that point keep whatever they held from the previous build.
                    firstDay = firstDay.AddDays(1);
                }
                catch (ArgumentOutOfRangeException)
                {
                    break;
                }
                iDayCounter++;
            }

            // The header text is refreshed from DisplayMonth on every rebuild.
            UpdateMonthLabel();
        }
        
        /// <summary>
        /// With no owner this returns null. An owner with marked dates but no style also yields
        /// null, and applying that to a label removes its DayStyle or trailing style.
        /// </summary>
        private Style GetMonthlyMarkedStyle()
        {
            MonthCalendar monthCalendar = GetOwnerMonthCalendar();
            if(monthCalendar!=null)
                return monthCalendar.MonthlyMarkedDatesStyle;
            return null;
        }
        private Style GetAnnuallyMarkedStyle()
        {
            MonthCalendar monthCalendar = GetOwnerMonthCalendar();
            if (monthCalendar != null)
                return monthCalendar.AnnuallyMarkedDatesStyle;
            return null;
        }
        /// <summary>
        /// Single access point for OwnerMonthCalendar, used by every marked-date helper.
        /// </summary>
        private MonthCalendar GetOwnerMonthCalendar()
        {
            return OwnerMonthCalendar;
        }
        private void ResetDayLabelStyle(MonthCalendarDayLabel dayLabel)
        {
            // ClearValue drops local values so label defaults and styles apply again. IsTrailing
            // is set back to false instead of being cleared.
            dayLabel.ClearValue(FrameworkElement.StyleProperty);
            dayLabel.ClearValue(MonthCalendarDayLabel.SelectableProperty);
            dayLabel.ClearValue(ToggleButton.IsCheckedProperty);
            dayLabel.ClearValue(MonthCalendarDayLabel.IsEnabledProperty);
            dayLabel.ClearValue(MonthCalendarDayLabel.IsTodayProperty);
            dayLabel.IsTrailing = false;
        }
        private void SetWeekLabelStyle(MonthCalendarWeekLabel weekLabel, Style weekLabelStyle)
        {
            weekLabel.Style = weekLabelStyle;
        }
        /// <summary>
        /// The range is inclusive: dates equal to MinDate or MaxDate are selectable.
        /// </summary>
        private bool CanSelect(DateTime value)
        {
            if (value > MaxDate || value < MinDate)
                return false;
            return true;
        }
        /// <summary>
        /// The three Apply helpers just replace Style, so the order of the calls decides which
        /// style a label ends up with.
        /// </summary>
        private void ApplyMarkedStyle(MonthCalendarDayLabel dayLabel, Style markedStyle)
        {
            dayLabel.Style = markedStyle;
        }
        private void ApplyAnnualMarkedStyle(MonthCalendarDayLabel dayLabel, Style annualMarkedStyle)
        {
            dayLabel.Style = annualMarkedStyle;
        }
        private void ApplyMonthlyMarkedStyle(MonthCalendarDayLabel dayLabel, Style monthlyMarkedStyle)
        {
            dayLabel.Style = monthlyMarkedStyle;
        }
        /// <summary>
        /// Example: a three-letter name such as Mon becomes Mo; names of two characters or fewer
        /// are returned unchanged.
        /// </summary>
        private string GetTwoLetterDay(string shortDay)
        {
            if (shortDay.Length > 2)
                return shortDay.Substring(0, 2);
            return shortDay;
        }

        /// <summary>
        /// Only the day of month of each monthly marked date counts; its month and year are
        /// ignored.
        /// </summary>
        private bool[] GetMonthlyMarkedDates()
        {
            bool[] dates = new bool[31];
            MonthCalendar cal = GetOwnerMonthCalendar();
            if (cal!=null && cal.MonthlyMarkedDates!=null)
            {
                ObservableCollection<DateTime> c = cal.MonthlyMarkedDates;
                foreach(DateTime dt in c)
                {
                    dates[dt.Day - 1] = true;
                }
            }
            return dates;
        }

        /// <summary>
        /// Annual marks must match the month but ignore the year.
        /// </summary>
        private bool[] GetAnnualMarkedDates(int forMonth)
        {
            bool[] dates = new bool[31];
            MonthCalendar cal = GetOwnerMonthCalendar();
            if (cal != null && cal.AnnuallyMarkedDates != null)
            {
                ObservableCollection<DateTime> c = cal.AnnuallyMarkedDates;
                foreach (DateTime dt in c)
                {
                    if (dt.Month == forMonth)
                        dates[dt.Day - 1] = true;
                }
            }
            return dates;
        }
        
        /// <summary>
        /// One-off marks need both month and year to match.
        /// </summary>
        private bool[] GetMarkedDates(int forMonth, int forYear)
        {
            bool[] dates = new bool[31];
            MonthCalendar cal = GetOwnerMonthCalendar();
            if (cal != null && cal.MarkedDates!=null)
            {
                ObservableCollection<DateTime> c = cal.MarkedDates;
                foreach (DateTime dt in c)
                {
                    if(dt.Month==forMonth  && dt.Year==forYear)
                        dates[dt.Day - 1] = true;
                }
            }
            return dates;
        }

        private Style GetMarkedStyle()
        {
            MonthCalendar cal = GetOwnerMonthCalendar();
            if (cal != null)
                return cal.MarkedDatesStyle;
            return null;
        }

        /// <summary>
        /// Changing the flag through this property triggers a rebuild. The setter skips it when the
        /// value is unchanged.
        /// </summary>
        internal bool PreviousDaysVisible
        {
            get { return PreviousDaysFlag; }
            set
            {
                if (PreviousDaysFlag != value)
                {
                    PreviousDaysFlag = value;
                    UpdateCalendarDisplay();
                }
            }
        }
        /// <summary>
        /// Backing field; assigning it directly changes the flag without a rebuild.
        /// </summary>
        internal bool PreviousDaysFlag = true;

        internal bool NextDaysVisible
        {
            get { return NextDaysFlag; }
            set
            {
                if (NextDaysFlag != value)
                {
                    NextDaysFlag = value;
                    UpdateCalendarDisplay();
                }
            }
        }
        /// <summary>
        /// Backing field for NextDaysVisible; a direct assignment also skips the rebuild.
        /// </summary>
        internal bool NextDaysFlag = true;

        /// <summary>
        /// Builds the text as month name, a space, then the year. Example: with custom MonthNames
        /// and month 3, the text is MonthNames[2] followed by the year.
        /// </summary>
        private void UpdateMonthLabel()
        {
            string sText = "";
            if (MonthNames != null)
                sText = MonthNames[DisplayMonth.Month - 1];
            else
                sText = EditorsSettings.GetActiveCulture().DateTimeFormat.GetMonthName(DisplayMonth.Month);
            sText = sText + " " + DisplayMonth.Year.ToString();
            this.DisplayMonthName = sText;
        }

        /// <summary>
        /// Checks every label whose date lies between date1 and date2 inclusive, comparing full
        /// DateTime values, and unchecks the rest; if date1 is after date2, every label is
        /// unchecked. SelectedDate is not set here. Each newly checked label raises Checked, which
        /// OnDayChecked turns into a SelectedDate change unless MultiSelect is true or AutoSelect
        /// is false.
        /// </summary>
        internal void SelectRange(DateTime date1, DateTime date2)
        {
            if (_DayLabels == null)
                return;
            foreach (MonthCalendarDayLabel lbl in _DayLabels)
            {
                if (lbl.Date >= date1 && lbl.Date <= date2)
                    lbl.IsChecked = true;
                else
                    lbl.IsChecked = false;
            }
        }
    }
}
