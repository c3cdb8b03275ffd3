using System.ComponentModel;
using System.Windows;
using System.Windows.Controls;

namespace GrapeCity.Wpf.SpreadSheet.CellType.Editors
{
    /// <summary>
    /// One day cell of the drop-down calendar's month page. Its content is the <see cref="DayInfo"/>
    /// of the day it shows; the template reads the day's state from it.
    /// </summary>
    [TemplateVisualState(Name = "Normal", GroupName = "CommonStates")]
    [TemplateVisualState(Name = "Disabled", GroupName = "CommonStates")]
    [TemplateVisualState(Name = "Focused", GroupName = "FocusStates")]
    [TemplateVisualState(Name = "Unfocused", GroupName = "FocusStates")]
    [DesignTimeVisible(false)]
    public sealed class CalendarDayButton : Button
    {
        internal static readonly DependencyProperty IndexProperty = DependencyProperty.Register(
            "Index", typeof(int), typeof(CalendarDayButton), new PropertyMetadata(0));

        private static readonly DependencyPropertyKey DayInfoPropertyKey = DependencyProperty.RegisterReadOnly(
            "DayInfo", typeof(DayInfo), typeof(CalendarDayButton), new PropertyMetadata(null, OnDayInfoChanged));

        public static readonly DependencyProperty DayInfoProperty = DayInfoPropertyKey.DependencyProperty;

        static CalendarDayButton()
        {
            var type = typeof(CalendarDayButton);
            DefaultStyleKeyProperty.OverrideMetadata(type, new FrameworkPropertyMetadata(type));
            // Arrow keys move between days through the calendar, not through tab stops.
            IsTabStopProperty.OverrideMetadata(type, new FrameworkPropertyMetadata(false));
        }

        internal int Index
        {
            get { return (int)GetValue(IndexProperty); }
            set { SetValue(IndexProperty, value); }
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

        private static void OnDayInfoChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            ((CalendarDayButton)d).SetValue(ContentProperty, e.NewValue);
        }
    }
}
