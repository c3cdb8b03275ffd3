using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;

namespace DevComponents.WpfEditors.Primitives
{
    /// <summary>
    /// Label that contains week number.
    /// </summary>
    [System.ComponentModel.DesignTimeVisibleAttribute(false)]
    public class MonthCalendarWeekLabel : Label
    {
        #region Constructor
        /// <summary>
        /// Static constructor that registers global styling information.
        /// </summary>
        static MonthCalendarWeekLabel()
        {
            // Makes the theme look up a style keyed by this type instead of the Label style.
            FrameworkElement.DefaultStyleKeyProperty.OverrideMetadata(typeof(MonthCalendarWeekLabel), new FrameworkPropertyMetadata(typeof(MonthCalendarWeekLabel)));
        }
        #endregion
    }
}
