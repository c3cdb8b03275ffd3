using System;
using System.ComponentModel;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Threading;

namespace DevComponents.WPF.Controls
{
    /// <summary>
    /// Manages item container creation, removal, etc. for an AdvGrid control.
    /// </summary>
    public class AdvGridItemContainerManager : TabularControlItemContainerManager
    {

        #region Private variables

        // True if we're updating layout, false otherwise
        private bool _isUpdatingLayout;

        // This class updates dependency properties on the container
        // that could trigger a property change callback which could
        // result in recreating containers, even initial ones.
        private StoredContainerValues _storedContainerValues = new StoredContainerValues();

        #endregion

        /// <summary>
        /// Creates a new instance of the container manager.
        /// </summary>
        /// <param name="grid">The AdvGrid for which it is managing containers.</param>
        public AdvGridItemContainerManager(AdvGrid grid)
            : base(grid)
        {
        }

        /// <summary>
        /// Called when a container is virtualized.
        /// </summary>
        /// <param name="e">Event information.</param>
        protected override void OnContainerVirtualizing(ItemContainerEventArgs e)
        {
            base.OnContainerVirtualizing(e);

            // Store off the height before the container is virtualized.
            if (!e.Handled)
            {
                // Only Height is kept, so a row height set by dragging its header comes back when
                // the item is realized again. Nothing is stored once the base call has marked the
                // event handled.
                _storedContainerValues.StoreValues(e.Item, e.Container, new DependencyProperty[] { FrameworkElement.HeightProperty });
            }
        }

        /// <summary>
        /// Called when a container is generated.
        /// </summary>
        /// <param name="e">Event information.</param>
        protected override void OnContainerGenerated(ItemContainerEventArgs e)
        {
            // Restore the values stored when the container was virtualized.
            _storedContainerValues.RestoreValues(e.Item, e.Container);

            // Values go back onto the container before the base call, so anything the base raises
            // already sees the restored height.
            base.OnContainerGenerated(e);
        }

        /// <summary>
        /// Called when a container had previously been virtualized, but now
        /// is being reused, not recreated.
        /// </summary>
        /// <param name="e">Event information.</param>
        protected override void OnContainerRecycled(ItemContainerEventArgs e)
        {
            // Restore the values stored when the container was virtualized.
            _storedContainerValues.RestoreValues(e.Item, e.Container);

            base.OnContainerRecycled(e);
        }

        /// <summary>
        /// Gets value indicating whether the layout update is in progress.
        /// </summary>
        protected override bool UpdatingLayout => _isUpdatingLayout;

        /// <summary>
        /// Updates the layout of the attached panel.
        /// </summary>
        /// <param name="availableHeightChange">Height for arrangement that is changing.</param>
        public override void UpdateLayout(double availableHeightChange = 0)
        {
            // Calls made while a layout pass is running return at once, for example calls from
            // property callbacks fired while containers are realized. Nothing happens until a
            // panel is attached.
            if (_isUpdatingLayout || Panel == null)
                return;

            ScrollViewer scrollViewer = ScrollViewer;

            _isUpdatingLayout = true;

            double hostHeight;
            double desiredHeight = 0;

            if (scrollViewer != null && scrollViewer.CanContentScroll)
            {
                // Starts at the full item count, and GetDisplayHeight takes one off for each
                // pinned row. Only the non-virtualizing path replaces it with a counted value.
                int itemsInViewporttmp = ItemCount;
                double availableHeight = GetDisplayHeight(ref itemsInViewporttmp);

                if (this.IsVirtualizing)
                {
                    // Virtualize from the scroll view.
                    desiredHeight = CalculateLayoutFromScrollViewer(scrollViewer.VerticalOffset, availableHeight, availableHeightChange, out hostHeight);
                }
                else
                {
                    // Calculate from zero.
                    desiredHeight = CalculateLayoutFromScratch(scrollViewer.VerticalOffset, availableHeight, out hostHeight, out itemsInViewporttmp);
                }
                OnLayoutUpdated(desiredHeight, itemsInViewporttmp, hostHeight);
            }
            else
            {
                // Without item-based scrolling there is no virtualization, and every item gets a
                // container.
                for (int i = 0; i < ItemCount; i++)
                    ContainerFromIndex(i, true);

                SetVisibleRange(0, ItemCount - 1);
            }

            _isUpdatingLayout = false;
        }

        /// <summary>
        /// Handles changes to the Items collection.
        /// </summary>
        /// <param name="sender">Sender object.</param>
        /// <param name="e">Event information.</param>
        protected override void HandleItemsChanged(object sender, System.Collections.Specialized.NotifyCollectionChangedEventArgs e)
        {
            base.HandleItemsChanged(sender, e);
            // The layout is rerun later at ContextIdle priority rather than inside the collection
            // change notification.
            ScheduleUpdateLayout(DispatcherPriority.ContextIdle);
        }

        /// <summary>
        /// Gets the display height for the grid.
        /// </summary>
        /// <param name="items">Items in the viewport.</param>
        /// <returns></returns>
        private double GetDisplayHeight(ref int items)
        {
            double availableHeight = GetAvailableHeight();
            // In the designer an unbounded height is replaced by a fixed 200, and pinned rows are
            // not subtracted from it.
            if (double.IsInfinity(availableHeight) &&
                DesignerProperties.GetIsInDesignMode(Panel))
            {
                return 200;
            }

            foreach (AdvRowControl row in RealizedContainers.Cast<AdvRowControl>().Where(a => a.Pin != RowPin.None))
            {
                availableHeight -= row.ActualHeight;
                items--;   // Reduce our virtualizing items.
            }

            if (TopPinnedRowsSeparator != null)
            {
                // Separators count with their vertical margins; one that is 1 high with margins of
                // 2 and 2 takes 5 pixels.
                availableHeight -= TopPinnedRowsSeparator.ActualHeight + TopPinnedRowsSeparator.Margin.Top + TopPinnedRowsSeparator.Margin.Bottom;
            }

            if (BottomPinnedRowsSeparator != null)
            {
                availableHeight -= BottomPinnedRowsSeparator.ActualHeight + BottomPinnedRowsSeparator.Margin.Top + BottomPinnedRowsSeparator.Margin.Bottom;
            }

            return availableHeight;
        }

        /// <summary>
        /// Calculates the layout of the panel without a scroll viewer which requires
        /// us to start the layout from zero each time it is updated and recalculate the number
        /// of items displayed.
        /// </summary>
        /// <param name="startHeight">Offset in pixels from the top at which layout should start.</param>
        /// <param name="availableHeight">Amount of space available for layout.</param>
        /// <param name="hostHeight">Calculated host height.</param>
        /// <param name="items">Number of rows available in the viewport.</param>
        /// <returns></returns>
        private double CalculateLayoutFromScratch(double startHeight, double availableHeight, out double hostHeight, out int items)
        {
            // startHeight is measured in rows. hostHeight ends zero or negative: the pixel offset
            // of rows scrolled above the top. Every item is measured on each call.
            hostHeight = 0;
            items = 0;
            double remainingHeight = availableHeight;

            int rowIndex = -1;

            int alternationCount = ((AdvGrid)HostContainer).AlternationCount;
            int alternationIndex = 0;

            bool scrollByItem = ScrollByItem;
            double desiredHeight = 0;
            double measuredHeight = 0;
            while (rowIndex < ItemCount - 1)
            {
                ++rowIndex;

                double rowHeight;
                AdvGridRow row = GetGridRow(rowIndex, out rowHeight);

                // Collapsed and pinned rows take no part in counting, alternation or height here.
                if (row.Visibility == Visibility.Collapsed || row.Pin != RowPin.None)
                    continue;

                if (alternationCount > 1)
                {
                    row.AlternationIndex = alternationIndex++;
                    if (alternationIndex >= alternationCount)
                        alternationIndex = 0;
                }

                items++;
                measuredHeight += rowHeight;

                if (items <= startHeight)
                {
                    // This row is above the visible area, so we only need its height
                    hostHeight -= rowHeight;
                }
                else if (remainingHeight > 0)
                {
                    // This is the fraction of the row below the top edge. With startHeight 2.5 the
                    // third row gives 0.5, so half its height goes into hostHeight and half into
                    // the visible space.
                    double clipPortion = Math.Min(1, items - startHeight);

                    remainingHeight -= clipPortion * rowHeight;
                    hostHeight -= rowHeight * (1.0 - clipPortion);

                    desiredHeight += clipPortion;

                    // A row running past the bottom counts only in part. With 10 pixels left and a
                    // 30-pixel row, 20 pixels are over, so 20/30 of a row comes off.
                    if (remainingHeight < 0)
                        desiredHeight -= (clipPortion * -remainingHeight) / rowHeight;
                }
            }

            SetVisibleRange(0, ItemCount - 1);

            if (scrollByItem || items == 0)
                return desiredHeight;

            // This is the viewport size in rows, taken from the average row height. 300 available
            // over 100 rows measuring 2000 gives 300 / 20 = 15. With no counted rows the counted
            // height above is returned instead.
            return availableHeight / (measuredHeight / items);
        }

        /// <summary>
        /// This calculates the layout of the items in the panel.  Since we have
        /// a working scrollviewer, it is done relative to the scrollviewer.
        /// </summary>
        /// <param name="startHeight">Start height.</param>
        /// <param name="availableHeight">Available height.</param>
        /// <param name="availableHeightChange">Change in the arrange height for which we need to lay out additional elements.</param>
        /// <param name="hostHeight">Host height.</param>
        /// <returns></returns>
        private double CalculateLayoutFromScrollViewer(double startHeight, double availableHeight, double availableHeightChange, out double hostHeight)
        {
            // The offset is in rows; 3.25 means row 3 is first, with a quarter of it scrolled out.
            int firstRowIndex = (int)Math.Floor(startHeight);
            double layoutHeight;
            int rowIndex;
            double desiredHeight;
            int i;
            int end;

            // When scrolling up, the containers at the bottom of the previously
            // visible range are handled here.
            if ((firstRowIndex < FirstVisibleIndex) && availableHeightChange == 0)
            {
                // Scrolling up from first 10 and last 20 to a new first of 7 visits 20, 19 and 18,
                // never below the old first index. Both branches run only while the viewport
                // height is unchanged.
                for (i = LastVisibleIndex; (i > (LastVisibleIndex - (FirstVisibleIndex - firstRowIndex))) && (i >= FirstVisibleIndex); i--)
                    Virtualize(i, true);
            }
            // When scrolling down, the containers at the top of the previously
            // visible range are handled here.
            else if ((firstRowIndex > FirstVisibleIndex) && (availableHeightChange == 0))
            {
                // Scrolling down from first 10 to 13 visits 10, 11 and 12, never past the old last
                // index.
                for (end = FirstVisibleIndex; (end < firstRowIndex) && (end <= LastVisibleIndex); end++)
                    Virtualize(end, true);
            }

            hostHeight = 0;

            // Starts at minus the hidden fraction, e.g. -0.25 for offset 3.25, so the first row
            // adds only 0.75.
            layoutHeight = (firstRowIndex - startHeight);
            rowIndex = firstRowIndex - 1;

            desiredHeight = availableHeight;

            int alternationCount = ((AdvGrid)HostContainer).AlternationCount;
            int alternationIndex = 0;

            // Alternation follows the first row's item index instead of restarting at the viewport
            // top. With a count of 0 or 1 every row gets index 0.
            if (alternationCount > 1)
                alternationIndex = firstRowIndex % alternationCount;

            // Here desiredHeight holds the remaining pixels, while layoutHeight counts rows.
            while (desiredHeight > 0 && rowIndex < (ItemCount - 1))
            {
                rowIndex++;

                double rowHeight;
                AdvGridRow row = GetGridRow(rowIndex, out rowHeight);

                if (row.Pin != RowPin.None)
                    continue;

                if (row.Visibility != Visibility.Collapsed)
                {
                    row.AlternationIndex = alternationIndex++;

                    if (alternationIndex >= alternationCount)
                        alternationIndex = 0;
                }
                // A collapsed row measures zero high, so it still adds a whole row here but uses
                // no pixels.
                layoutHeight++;
                if (rowIndex == firstRowIndex)
                {
                    // This is the negative pixel offset of the first row. A row 20 high at offset
                    // 3.25 gives -5, leaving 15 visible pixels to take from the space.
                    hostHeight = rowHeight*(firstRowIndex - startHeight);
                    desiredHeight -= (rowHeight + hostHeight);
                }
                else
                {
                    desiredHeight -= rowHeight;
                }

                // A last row that is 20 high and runs 8 pixels past the bottom counts as 0.6.
                if (desiredHeight < 0)
                    layoutHeight -= (-desiredHeight / rowHeight);
            }

            // If the first index is past the last item, the loop never runs and the range ends one
            // before it.
            SetVisibleRange(firstRowIndex, rowIndex);
            return layoutHeight;
        }
        /// <summary>
        /// Gets the size of a row.
        /// </summary>
        /// <param name="index">Row index for which we are sizing.</param>
        /// <param name="size">On exit contains the total height of the control.</param>
        /// <returns></returns>
        private AdvGridRow GetGridRow(int index, out double size)
        {
            bool _isNewItem;
            // Every container must be an AdvGridRow for this cast. When virtualizing finds no
            // container, a recycled one is tried, then ContainerFromIndex with true.
            AdvGridRow g = (AdvGridRow)ContainerFromIndex(index, !IsVirtualizing, out _isNewItem);
            if (IsVirtualizing && g == null)
                g = (AdvGridRow)GetRecycledContainer(index);
            if (g == null)
                g = (AdvGridRow)ContainerFromIndex(index, true);

            // An unbounded measure gives the row's natural height including margins, or the
            // explicit Height set by a drag or a restore.
            g.Measure(new Size(Double.PositiveInfinity, Double.PositiveInfinity));
            size = g.DesiredSize.Height;
            return g;
        }
    }
}
