/*
 * Panel that lays out the tree's realized containers. Without column definitions, it stacks the
 * visible containers top to bottom at their desired heights, shifted by the horizontal and
 * vertical offsets, and gives hidden containers zero-width slots. It clips to its layout slot
 * widened by its horizontal margins. It scrolls nested column sets into view by offsetting from
 * where their ColumnsPresenter sits in the tree.
 */
using System.Linq;
using System.Windows.Controls;
using System.Windows.Media;

namespace DevComponents.WPF.Controls
{
    using System.ComponentModel;
    using System.Windows;

    [DesignTimeVisible(false)]
    public class VirtualizingTreePanel : AdvTabularControlPanel
    {
        protected override Size ArrangeOverride(Size finalSize)
        {
            // With column definitions present, the base tabular layout is used instead.
            if (this.ColumnDefinitions is not null)
                return base.ArrangeOverride(finalSize);

            // With a HorizontalOffset of 30, every row is placed at X -30 at the full width. Each
            // row's Y is the previous row's Y plus that row's desired height.
            var childRect = new Rect(-this.HorizontalOffset, this.LayoutVerticalOffset, finalSize.Width, 0.0);
            foreach (var node in this.Host.ItemContainerManager.VisibleContainers.Cast<FrameworkElement>())
            {
                childRect.Height = node.DesiredSize.Height;
                node.Arrange(childRect);
                childRect.Y += childRect.Height;
            }

            // Hidden containers get zero width at the position after the last row, keeping the
            // last row's height (0 if no rows), so they take no visible space.
            childRect.Width = 0.0;
            foreach (var child in this.Host.ItemContainerManager.HiddenContainers.Cast<FrameworkElement>())
                child.Arrange(childRect);
            
            return finalSize;
        }

        protected override Geometry GetLayoutClip(Size layoutSlotSize)
        {
            var layoutclip = new Rect(layoutSlotSize);
            var margin = this.Margin;
            // The clip extends left by margin.Left and widens by both horizontal margins, so
            // content can draw into the margin area; the vertical bounds are unchanged.
            layoutclip.X = -margin.Left;
            layoutclip.Width += margin.Left + margin.Right;
        
            return new RectangleGeometry { Rect = layoutclip };
        }

        // Overridden for Scroll\Column
        protected internal override double BringIntoView(ColumnDefinition column)
        {
            var tree = (AdvTree) this.Host;
            // Columns that belong to the tree itself use the base behaviour. Pinned nested columns
            // never scroll and return 0.
            if (column.ParentCollection == tree.ColumnDefinitions)
                return base.BringIntoView(column);

            if (column.Pin != ColumnPin.NotPinned)
                return 0;

            ScrollViewer host = ((AdvTabularControl) this.Host).ScrollViewer;
            if (host is null)
                host = this.ScrollOwner;

            if (host is null)
                return 0;

            var translateX = 0.0;
            // Finds the ColumnsPresenter that shows this column's collection and converts the tree
            // origin into its coordinates. That X is subtracted from the current offset; if no
            // presenter is found, translateX stays 0.
            var columnOwner = tree.GetFirstDescendent<ColumnsPresenter>(colHead => colHead.ColumnDefinitions == column.ParentCollection);
            if (columnOwner is not null)
            {
                var leftmost = tree.TranslatePoint(new Point(0.0, 0.0), columnOwner);
                translateX = leftmost.X;

                translateX = host.HorizontalOffset - translateX;
            }

            return this.ScrollColumnIntoView(column, translateX, host);
        }
    }
}
