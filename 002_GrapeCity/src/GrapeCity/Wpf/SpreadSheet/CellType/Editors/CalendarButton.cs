using System.ComponentModel;
using System.Windows;
using System.Windows.Controls;

namespace GrapeCity.Wpf.SpreadSheet.CellType.Editors
{
    /// <summary>
    /// One month (year page) or year (decade page) cell of the drop-down calendar. Its content is the
    /// <see cref="CalendarInfo"/> of the span it shows; the template reads the state from it.
    /// </summary>
    [TemplateVisualState(Name = "Normal", GroupName = "CommonStates")]
    [TemplateVisualState(Name = "Disabled", GroupName = "CommonStates")]
    [TemplateVisualState(Name = "Focused", GroupName = "FocusStates")]
    [TemplateVisualState(Name = "Unfocused", GroupName = "FocusStates")]
    [DesignTimeVisible(false)]
    public sealed class CalendarButton : Button
    {
        internal static readonly DependencyProperty IndexProperty = DependencyProperty.Register(
            "Index", typeof(int), typeof(CalendarButton), new PropertyMetadata(0));

        private static readonly DependencyPropertyKey CalendarInfoPropertyKey = DependencyProperty.RegisterReadOnly(
            "CalendarInfo", typeof(CalendarInfo), typeof(CalendarButton), new PropertyMetadata(null, OnCalendarInfoChanged));

        public static readonly DependencyProperty CalendarInfoProperty = CalendarInfoPropertyKey.DependencyProperty;

        static CalendarButton()
        {
            var type = typeof(CalendarButton);
            DefaultStyleKeyProperty.OverrideMetadata(type, new FrameworkPropertyMetadata(type));
            // Arrow keys move between cells through the calendar, not through tab stops.
            IsTabStopProperty.OverrideMetadata(type, new FrameworkPropertyMetadata(false));
        }

        internal int Index
        {
            get { return (int)GetValue(IndexProperty); }
            set { SetValue(IndexProperty, value); }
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

        /// <summary>
        /// Brings the focus cue up to date, before the button takes focus.
        /// </summary>
        internal void UpdateFocusVisual()
        {
            VisualStateManager.GoToState(this, IsKeyboardFocused ? "Focused" : "Unfocused", false);
        }

        internal void UpdateVisualState(bool useTransitions)
        {
            VisualStateManager.GoToState(this, IsEnabled ? "Normal" : "Disabled", useTransitions);
            UpdateFocusVisual();
        }

        protected override void OnIsKeyboardFocusedChanged(DependencyPropertyChangedEventArgs e)
        {
            base.OnIsKeyboardFocusedChanged(e);
            UpdateFocusVisual();
        }

        private static void OnCalendarInfoChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            ((CalendarButton)d).SetValue(ContentProperty, e.NewValue);
        }
    }
}
