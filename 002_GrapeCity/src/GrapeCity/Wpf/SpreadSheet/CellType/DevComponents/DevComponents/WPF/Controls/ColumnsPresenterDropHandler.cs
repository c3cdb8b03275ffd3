/*
 * Accepts a drop of a ColumnDefinition only from the same ColumnsPresenter that started the drag,
 * so header columns can be reordered within one presenter. Drops are limited to the header band,
 * and the drop adorner is sized to the header height. The marker is left in place or hidden around
 * locked columns, and the owner's ScrollViewer scrolls when the mouse nears either side.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Threading;

namespace DevComponents.WPF.Controls
{
    /// <summary>
    /// Provides drag-drop handling for a ColumnsPresenter's header columns.
    /// </summary>
    internal class ColumnsPresenterDropHandler : ItemsControlDropHandler
    {
        private ColumnsPresenter ColumnsPresenter
        {
            get { return (ColumnsPresenter) DropTarget; }
        }

        protected internal override bool CanDrop(Point mousePosition)
        {
            // The check is on the exact type, so a subclass of ColumnDefinition is rejected too.
            if (Data == null || Data.GetType() != typeof(ColumnDefinition))
                return false;
            if (DropTarget != ActiveDragHandler.DragSource)
                return false;

            // Y must lie strictly between 0 and HeaderHeight.
            bool canDrop = mousePosition.Y < ColumnsPresenter.HeaderHeight && mousePosition.Y > 0;
            return canDrop;
        }

        protected override IDragDropAdorner CreateAdorner()
        {
            IDragDropAdorner adorner = base.CreateAdorner();
            adorner.Height = ColumnsPresenter.HeaderHeight;
            return adorner;
        }

        protected override void UpdateAdorner(Point mousePosition)
        {
            Point dropLocation;
            UIElement element;
            int index = GetInsertionIndex(mousePosition, out dropLocation, out element);
            ColumnPresenter container = (ColumnPresenter)element;

            // Over a locked column the adorner stays where it was last placed.
            if (container.ColumnDefinition.IsLocked) return;

            if (dropLocation.X >= 0 && dropLocation.X <= ColumnsPresenter.ActualWidth && index >= 0 && !container.ColumnDefinition.IsLocked)
                DropAdorner.SetPosition(dropLocation);
            else
                RemoveAdorner();
        }

        protected override bool DoScroll(Point mousePosition)
        { 
            ScrollViewer scrollViewer = ColumnsPresenter.Owner.ScrollViewer;
            if (scrollViewer == null) return false;

            bool scrolled = false;

            // The edge bands are 25 units wide, and each call moves 10 units. For example, with a
            // width of 300, an X of 280 scrolls right by 10.
            if (mousePosition.X > DropTarget.RenderSize.Width - 25)
            {
                scrollViewer.ScrollToHorizontalOffset(scrollViewer.HorizontalOffset + 10);
                scrolled = true;
            }
            else if (mousePosition.X < 25)
            {
                scrollViewer.ScrollToHorizontalOffset(scrollViewer.HorizontalOffset - 10);
                scrolled = true;
            }

            if (scrolled)
                DispatcherHelper.WaitForPriority(DispatcherPriority.Render);

            return scrolled;
        }
    }
}
