using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;

namespace DevComponents.WpfEditors.Primitives
{
    /// <summary>
    /// Day of week label.
    /// </summary>
    [System.ComponentModel.DesignTimeVisibleAttribute(false)]
    public class MonthCalendarDayNameLabel : Label
    {
        #region Constructor
        /// <summary>
        /// Static constructor that registers global styling information.
        /// </summary>
        static MonthCalendarDayNameLabel()
        {
            // Makes the theme look up a style keyed by this type instead of the Label style.
            FrameworkElement.DefaultStyleKeyProperty.OverrideMetadata(typeof(MonthCalendarDayNameLabel), new FrameworkPropertyMetadata(typeof(MonthCalendarDayNameLabel)));
        }
        #endregion
    }
}
