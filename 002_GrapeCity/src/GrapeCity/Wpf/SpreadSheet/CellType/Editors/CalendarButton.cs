using System.ComponentModel;
using System.Windows;

namespace GrapeCity.Wpf.SpreadSheet.CellType.Editors
{
    /// <summary>
    /// One month (year page) or year (decade page) cell of the drop-down calendar. Its content is the
    /// <see cref="CalendarInfo"/> of the span it shows; the template reads the state from it.
    /// </summary>
    [DesignTimeVisible(false)]
    public sealed class CalendarButton : CalendarCellButton
    {
        private static readonly DependencyPropertyKey CalendarInfoPropertyKey = DependencyProperty.RegisterReadOnly(
            "CalendarInfo", typeof(CalendarInfo), typeof(CalendarButton), new PropertyMetadata(null, OnCalendarInfoChanged));

        public static readonly DependencyProperty CalendarInfoProperty = CalendarInfoPropertyKey.DependencyProperty;

        static CalendarButton()
        {
            var type = typeof(CalendarButton);
            DefaultStyleKeyProperty.OverrideMetadata(type, new FrameworkPropertyMetadata(type));
        }

        public CalendarInfo CalendarInfo
        {
            get { return (CalendarInfo)GetValue(CalendarInfoProperty); }
        }

        /// <summary>
        /// Shows a new span; a span wholly out of range leaves the button disabled.
        /// </summary>
        internal void UpdateHighlightedDayState(CalendarInfo calendarInfo)
        {
            SetValue(CalendarInfoPropertyKey, calendarInfo);
            IsEnabled = calendarInfo != null && !calendarInfo.IsOutOfRange;
            UpdateVisualState(false);
        }

        private static void OnCalendarInfoChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            ((CalendarButton)d).SetValue(ContentProperty, e.NewValue);
        }
    }
}
