using System.ComponentModel;
using System.Windows;
using System.Windows.Controls;

namespace GrapeCity.Wpf.SpreadSheet.CellType.Editors
{
    /// <summary>
    /// A button of the calendar item's header (previous page, next page, or the title that zooms
    /// out to a wider page); the calendar item gives it the owner's header button style.
    /// </summary>
    [DesignTimeVisible(false)]
    public sealed class CalendarHeaderButton : Button
    {
        static CalendarHeaderButton()
        {
            var type = typeof(CalendarHeaderButton);
            DefaultStyleKeyProperty.OverrideMetadata(type, new FrameworkPropertyMetadata(type));
            IsTabStopProperty.OverrideMetadata(type, new FrameworkPropertyMetadata(false));
            FocusableProperty.OverrideMetadata(type, new FrameworkPropertyMetadata(false));
        }
    }
}
