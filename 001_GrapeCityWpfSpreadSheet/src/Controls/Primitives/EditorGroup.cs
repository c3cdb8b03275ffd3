/*
 * Lays out its children in one horizontal row. Measure gives each child the full available size,
 * sums the rounded-up widths and keeps the tallest height. Arrange places the other children from
 * the left in item order, and the right-aligned ones inward from the right edge, walking backwards
 * so they keep their order. Stretch children share the width left over equally, and each child is
 * placed vertically by its VerticalAlignment. Collapsed children take no space in arrange.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Markup;
using System.Windows.Media;

namespace GrapeCity.Wpf.SpreadSheet.Controls.Primitives
{
    /// <summary>
    /// A row of editor parts and buttons. Items flow from the left in item order; items whose
    /// HorizontalAlignment is Right are packed against the right edge, keeping their order.
    /// </summary>
    [ContentProperty("Items")]
    internal class EditorGroup : FrameworkElement
    {
        /// <summary>
        /// Made with this element as both visual and logical parent, so added children join both of
        /// its trees.
        /// </summary>
        private UIElementCollection _items;

        /// <summary>
        /// The child elements of the group; created on first use.
        /// </summary>
        public UIElementCollection Items
        {
            get
            {
                if (_items == null)
                {
                    _items = new UIElementCollection(this, this);
                }
                return _items;
            }
        }

        /// <summary>
        /// Every item is a visual child, in item order; WPF reads these to render and hit-test the
        /// children.
        /// </summary>
        protected override int VisualChildrenCount
        {
            get { return Items.Count; }
        }

        protected override Visual GetVisualChild(int index)
        {
            return Items[index];
        }

        protected override System.Collections.IEnumerator LogicalChildren
        {
            get { return Items.GetEnumerator(); }
        }

        protected override Size MeasureOverride(Size availableSize)
        {
            Size desired = new Size();
            foreach (UIElement child in Items)
            {
                // Each child is offered the full available size, not what is left. Widths are
                // rounded up the same way arrange rounds them.
                child.Measure(availableSize);
                desired.Width += Math.Ceiling(child.DesiredSize.Width);
                desired.Height = Math.Max(desired.Height, Math.Ceiling(child.DesiredSize.Height));
            }
            return desired;
        }

        protected override Size ArrangeOverride(Size finalSize)
        {
            // Stretch items share whatever width the other items leave over, on top of their own.
            double used = 0;
            int stretchCount = 0;
            foreach (UIElement child in Items)
            {
                if (child.Visibility == Visibility.Collapsed)
                {
                    continue;
                }
                used += Math.Ceiling(child.DesiredSize.Width);
                if (IsStretched(child))
                {
                    stretchCount++;
                }
            }
            // For example, 300 pixels with 220 desired by the visible items and two Stretch items
            // gives each of those 40 extra. When the items already overflow, extra is 0.
            double extra = stretchCount > 0 ? Math.Max(0, finalSize.Width - used) / stretchCount : 0;

            double left = 0;
            double right = finalSize.Width;
            for (int i = 0; i < Items.Count; i++)
            {
                UIElement child = Items[i];
                // Right-aligned items are skipped here and placed by the second loop.
                if (child.Visibility == Visibility.Collapsed || IsRightAligned(child))
                {
                    continue;
                }
                double width = Math.Ceiling(child.DesiredSize.Width) + (IsStretched(child) ? extra : 0);
                child.Arrange(new Rect(left, GetTop(child, finalSize.Height), width, GetHeight(child, finalSize.Height)));
                left += width;
            }
            // Walking backwards from the right edge keeps right-aligned items in item order: for
            // items A then B, B goes at the edge and A just left of it.
            for (int i = Items.Count - 1; i >= 0; i--)
            {
                UIElement child = Items[i];
                if (child.Visibility == Visibility.Collapsed || !IsRightAligned(child))
                {
                    continue;
                }
                double width = Math.Ceiling(child.DesiredSize.Width);
                right -= width;
                child.Arrange(new Rect(right, GetTop(child, finalSize.Height), width, GetHeight(child, finalSize.Height)));
            }
            return finalSize;
        }

        private static bool IsStretched(UIElement child)
        {
            FrameworkElement element = child as FrameworkElement;
            // Only a FrameworkElement has an alignment, so a plain UIElement is neither stretched
            // nor right-aligned.
            return element != null && element.HorizontalAlignment == HorizontalAlignment.Stretch;
        }

        private static bool IsRightAligned(UIElement child)
        {
            FrameworkElement element = child as FrameworkElement;
            return element != null && element.HorizontalAlignment == HorizontalAlignment.Right;
        }

        private static double GetHeight(UIElement child, double height)
        {
            FrameworkElement element = child as FrameworkElement;
            // A Stretch child fills the row height; any other keeps its desired height, capped at
            // the row height.
            if (element != null && element.VerticalAlignment == VerticalAlignment.Stretch)
            {
                return height;
            }
            return Math.Min(child.DesiredSize.Height, height);
        }

        private static double GetTop(UIElement child, double height)
        {
            FrameworkElement element = child as FrameworkElement;
            // A plain UIElement is centred.
            VerticalAlignment alignment = element != null ? element.VerticalAlignment : VerticalAlignment.Center;
            double childHeight = GetHeight(child, height);
            switch (alignment)
            {
                case VerticalAlignment.Top:
                case VerticalAlignment.Stretch:
                    return 0;
                case VerticalAlignment.Bottom:
                    return height - childHeight;
                default:
                    // Centre: a 16-pixel child in a 24-pixel row gets top 4.
                    return (height - childHeight) / 2;
            }
        }
    }
}
