/*
 * Handles drag-and-drop onto an ItemsControl: checks that dropped data fits the bound collection,
 * draws an insertion marker between item containers, auto-scrolls near the edges, and inserts or
 * reorders items on drop. UpdateAdorner and DoDrop both get their position from GetInsertionIndex,
 * which hit-tests through GetContainerAt, so the marker and the real insertion point agree.
 * Orientation, scroll viewer, scrolling panel and items host are looked up lazily and cached in
 * fields. A drop whose source is this same control moves existing items; any other drop inserts
 * them.
 */
using System;
using System.Collections;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;

namespace DevComponents.WPF.Controls
{
   public class ItemsControlDropHandler : DropHandler
   {
      private ScrollViewer _scrollViewer;
      private AutoScrollHelper _scrollViewManager;
      /// <summary>
      /// Minimum edge distance handed to the auto-scroll helper; DoScroll raises it to half the
      /// height of the container under the pointer when that is larger.
      /// </summary>
      protected int _MinScrollBuffer = 16;

      /// <summary>
      /// The cast throws InvalidCastException if the drop target is not an ItemsControl, so this
      /// handler must only be attached to one.
      /// </summary>
      private ItemsControl ItemsControl
      {
         get { return (ItemsControl) this.DropTarget; }
      }

      #region Public

      /// <summary>
      /// Stops any auto-scroll still running before the base completion logic, so scrolling does
      /// not carry on once the drag has ended.
      /// </summary>
      protected override void OnDragComplete()
      {
         if (this._scrollViewManager != null && this._scrollViewManager.IsScrolling)
            this._scrollViewManager.Stop();

         base.OnDragComplete();
      }

      #region Orientation

      /// <summary>
      /// -1 is not a defined Orientation value and marks "not computed yet"; the first read calls
      /// GetOrientation and caches the result, so a later change of panel orientation is not picked
      /// up.
      /// </summary>
      private Orientation _orientation = (Orientation) (-1);
      protected Orientation Orientation
      {
         get
         {
            if (this._orientation == (Orientation) (-1))
               this._orientation = this.GetOrientation();
            return this._orientation;
         }
      }

      #endregion

      /// <summary>
      /// InsertionAdorner is only a fallback for when the base class supplies no adorner.
      /// </summary>
      protected override IDragDropAdorner CreateAdorner()
      {
         var result = base.CreateAdorner();

         if (result == null)
            result = new InsertionAdorner(this.DropTarget, this.Orientation);

         return result;
      }

      /// <summary>
      /// The marker is hidden when the insertion point lies outside the visible scrolling panel
      /// along the stacking axis. For example, with a vertical panel 200 high, an insertion point
      /// at Y=230 sets the index to -1 and removes the adorner.
      /// </summary>
      protected override void UpdateAdorner(Point mousePosition)
      {
         Point insertionPosition;
         UIElement referenceContainer;
         int insertIndex = this.GetInsertionIndex(mousePosition, out insertionPosition, out referenceContainer);
         if (insertIndex >= 0)
         {
            var scrollingPanel = this.GetScrollingPanel();
            var pt = this.ItemsControl.TranslatePoint(insertionPosition, scrollingPanel);
            if (this.Orientation == Orientation.Vertical)
            {
               if (pt.Y >= 0 && pt.Y <= scrollingPanel.RenderSize.Height)
               {
                  // The marker spans the cross axis of the reference item, or the whole target
                  // when there is none.
                  this.DropAdorner.Width = (referenceContainer != null) ? referenceContainer.RenderSize.Width : this.DropTarget.RenderSize.Width;
               }
               else
               {
                  insertIndex = -1;
               }
            }
            else
            {
               if (pt.X >= 0 && pt.X <= scrollingPanel.RenderSize.Width)
               {
                  this.DropAdorner.Height = (referenceContainer != null) ? referenceContainer.RenderSize.Height : this.DropTarget.RenderSize.Height;
               }
               else
               {
                  insertIndex = -1;
               }
            }
         }

         if (insertIndex >= 0)
         {
            this.DropAdorner.SetPosition(insertionPosition);
         }
         else
         {
            this.RemoveAdorner();
         }
      }

      protected override void DoDrop(Point mousePosition)
      {
         var internalMove = false;
         // Dropping onto the drag source means reordering rather than copying in new items.
         if (this.ActiveDragHandler.DragSource == this.DropTarget)
            internalMove = true;

         // Dynamic so that IndexOf, Insert and RemoveAt bind at runtime to whichever collection
         // backs the control, the ItemsSource or the Items collection.
         dynamic collection = null;
         var itemsControl = (ItemsControl) this.DropTarget;
         if (itemsControl.ItemsSource != null)
            collection = itemsControl.ItemsSource;
         else
            collection = itemsControl.Items;

         var insertIndex = this.GetInsertionIndex(mousePosition);
         var data = this.Data;
         // A string is IEnumerable of chars, so it is excluded here and dropped as one item.
         var isList = this.Data is IEnumerable && !(this.Data is string);
         if (internalMove)
         {
            if (isList)
            {
               foreach (var item in (IEnumerable) this.Data)
               {
                  // Each following item targets the next slot, keeping the dragged items in their
                  // original order.
                  this.MoveItemWithin(collection, insertIndex++, item);
               }
            }
            else
            {
               this.MoveItemWithin(collection, insertIndex, data);
            }
         }
         else
         {
            if (!isList)
            {
               collection.Insert(insertIndex, data);
               // ContainerFromItem returns null while no container has been generated for the
               // item, so scrolling into view only happens when one exists.
               var container = itemsControl.ItemContainerGenerator.ContainerFromItem(this.Data) as FrameworkElement;
               if (container != null)
                  container.BringIntoView();
            }
            else
            {
               // For a multi-item drop only the last inserted item is scrolled into view.
               object lastDropped = null;
               foreach (var item in (IEnumerable) this.Data)
               {
                  collection.Insert(insertIndex++, item);
                  lastDropped = item;
               }
               if (lastDropped != null)
               {
                  var container = itemsControl.ItemContainerGenerator.ContainerFromItem(lastDropped) as FrameworkElement;
                  if (container != null)
                     container.BringIntoView();
               }
            }
         }
      }

      /// <summary>
      /// Rejects a missing target or missing data. With an ItemsSource, the source must be a list
      /// and every dropped item assignable to its member type; without one, any data is accepted.
      /// Finally, the pointer must lie inside the scrolling panel along the stacking axis.
      /// </summary>
      protected internal override bool CanDrop(Point mousePosition)
      {
         if (this.Data == null)
            return false;

         if (this.DropTarget == null)
            return false;

         // We can only drop on a IList source right now
         var sourceItemsList = ((ItemsControl) this.DropTarget).ItemsSource as IEnumerable;
         if (sourceItemsList != null)
         {
            var listType = sourceItemsList.GetType();
            if (!listType.IsList())
            {
               return false;
            }

            var itemType = listType.GetCollectionMemberType();
            var isList = this.Data is string ? null : this.Data as IEnumerable;
            if (isList != null)
            {
               foreach (var item in isList)
               {
                  if (!itemType.IsAssignableFrom(item.GetType()))
                  {
                     return false;
                  }
               }
            }
            else
            {
               if (!itemType.IsAssignableFrom(this.Data.GetType()))
               {
                  return false;
               }
            }
         }

         var scrollingPanel = this.GetScrollingPanel();
         var pt = this.ItemsControl.TranslatePoint(mousePosition, scrollingPanel);

         if (this.Orientation == Orientation.Vertical)
         {
            if (pt.Y >= 0 && pt.Y <= scrollingPanel.RenderSize.Height)
               return true;
         }
         else
         {
            if (pt.X >= 0 && pt.X <= scrollingPanel.RenderSize.Width)
               return true;
         }

         return false;
      }

      protected virtual int GetScrollTimerInterval(double distanceFromEdge, double maxDistance)
      {
         // Reduces to 300 * distanceFromEdge / maxDistance. For example, 8 of a maximum of 16
         // gives 150 ms, and 0 gives 0, which is clamped to 25.
         double delta = 300 * (1.0 - (maxDistance - distanceFromEdge) / maxDistance);
         return (int) Math.Max(delta, 25);
      }

      protected override bool DoScroll(Point mousePosition)
      {
         // The helper is created on first use; without a ScrollViewer no scrolling is possible and
         // false is returned.
         if (this._scrollViewManager == null)
         {
            var scrollViewer = this.GetScrollViewer();
            if (scrollViewer == null)
               return false;

            this._scrollViewManager = new AutoScrollHelper(scrollViewer, this.Orientation);
         }

         double minDistance = this._MinScrollBuffer;
         var container = this.GetContainerAt(mousePosition);
         if (container != null)
            minDistance = Math.Max(this._MinScrollBuffer, container.RenderSize.Height * 0.5);

         return this._scrollViewManager.DoScroll(mousePosition, minDistance);
      }

      #endregion


      private UIElement _scrollingPanel;

      /// <summary>
      /// Fallback chain: the ScrollContentPresenter inside the scroll viewer, then the items host,
      /// then the control itself. The result is cached and is never null for a non-null drop
      /// target.
      /// </summary>
      private UIElement GetScrollingPanel()
      {
         if (this._scrollingPanel != null)
            return this._scrollingPanel;

         var scrollViewer = this.GetScrollViewer();
         if (scrollViewer != null)
            this._scrollingPanel = scrollViewer.GetFirstDescendent<ScrollContentPresenter>(null);

         if (this._scrollingPanel == null)
            this._scrollingPanel = this.GetItemsHost();

         if (this._scrollingPanel == null)
            this._scrollingPanel = this.ItemsControl;

         return this._scrollingPanel;
      }

      /// <summary>
      /// Once a search fails this turns false, and later calls return null without searching again.
      /// </summary>
      private bool _tryFindScrollViewer = true;

      private ScrollViewer GetScrollViewer()
      {
         if (!this._tryFindScrollViewer)
            return null;

         if (this._scrollViewer != null)
            return this._scrollViewer;

         var itemsControl = this.ItemsControl;

         var itemsHost = this.GetItemsHost();
         if (itemsHost != null)
            this._scrollViewer = itemsHost.GetVisualParent<ScrollViewer>(null, true);

         this._tryFindScrollViewer = (this._scrollViewer != null);

         return this._scrollViewer;
      }

      private Panel _itemsHost;

      private Panel GetItemsHost()
      {
         // Only a non-null host is cached, so a failed lookup is retried on the next call.
         if (this._itemsHost == null)
            this._itemsHost = ItemsControlExtensions.GetItemsHost(this.ItemsControl);

         return this._itemsHost;
      }

      /// <summary>
      /// ColumnsPresenterPanel is treated as horizontal, and StackPanel and WrapPanel report their
      /// own orientation; anything else defaults to vertical.
      /// </summary>
      protected virtual Orientation GetOrientation()
      {
         var itemsHost = this.GetItemsHost();
         if (itemsHost != null)
         {
            if (itemsHost is ColumnsPresenterPanel)
               return Orientation.Horizontal;

            var stackPanel = itemsHost as StackPanel;
            if (stackPanel != null)
               return stackPanel.Orientation;

            var wrapPanel = itemsHost as WrapPanel;
            if (wrapPanel != null)
               return wrapPanel.Orientation;
         }

         return Orientation.Vertical;
      }

      protected virtual int GetInsertionIndex(Point position)
      {
         Point insertionPosition;
         UIElement referenceContainer;
         return this.GetInsertionIndex(position, out insertionPosition, out referenceContainer);
      }

      /// <summary>
      /// Returns the index of the item under the pointer, plus one when the pointer is past that
      /// item's midpoint, and outputs the marker position in ItemsControl coordinates. For example,
      /// on a vertical item at index 4 that is 30 high, a pointer at Y=20 inside it gives 20 &gt;
      /// 15, so the result is 5 with the marker on its bottom edge.
      /// </summary>
      protected int GetInsertionIndex(Point position, out Point insertionPosition, out UIElement referenceContainer)
      {
         var itemsControl = this.ItemsControl;
         var result = 0;

         // With an empty control the index is 0 and the marker sits 3 units in along the stacking
         // axis.
         if (itemsControl.Items.Count == 0)
         {
            referenceContainer = null;
            insertionPosition = new Point(0, 0);
            if (this.Orientation == Orientation.Vertical)
               insertionPosition.Y = 3;
            else
               insertionPosition.X = 3;

            return 0;
         }

         var container = this.GetContainerAt(position);
         if (container != null)
         {
            var index = itemsControl.ItemContainerGenerator.ItemFromContainer(container);
            // If the container yields no item, the result stays 0.
            if (index != null)
            {
               result = itemsControl.Items.IndexOf(index);
            }
         }
         else
         {
            // With no item under the pointer, the position is measured against the last item. If
            // that item has no generated container, the drop goes to the end at the raw pointer
            // position.
            result = itemsControl.Items.Count - 1;
            container = itemsControl.ItemContainerGenerator.ContainerFromIndex(result) as UIElement;
            if (container == null)
            {
               referenceContainer = null;
               insertionPosition = position;
               return itemsControl.Items.Count;
            }
         }

         var pt = this.DropTarget.TranslatePoint(position, container);
         double left = 0, top = 0;
         if (this.Orientation == Orientation.Horizontal)
         {
            if (pt.X > container.RenderSize.Width / 2.0)
            {
               left = container.RenderSize.Width;
               result++;
            }
         }
         else
         {
            if (pt.Y > container.RenderSize.Height / 2.0)
            {
               top = container.RenderSize.Height;
               result++;
            }
         }

         referenceContainer = container;
         // Translated into ItemsControl coordinates because UpdateAdorner positions the marker in
         // that space.
         insertionPosition = container.TranslatePoint(new Point(left, top), itemsControl);

         return result;
      }

      /// <summary>
      /// Hit-tests the drop target; on a miss it shifts the test point along the stacking axis and
      /// retries. It gives up when nothing at all is hit or the offset reaches 20.
      /// </summary>
      protected virtual UIElement GetContainerAt(Point position)
      {
         var pt = position;
         var offset = 0;
         UIElement container = null;

         while (container == null && Math.Abs(offset) < 20)
         {
            var element = VisualTreeHelper.HitTest(this.DropTarget, pt);
            if (element == null)
               break;

            if (element.VisualHit != null)
               container = this.ItemsControl.ContainerFromElement(element.VisualHit) as UIElement;

            if (container == null)
            {
               offset = -offset;
               if (offset >= 0)
                  offset++;

               if (this.Orientation == Orientation.Vertical)
                  pt.Y += offset;
               else
                  pt.X += offset;
            }
         }

         return container;
      }
      /// <summary>
      /// If the item is already at insertIndex, nothing changes. When it moves forward, the index
      /// is decreased because taking the item out first shifts later items down by one. For
      /// example, an item at 1 dropped at 4 ends at 3, just before the item that was at 4.
      /// </summary>
      private void MoveItemWithin(dynamic targetList, int insertIndex, dynamic data)
      {
         var currentIndex = targetList.IndexOf(data);
         if (currentIndex == insertIndex)
            return;

         if (currentIndex < insertIndex)
            insertIndex--;

         // A Move(int, int) method, such as the one on ObservableCollection, is used when present.
         // Otherwise the item is removed and inserted again.
         System.Reflection.MethodInfo moveMethod = (targetList.GetType().GetMethod("Move", System.Reflection.BindingFlags.Public | System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.NonPublic));
         if (moveMethod != null)
            moveMethod.Invoke(targetList, new object[] {currentIndex, insertIndex});
         else
         {
            targetList.RemoveAt(currentIndex);
            targetList.Insert(insertIndex, data);
         }
      }
   }
}
