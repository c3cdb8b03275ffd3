/*
 * Measures and arranges only the containers that Host's ItemContainerManager lists as visible,
 * stacking them top to bottom at full width. Hidden containers get a zero size and a zero
 * rectangle, so they take no space. Both passes return early when the panel has no Host.
 */
using System.Linq;
using System.Windows;

namespace DevComponents.WPF.Controls
{
    /// <summary>
    /// Items panel of a tree node: stacks the node's visible child nodes; hidden ones get no space.
    /// Which children are visible is decided by the tree's AdvTreeItemContainerManager.
    /// </summary>
    public class AdvTreeNodePanel : ItemsControlPanel
    {
        protected override Size MeasureOverride(Size availableSize)
        {
            Size size = new Size();
            if (Host == null)
                return size;
            // Children get the panel's width but unlimited height, so each reports its natural
            // height. The panel's width is the widest child and its height the sum of the
            // children's heights.
            Size childConstraint = new Size(availableSize.Width, double.PositiveInfinity);
            foreach (FrameworkElement child in Host.ItemContainerManager.VisibleContainers.ToList())
            {
                child.Measure(childConstraint);
                size.Width = System.Math.Max(size.Width, child.DesiredSize.Width);
                size.Height += child.DesiredSize.Height;
            }
            foreach (FrameworkElement child in Host.ItemContainerManager.HiddenContainers.ToList())
                child.Measure(new Size());
            return size;
        }

        protected override Size ArrangeOverride(Size finalSize)
        {
            if (Host == null)
                return finalSize;
            Rect childRect = new Rect(0, 0, finalSize.Width, 0);
            foreach (FrameworkElement child in Host.ItemContainerManager.VisibleContainers.ToList())
            {
                // Arrange reuses heights from the measure pass, so each child starts where the
                // previous one ended. For example, heights of 20 and 30 give tops of 0 and 20.
                childRect.Height = child.DesiredSize.Height;
                child.Arrange(childRect);
                childRect.Y += childRect.Height;
            }
            Rect hidden = new Rect();
            foreach (FrameworkElement child in Host.ItemContainerManager.HiddenContainers.ToList())
                child.Arrange(hidden);
            return finalSize;
        }
    }
}
