// Stands in for the Fluent ribbon library, which can't be had here: only what the designer uses.
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;

namespace Fluent
{
    /// <summary>
    /// The panel that lays out a gallery's items in rows. A row holds at most the gallery's
    /// MaxItemsInRow items (as wide as the widest item); without that limit rows wrap at the width
    /// given, or at 400 pixels when the width is unbounded (as in a drop-down).
    /// </summary>
    public class GalleryPanel : WrapPanel
    {
        private const double UnboundedRowWidth = 400;

        protected override Size MeasureOverride(Size constraint)
        {
            Gallery gallery = FindGallery();
            int maxItemsInRow = gallery == null ? 0 : gallery.MaxItemsInRow;
            double width = constraint.Width;
            if (maxItemsInRow > 0)
            {
                double widest = 0;
                foreach (UIElement child in InternalChildren)
                {
                    child.Measure(new Size(double.PositiveInfinity, double.PositiveInfinity));
                    widest = Math.Max(widest, child.DesiredSize.Width);
                }

                width = Math.Min(width, widest * maxItemsInRow);
            }
            else if (double.IsInfinity(width))
            {
                width = UnboundedRowWidth;
            }

            return base.MeasureOverride(new Size(width, constraint.Height));
        }

        private Gallery FindGallery()
        {
            DependencyObject parent = VisualTreeHelper.GetParent(this);
            while (parent != null && !(parent is Gallery))
            {
                parent = VisualTreeHelper.GetParent(parent);
            }

            return (Gallery)parent;
        }
    }
}
