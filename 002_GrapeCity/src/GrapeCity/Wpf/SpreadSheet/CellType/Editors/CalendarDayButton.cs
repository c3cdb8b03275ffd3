using System.ComponentModel;
using System.Windows;

namespace GrapeCity.Wpf.SpreadSheet.CellType.Editors
{
    /// <summary>
    /// One day cell of the drop-down calendar's month page. Its content is the <see cref="DayInfo"/>
    /// of the day it shows; the template reads the day's state from it.
    /// </summary>
    [DesignTimeVisible(false)]
    public sealed class CalendarDayButton : CalendarCellButton
    {
        private static readonly DependencyPropertyKey DayInfoPropertyKey = DependencyProperty.RegisterReadOnly(
            "DayInfo", typeof(DayInfo), typeof(CalendarDayButton), new PropertyMetadata(null, OnDayInfoChanged));

        public static readonly DependencyProperty DayInfoProperty = DayInfoPropertyKey.DependencyProperty;

        static CalendarDayButton()
        {
            var type = typeof(CalendarDayButton);
            DefaultStyleKeyProperty.OverrideMetadata(type, new FrameworkPropertyMetadata(type));
        }

        public DayInfo DayInfo
        {
            get { return (DayInfo)GetValue(DayInfoProperty); }
        }

        /// <summary>
        /// Shows a new day; a day that cannot be picked leaves the button disabled.
        /// </summary>
        internal void UpdateHighlightedDayState(DayInfo dayInfo)
        {
            SetValue(DayInfoPropertyKey, dayInfo);
            IsEnabled = dayInfo != null && !dayInfo.IsDisabled;
            UpdateVisualState(false);
        }

        private static void OnDayInfoChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            ((CalendarDayButton)d).SetValue(ContentProperty, e.NewValue);
        }
    }
}
