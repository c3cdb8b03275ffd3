/*
 * Extension methods that give the width and height a ScrollViewer leaves for content. Each
 * subtracts the borders and any visible scroll bar and never returns below zero.
 */
using System.Windows;
using System.Windows.Controls;

namespace DevComponents.WPF.Controls
{
    /// <summary>
    /// Size of a ScrollViewer's area that content can use: its actual size less the visible scroll bar
    /// and its border.
    /// </summary>
    public static class ScrollViewerExtensions
    {
        public static double UsableActualWidth(this ScrollViewer scrollViewer)
        {
            if (scrollViewer == null)
                return 0;
            double width = scrollViewer.ActualWidth - scrollViewer.BorderThickness.Left - scrollViewer.BorderThickness.Right;
            // The computed visibility reflects the bar actually shown, so a hidden Auto bar costs
            // no width. The system metric is subtracted.
            if (scrollViewer.ComputedVerticalScrollBarVisibility == Visibility.Visible)
                width -= SystemParameters.VerticalScrollBarWidth;
            // Example: ActualWidth 100, borders 1 and 1, and a 17-wide bar give 81. A null viewer,
            // or one narrower than its chrome, yields 0.
            return width > 0 ? width : 0;
        }

        public static double UsableActualHeight(this ScrollViewer scrollViewer)
        {
            if (scrollViewer == null)
                return 0;
            double height = scrollViewer.ActualHeight - scrollViewer.BorderThickness.Top - scrollViewer.BorderThickness.Bottom;
            if (scrollViewer.ComputedHorizontalScrollBarVisibility == Visibility.Visible)
                height -= SystemParameters.HorizontalScrollBarHeight;
            return height > 0 ? height : 0;
        }
    }
}
