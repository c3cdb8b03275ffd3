using System.Windows;
using System.ComponentModel.Design;
using System.Windows.Controls;

namespace DevComponents.WpfEditors
{
    public partial class MonthCalendar : System.Windows.Controls.Control
    {
        /// <summary>
        /// Identifies the MonthlyMarkedDates dependency property.
        /// </summary>
        public static readonly DependencyProperty MonthlyMarkedDatesProperty;
        /// <summary>
        /// Identifies the AnnuallyMarkedDates dependency property.
        /// </summary>
        public static readonly DependencyProperty AnnuallyMarkedDatesProperty;
        /// <summary>
        /// Identifies the MarkedDates dependency property.
        /// </summary>
        public static readonly DependencyProperty MarkedDatesProperty;
        /// <summary>
        /// Identifies the AnnuallyMarkedDatesStyle dependency property.
        /// </summary>
        public static readonly DependencyProperty AnnuallyMarkedDatesStyleProperty;
        /// <summary>
        /// Identifies the MonthlyMarkedDatesStyle dependency property.
        /// </summary>
        public static readonly DependencyProperty MonthlyMarkedDatesStyleProperty;
        /// <summary>
        /// Identifies the MarkedDatesStyle dependency property.
        /// </summary>
        public static readonly DependencyProperty MarkedDatesStyleProperty;
        /// <summary>
        /// Identifies the CalendarDimensions dependency property.
        /// </summary>
        public static readonly DependencyProperty CalendarDimensionsProperty;
        /// <summary>
        /// Identifies the NavigationVisibility dependency property.
        /// </summary>
        public static readonly DependencyProperty NavigationVisibilityProperty;
        /// <summary>
        /// Identifies the DisplayMonth dependency property.
        /// </summary>
        public static readonly DependencyProperty DisplayMonthProperty;
        /// <summary>
        /// Identifies the AnimationEnabled dependency property.
        /// </summary>
        public static readonly DependencyProperty AnimationEnabledProperty;
        /// <summary>
        /// Identifies the MinDate dependency property.
        /// </summary>
        public static readonly DependencyProperty MinDateProperty;
        /// <summary>
        /// Identifies the MaxDate dependency property.
        /// </summary>
        public static readonly DependencyProperty MaxDateProperty;
        /// <summary>
        /// Identifies the SelectedDate dependency property.
        /// </summary>
        public static readonly DependencyProperty SelectedDateProperty;
        /// <summary>
        /// Identifies the AutoNavigate dependency property.
        /// </summary>
        public static readonly DependencyProperty AutoNavigateProperty;
        /// <summary>
        /// Identifies the DayNameLabelStyle dependency property.
        /// </summary>
        public static readonly DependencyProperty DayNameLabelStyleProperty;
        /// <summary>
        /// Identifies the DayNames dependency property.
        /// </summary>
        public static readonly DependencyProperty DayNamesProperty;
        /// <summary>
        /// Identifies the DayStyle dependency property.
        /// </summary>
        public static readonly DependencyProperty DayStyleProperty;
        /// <summary>
        /// Identifies the FirstDayOfWeek dependency property.
        /// </summary>
        public static readonly DependencyProperty FirstDayOfWeekProperty;
        /// <summary>
        /// Identifies the MonthNames dependency property.
        /// </summary>
        public static readonly DependencyProperty MonthNamesProperty;
        /// <summary>
        /// Identifies the MultiSelect dependency property.
        /// </summary>
        public static readonly DependencyProperty MultiSelectProperty;
        /// <summary>
        /// Identifies the ShowTodayMarker dependency property.
        /// </summary>
        public static readonly DependencyProperty ShowTodayMarkerProperty;
        /// <summary>
        /// Identifies the ShowWeekNumbers dependency property.
        /// </summary>
        public static readonly DependencyProperty ShowWeekNumbersProperty;
        /// <summary>
        /// Identifies the TodayDate dependency property.
        /// </summary>
        public static readonly DependencyProperty TodayDateProperty;
        /// <summary>
        /// Identifies the TrailingDayStyle dependency property.
        /// </summary>
        public static readonly DependencyProperty TrailingDayStyleProperty;
        /// <summary>
        /// Identifies the TrailingDaysVisible dependency property.
        /// </summary>
        public static readonly DependencyProperty TrailingDaysVisibleProperty;
        /// <summary>
        /// Identifies the TwoLetterDayName dependency property.
        /// </summary>
        public static readonly DependencyProperty TwoLetterDayNameProperty;
        /// <summary>
        /// Identifies the WeekendDaysSelectable dependency property.
        /// </summary>
        public static readonly DependencyProperty WeekendDaysSelectableProperty;
        /// <summary>
        /// Identifies the WeekLabelStyle dependency property.
        /// </summary>
        public static readonly DependencyProperty WeekLabelStyleProperty;
        /// <summary>
        /// Identifies the WeekOfYearRule dependency property.
        /// </summary>
        public static readonly DependencyProperty WeekOfYearRuleProperty;

        /// <summary>
        /// Identifies the SelectedDateChanged routed event.
        /// </summary>
        public static readonly RoutedEvent SelectedDateChangedEvent;
        /// <summary>
        /// Identifies the PreviewSelectedDateChanged routed event.
        /// </summary>
        public static readonly RoutedEvent PreviewSelectedDateChangedEvent;

        /// <summary>
        /// Identifies the MaxSelectionCount dependency property.
        /// </summary>
        public static readonly DependencyProperty MaxSelectionCountProperty;
        /// <summary>
        /// Identifies the SelectionStart dependency property.
        /// </summary>
        public static readonly DependencyProperty SelectionStartProperty;
        /// <summary>
        /// Identifies the SelectionEnd dependency property.
        /// </summary>
        public static readonly DependencyProperty SelectionEndProperty;

        /// <summary>
        /// Identifies the TodayButtonVisibility dependency property.
        /// </summary>
        public static readonly DependencyProperty TodayButtonVisibilityProperty;
        /// <summary>
        /// Identifies the ClearButtonVisibility dependency property.
        /// </summary>
        public static readonly DependencyProperty ClearButtonVisibilityProperty;
        /// <summary>
        /// Identifies the TodayButtonContent dependency property.
        /// </summary>
        public static readonly DependencyProperty TodayButtonContentProperty;
        /// <summary>
        /// Identifies the ClearButtonContent dependency property.
        /// </summary>
        public static readonly DependencyProperty ClearButtonContentProperty;

        /// <summary>
        ///  Identifies the CornerRadius dependency property.
        /// </summary>
        public static readonly DependencyProperty CornerRadiusProperty;
    }
}
