using System;
using System.Windows;
using System.Windows.Controls;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Globalization;

namespace DevComponents.WpfEditors
{
    public partial class MonthCalendar : System.Windows.Controls.Control
    {
        #region MonthlyMarkedDates
        /// <summary>
        /// Gets or sets array of DateTime objects that determine which monthly days to mark using Colors.MonthlyMarker
        /// settings. 
        /// </summary>
        [
        System.ComponentModel.DefaultValue(null),
        System.ComponentModel.Localizable(true),
        System.ComponentModel.Description("Indicates array of DateTime objects that determine which monthly days to mark using Colors.MonthlyMarker settings. ")
        ]
        public ObservableCollection<DateTime> MonthlyMarkedDates
        {
            get { return (ObservableCollection<DateTime>)GetValue(MonthlyMarkedDatesProperty); }
            // Assigning a new collection moves the change subscription to it. Later adds and
            // removes in the collection redraw the calendars. Null marks nothing.
            set { SetValue(MonthlyMarkedDatesProperty, value); }
         }
        #endregion

        #region AnnuallyMarkedDates
        /// <summary>
        /// Gets or sets array of DateTime objects that determines which annual days are marked using Colors.AnnualMarker settings.
        /// </summary>
        [
        System.ComponentModel.DefaultValue(null),
        System.ComponentModel.Localizable(true),
        System.ComponentModel.Description("Indicates array of DateTime objects that determines which annual days are marked using Colors.AnnualMarker settings.")
        ]
        public ObservableCollection<DateTime> AnnuallyMarkedDates
        {
            get { return (ObservableCollection<DateTime>)GetValue(AnnuallyMarkedDatesProperty); }
            // Same subscription behaviour as MonthlyMarkedDates.
            set { SetValue(AnnuallyMarkedDatesProperty, value); }
        }
        #endregion

        #region MarkedDates
        /// <summary>
        /// Gets or sets array of DateTime objects that determines which nonrecurring dates are marked using Colors.DayMarker
        /// settings.
        /// </summary>
        [
        System.ComponentModel.DefaultValue(null),
        System.ComponentModel.Localizable(true),
        System.ComponentModel.Description("Indicates array of DateTime objects that determines which nonrecurring dates are marked using Colors.DayMarker settings.")
        ]
        public ObservableCollection<DateTime> MarkedDates
        {
            get { return (ObservableCollection<DateTime>)GetValue(MarkedDatesProperty); }
            // Same subscription behaviour as MonthlyMarkedDates.
            set { SetValue(MarkedDatesProperty, value); }
        }
        #endregion

        #region AnnuallyMarkedDatesStyle
        /// <summary>
        /// Gets or sets the custom style for annually marked dates that are marked using AnnuallyMarkedDates property values. When style is not set the
        /// styles from Colors property are used for day marking.
        /// </summary>
        [System.ComponentModel.DefaultValue(null)]
        public Style AnnuallyMarkedDatesStyle
        {
            get { return (Style)GetValue(AnnuallyMarkedDatesStyleProperty); }
            // Changing this style reassigns the months to the children without animation.
            set { SetValue(AnnuallyMarkedDatesStyleProperty, value); }
        }
        #endregion

        #region MonthlyMarkedDatesStyle
        /// <summary>
        /// Gets or sets the custom style for monthly marked dates that are marked using MonthlyMarkedDates property values. When style is not set the
        /// styles from Colors property are used for day marking.
        /// </summary>
        [System.ComponentModel.DefaultValue(null)]
        public Style MonthlyMarkedDatesStyle
        {
            get { return (Style)GetValue(MonthlyMarkedDatesStyleProperty); }
            set { SetValue(MonthlyMarkedDatesStyleProperty, value); }
        }
        #endregion

        #region MarkedDatesStyle
        /// <summary>
        /// Gets or sets the custom style for dates that are marked using MarkedDates property values. When style is not set the
        /// styles from Colors property are used for day marking.
        /// </summary>
        [System.ComponentModel.DefaultValue(null)]
        public Style MarkedDatesStyle
        {
            get { return (Style)GetValue(MarkedDatesStyleProperty); }
            set { SetValue(MarkedDatesStyleProperty, value); }
        }
        #endregion

        #region CalendarDimensions
        /// <summary>
        /// Gets or sets the number of columns and rows that should be used to display monthly calendars.
        /// </summary>
        [System.ComponentModel.Description("Indicates number of columns and rows of months displayed on control.")]
        public Size CalendarDimensions
        {
            get { return (Size)GetValue(CalendarDimensionsProperty); }
            // The value is coerced to whole numbers of at least 1. For example, 2.5 x 0 becomes 3
            // x 1. A change adds or removes child calendars and rebuilds the grid rows and
            // columns.
            set { SetValue(CalendarDimensionsProperty, value); }
        }
        #endregion

        #region NavigationVisibility
        /// <summary>
        /// Gets or sets the visibility of the month and year navigation controls (next and previous month arrows).
        /// </summary>
        [System.ComponentModel.DefaultValue(Visibility.Visible)]
        public Visibility NavigationVisibility
        {
            get { return (Visibility)GetValue(NavigationVisibilityProperty); }
            set { SetValue(NavigationVisibilityProperty, value); }
        }
        #endregion

        #region Display Month
        /// <summary>
        /// Gets or sets the month that is currently displayed on calendar.
        /// </summary>
        public DateTime DisplayMonth
        {
            get { return (DateTime)GetValue(DisplayMonthProperty); }
            // The first child shows this month and each further child shows the next one. A change
            // of month scrolls forward or backward when animation applies.
            set { SetValue(DisplayMonthProperty, value); }
        }
        #endregion

        #region AnimationEnabled
        /// <summary>
        /// Gets or sets whether calendar uses state transition animation when navigating to next or previous month.
        /// </summary>
        public Boolean AnimationEnabled
        {
            get { return (Boolean)GetValue(AnimationEnabledProperty); }
            // In the 1 x 1 layout this value is passed to the single child instead of being used
            // by the parent's transition.
            set { SetValue(AnimationEnabledProperty, value); }
        }
        #endregion

        #region MinDate
        /// <summary>
        /// Gets or sets the minimum date and time that can be selected.
        /// </summary>
        [System.ComponentModel.Description("Indicates minimum date and time that can be selected in the control.")]
        public DateTime MinDate
        {
            get { return (DateTime)GetValue(MinDateProperty); }
            // Setting this value clamps SelectedDate again. PreviousMonth allows going back as far
            // as the month that contains this date.
            set { SetValue(MinDateProperty, value); }
        }
        #endregion

        #region MaxDate
        /// <summary>
        /// Gets or sets the max date and time that can be selected.
        /// </summary>
        [System.ComponentModel.Description("Indicates maximum date and time that can be selected in the control.")]
        public DateTime MaxDate
        {
            get { return (DateTime)GetValue(MaxDateProperty); }
            // Setting this value clamps SelectedDate again. NextMonth allows going forward as far
            // as the month that contains this date.
            set { SetValue(MaxDateProperty, value); }
        }
        #endregion

		#region SelectedDate
        /// <summary>
        /// Gets or sets the date that is selected.
        /// </summary>
		public DateTime? SelectedDate
		{
			get { return (DateTime?)GetValue(SelectedDateProperty); }
			// Values are clamped to [MinDate, MaxDate] and reduced to midnight. In multi-select
			// mode, setting this value makes a one-day range.
			set { SetValue(SelectedDateProperty, value); }
		}

		#endregion

		#region AutoNavigate
        /// <summary>
        /// Gets or sets whether Previous/Next month buttons are handled automatically by calendar when pressed or they need
        /// to be handled manually.
        /// </summary>
        public Boolean AutoNavigate
        {
            get { return (Boolean)GetValue(AutoNavigateProperty); }
            // This also governs the Today and Clear buttons. When false, their clicks stay
            // unhandled.
            set { SetValue(AutoNavigateProperty, value); }
        }
        #endregion

        #region DayNameLabelStyle
        /// <summary>
        /// Gets or sets a style that is applied to each inner WeekLabel item that is displayed in the calendar header.
        /// </summary>
        [System.ComponentModel.DefaultValue(null)]
        public Style DayNameLabelStyle
        {
            get { return (Style)GetValue(DayNameLabelStyleProperty); }
            set { SetValue(DayNameLabelStyleProperty, value); }
        }
        #endregion

        #region DayNames
        /// <summary>
        /// Gets or sets array of strings that represents custom names for days displayed on calendar header. The first element is name of first day displayed on
        /// calendar header.
        /// </summary>
        [
        System.ComponentModel.DefaultValue(null),
        System.ComponentModel.Description("Indicates array of custom names for days displayed on calendar header."),
        System.ComponentModel.Localizable(true)
        ]
        public string[] DayNames
        {
            get { return (string[])GetValue(DayNamesProperty); }
            // The array must be null or hold exactly 7 entries. Any other length makes SetValue
            // throw an ArgumentException.
            set { SetValue(DayNamesProperty, value); }
        }
        #endregion

        #region DayStyle
        /// <summary>
        /// Gets or sets the style used to draw the inner MonthDay controls.
        /// </summary>
        [System.ComponentModel.DefaultValue(null)]
        public Style DayStyle
        {
            get { return (Style)GetValue(DayStyleProperty); }
            set { SetValue(DayStyleProperty, value); }
        }
        #endregion

        #region FirstDayOfWeek
        /// <summary>
        /// Gets or sets the day that is shown in the calendar as the first day of the week on calendar header.
        /// </summary>
        [
        System.ComponentModel.DefaultValue(DayOfWeek.Sunday),
        System.ComponentModel.Description("Indicates first day of week displayed on the calendar.")
        ]
        public DayOfWeek FirstDayOfWeek
        {
            get { return (DayOfWeek)GetValue(FirstDayOfWeekProperty); }
            set { SetValue(FirstDayOfWeekProperty, value); }
        }
        #endregion

        #region MonthNames
        /// <summary>
        /// Gets or sets string array of month names that are displayed in month header. This property must contain 12 members. Default value is null and
        /// default OS culture names are used.
        /// </summary>
        public string[] MonthNames
        {
            get { return (string[])GetValue(MonthNamesProperty); }
            // The array must be null or hold exactly 12 entries. Any other length makes SetValue
            // throw an ArgumentException.
            set { SetValue(MonthNamesProperty, value); }
        }
        #endregion

        #region MultiSelect

        /// <summary>
        /// Gets or sets whether multiple days can be selected by dragging the mouse over the days in calendar.
        /// </summary>
        [
        System.ComponentModel.DefaultValue(false),
        System.ComponentModel.Description("Indicates whether multiple days can be selected by clicking each day.")
        ]
        public Boolean MultiSelect
        {
            get { return (Boolean)GetValue(MultiSelectProperty); }
            // When true, the children stop selecting on their own and the parent builds the range
            // from mouse press and drag.
            set { SetValue(MultiSelectProperty, value); }
        }
        #endregion

        #region ShowTodayMarker
        /// <summary>
        /// Gets or sets whether today marker that indicates TodayDate is visible on the calendar.
        /// </summary>
        [
        System.ComponentModel.DefaultValue(true),
        System.ComponentModel.Description("Indicates whether today marker that indicates TodayDate is visible on the calendar.")
        ]
        public Boolean ShowTodayMarker
        {
            get { return (Boolean)GetValue(ShowTodayMarkerProperty); }
            set { SetValue(ShowTodayMarkerProperty, value); }
        }
        #endregion

        #region ShowWeekNumbers
        /// <summary>
        /// Gets or sets whether week of the year is displayed.
        /// </summary>
        [
        System.ComponentModel.DefaultValue(false),
        System.ComponentModel.Description("Indicates whether week of year is visible.")
        ]
        public Boolean ShowWeekNumbers
        {
            get { return (Boolean)GetValue(ShowWeekNumbersProperty); }
            set { SetValue(ShowWeekNumbersProperty, value); }
        }
        #endregion

        #region TodayDate
        /// <summary>
        /// Gets or sets date that is considered as today date. Date is normally determined by calendar based on current time but this value can be set to override that
        /// and force the today date.
        /// </summary>
        [System.ComponentModel.BrowsableAttribute(false)]
        [System.ComponentModel.DesignerSerializationVisibilityAttribute(System.ComponentModel.DesignerSerializationVisibility.Hidden)]
        public DateTime? TodayDate
        {
            get { return (DateTime?)GetValue(TodayDateProperty); }
            // The Today button selects this date when it is set, and DateTime.Today when it is
            // null.
            set { SetValue(TodayDateProperty, value); }
        }
        #endregion

        #region TrailingDayStyle
        /// <summary>
        /// Gets or sets the style used to draw the inner MonthDay controls that are trailing outsides the current month.
        /// </summary>
        [System.ComponentModel.DefaultValue(null)]
        public Style TrailingDayStyle
        {
            get { return (Style)GetValue(TrailingDayStyleProperty); }
            set { SetValue(TrailingDayStyleProperty, value); }
        }
        #endregion

        #region TrailingDaysVisible
        /// <summary>
        /// Gets or sets whether control shows month day cells for days from previous or next month
        /// that trail currently displayed month and are displayed to fill the calendar padding to
        /// full week padding.
        /// </summary>
        [System.ComponentModel.DefaultValue(true)]
        public Boolean TrailingDaysVisible
        {
            get { return (Boolean)GetValue(TrailingDaysVisibleProperty); }
            // This takes effect only when exactly one month is displayed. In a multi-month grid
            // the children always hide trailing days.
            set { SetValue(TrailingDaysVisibleProperty, value); }
        }
        #endregion

        #region TwoLetterDayName
        /// <summary>
        /// Gets or sets whether control uses the two letter day names.
        /// </summary>
        [System.ComponentModel.DefaultValue(true),
        System.ComponentModel.Description("Indicates whether control uses the two letter day names.")
        ]
        public Boolean TwoLetterDayName
        {
            get { return (Boolean)GetValue(TwoLetterDayNameProperty); }
            set { SetValue(TwoLetterDayNameProperty, value); }
        }
        #endregion

        #region WeekendDaysSelectable
        /// <summary>
        /// Gets or sets whether weekend days can be selected.
        /// </summary>
        [
        System.ComponentModel.DefaultValue(true),
        System.ComponentModel.Description("Indicates whether weekend days can be selected.")
        ]
        public Boolean WeekendDaysSelectable
        {
            get { return (Boolean)GetValue(WeekendDaysSelectableProperty); }
            set { SetValue(WeekendDaysSelectableProperty, value); }
        }
        #endregion

        #region WeekLabelStyle
        /// <summary>
        /// Gets or sets a style that is applied to each inner week label item that is displayed in the week calendar header if week numbers as visible using the
        /// ShowWeekNumbers property.
        /// </summary>
        [System.ComponentModel.DefaultValue(null)]
        public Style WeekLabelStyle
        {
            get { return (Style)GetValue(WeekLabelStyleProperty); }
            set { SetValue(WeekLabelStyleProperty, value); }
        }
        #endregion

        #region WeekOfYearRule
        /// <summary>
        /// Gets or sets a value that tells algorithm that is used to determine first week of the year for week of year display on calendar.
        /// </summary>
        [
        System.ComponentModel.DefaultValue(CalendarWeekRule.FirstDay),
        System.ComponentModel.Description("Indicates rule used to determine first week of the year for week of year display on calendar.")
        ]
        public CalendarWeekRule WeekOfYearRule
        {
            get { return (CalendarWeekRule)GetValue(WeekOfYearRuleProperty); }
            set { SetValue(WeekOfYearRuleProperty, value); }
        }
        #endregion

        #region SelectedDateChanged
        /// <summary>
        /// Occurs when the selected date has changed.
        /// </summary>
        public event RoutedEventHandler SelectedDateChanged
        {
            // In multi-select mode this is also raised whenever SelectionEnd changes.
            add { AddHandler(MonthCalendar.SelectedDateChangedEvent, value); }
            remove { RemoveHandler(MonthCalendar.SelectedDateChangedEvent, value); }
        }
        /// <summary>
        /// Occurs before the SelectedDateChanged event is raised.
        /// </summary>
        public event RoutedEventHandler PreviewSelectedDateChanged
        {
            // Marking this event handled suppresses SelectedDateChanged but does not undo the
            // change.
            add { AddHandler(MonthCalendar.PreviewSelectedDateChangedEvent, value); }
            remove { RemoveHandler(MonthCalendar.PreviewSelectedDateChangedEvent, value); }
        }
        #endregion

        #region MaxSelectedDays
        /// <summary>
        /// Gets or sets the maximum number of days that can be selected in a month calendar control.
        /// </summary>
        [System.ComponentModel.DefaultValue(7),
        System.ComponentModel.Description("Gets or sets the maximum number of days that can be selected in a month calendar control.")]
        public int MaxSelectionCount
        {
            get { return (int)GetValue(MaxSelectionCountProperty); }
            // The count includes both ends. With 7, a range can run from a start through start +
            // 6.
            set { SetValue(MaxSelectionCountProperty, value); }
        }
        #endregion

        #region SelectionStart

        /// <summary>
        /// Gets or sets the beginning of the date range as defined by the selected dates in the month calendar.
        /// </summary>
        [System.ComponentModel.DefaultValue(null)]
        public DateTime? SelectionStart
        {
            get { return (DateTime?)GetValue(SelectionStartProperty); }
            // Setting this value coerces SelectionEnd again against the new start.
            set { SetValue(SelectionStartProperty, value); }
        }
        #endregion

        #region SelectionEnd

        /// <summary>
        /// Gets or sets the end of the date range as defined by the selected dates in the month calendar.
        /// </summary>
        [System.ComponentModel.DefaultValue(null)]
        public DateTime? SelectionEnd
        {
            get { return (DateTime?)GetValue(SelectionEndProperty); }
            // This value is null while SelectionStart is null. It is never earlier than the start
            // and never more than MaxSelectionCount - 1 days after it.
            set { SetValue(SelectionEndProperty, value); }
        }
        #endregion

        #region Today and clear

        /// <summary>
        /// Gets or sets the visibility of the "Today" button in the month calendar.
        /// </summary>

        public Visibility TodayButtonVisibility
        {
            get
            {
                return (Visibility)GetValue(TodayButtonVisibilityProperty);
            }
            set
            {
                SetValue(TodayButtonVisibilityProperty, value);
            }
        }

        /// <summary>
        /// Gets or sets the visibility of the "Clear" button in the month calendar
        /// </summary>

        public Visibility ClearButtonVisibility
        {
            get
            {
                return (Visibility)GetValue(ClearButtonVisibilityProperty);
            }
            set
            {
                SetValue(ClearButtonVisibilityProperty, value);
            }
        }


        /// <summary>
        /// Gets or sets the content of the "Today" button in the month calendar
        /// </summary>
        
        [System.ComponentModel.Localizable(true)]
        public object TodayButtonContent
        {
            get
            {
                return GetValue(TodayButtonContentProperty);
            }
            set
            {
                SetValue(TodayButtonContentProperty, value);
            }
        }

        /// <summary>
        /// Gets or sets the content of the "Clear" button in the month calendar
        /// </summary>
        
        [System.ComponentModel.Localizable(true)]
        public object ClearButtonContent
        {
            get
            {
                return GetValue(ClearButtonContentProperty);
            }
            set
            {
                SetValue(ClearButtonContentProperty, value);
            }
        }

        /// <summary>
        /// Gets or sets the corner radius of the Border.
        /// </summary>
        public CornerRadius CornerRadius
        {
            get
            {
                return (CornerRadius)GetValue(CornerRadiusProperty);
            }
            set
            {
                SetValue(CornerRadiusProperty, value);
            }
        }

        #endregion
    }
}
