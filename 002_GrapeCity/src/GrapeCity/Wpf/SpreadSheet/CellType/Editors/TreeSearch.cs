using System.Collections.Generic;
using System.Windows;
using System.Windows.Media;

namespace GrapeCity.Wpf.SpreadSheet.CellType.Editors
{
    /// <summary>
    /// Visual tree helpers of the editor templates.
    /// </summary>
    internal static class TreeSearch
    {
        /// <summary>
        /// Every visual descendant of the given type, in depth-first order; the root itself is not
        /// included.
        /// </summary>
        public static List<T> FindVisualChildren<T>(DependencyObject root) where T : DependencyObject
        {
            List<T> result = new List<T>();
            if (root != null)
            {
                Collect(root, result);
            }
            return result;
        }

        private static void Collect<T>(DependencyObject parent, List<T> result) where T : DependencyObject
        {
            int count = VisualTreeHelper.GetChildrenCount(parent);
            for (int i = 0; i < count; i++)
            {
                DependencyObject child = VisualTreeHelper.GetChild(parent, i);
                T match = child as T;
                if (match != null)
                {
                    result.Add(match);
                }
                Collect(child, result);
            }
        }

        /// <summary>
        /// Moves a point from the coordinates of one element to those of another, going through
        /// their common ancestor.
        /// </summary>
        public static Point TranslatePoint(UIElement from, UIElement to, UIElement ancestor, Point point)
        {
            Point inAncestor = from.TranslatePoint(point, ancestor);
            return ancestor.TranslatePoint(inAncestor, to);
        }
    }
}
