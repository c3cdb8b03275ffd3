using System.Windows;
using System.Windows.Controls;

namespace GrapeCity.Wpf.SpreadSheet.CellType.Editors
{
    /// <summary>
    /// What the drop-down calendar's day cells and month or year cells share: their place on the page,
    /// their enabled and focus states, and arrow keys rather than tab stops to move between them.
    /// </summary>
    [TemplateVisualState(Name = "Normal", GroupName = "CommonStates")]
    [TemplateVisualState(Name = "Disabled", GroupName = "CommonStates")]
    [TemplateVisualState(Name = "Focused", GroupName = "FocusStates")]
    [TemplateVisualState(Name = "Unfocused", GroupName = "FocusStates")]
    public abstract class CalendarCellButton : Button
    {
        internal static readonly DependencyProperty IndexProperty = DependencyProperty.Register(
            "Index", typeof(int), typeof(CalendarCellButton), new PropertyMetadata(0));

        static CalendarCellButton()
        {
            IsTabStopProperty.OverrideMetadata(typeof(CalendarCellButton), new FrameworkPropertyMetadata(false));
        }

        internal int Index
        {
            get { return (int)GetValue(IndexProperty); }
            set { SetValue(IndexProperty, value); }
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
    }
}
