using System.Windows;
using System.Windows.Media;

namespace GrapeCity.Wpf.SpreadSheet
{
    /// <summary>
    /// Walks the visual tree (and the logical tree where an element has no visual parent, as in
    /// pop-ups).
    /// </summary>
    internal static class TreeHelper
    {
        /// <summary>
        /// The nearest ancestor of the given kind, or null.
        /// </summary>
        internal static T FindVisualParrent<T>(DependencyObject element) where T : DependencyObject
        {
            DependencyObject current = element == null ? null : GetParent(element);
            while (current != null)
            {
                if (current is T found)
                {
                    return found;
                }
                current = GetParent(current);
            }
            return null;
        }

        /// <summary>
        /// Whether target is ancestor itself or lies inside it.
        /// </summary>
        internal static bool IsBelongTo(DependencyObject ancestor, DependencyObject target)
        {
            for (DependencyObject current = target; current != null; current = GetParent(current))
            {
                if (ReferenceEquals(current, ancestor))
                {
                    return true;
                }
            }
            return false;
        }

        private static DependencyObject GetParent(DependencyObject element)
        {
            DependencyObject parent = null;
            if (element is Visual || element is System.Windows.Media.Media3D.Visual3D)
            {
                parent = VisualTreeHelper.GetParent(element);
            }
            return parent ?? LogicalTreeHelper.GetParent(element);
        }
    }
}
