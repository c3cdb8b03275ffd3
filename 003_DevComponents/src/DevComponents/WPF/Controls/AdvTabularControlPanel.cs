/*
 * Lays out the rows of an AdvTabularControl and does its scrolling by implementing IScrollInfo.
 * Top pinned rows are stacked from the top and bottom pinned rows from the bottom, each with an
 * optional separator, and the scrolling rows run between them and are clipped where they pass
 * under a pinned block. Vertical extent, viewport and layout offset come from the
 * TabularControlItemContainerManager's LayoutUpdated event. Horizontal extent and viewport are
 * worked out from the host's column definitions, and they are recalculated whenever columns, pins,
 * widths or the scroll owner's width change. Every change to an extent, viewport or offset goes
 * through a 0.01 tolerance test, clamps the current offset and then notifies the ScrollOwner.
 */
using System;
using System.Collections.Specialized;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Media;

namespace DevComponents.WPF.Controls
{
    /// <summary>
    /// Represents base arrange panel for the <see cref="T:DevComponents.WPF.Controls.AdvTabularControl"/>.
    /// </summary>
    [System.ComponentModel.DesignTimeVisible(false)]
    public abstract partial class AdvTabularControlPanel : ItemsControlPanel, IScrollInfo
    {
        #region Private Variables
        /// <summary>
        /// Vertical shift added to the scrolling rows in ArrangeOverride, after the top pinned
        /// block; it is copied from the container manager's LayoutUpdated event.
        /// </summary>
        private double m_LayoutVerticalOffset;
        /// <summary>
        /// True only while SetHorizontalScrollDataFromColumns runs;
        /// DefinitionCollection_DefinitionUpdated ignores column state events during that window,
        /// so star-width resolution inside the computation does not start a nested recomputation.
        /// </summary>
        private bool m_Free;
        /// <summary>
        /// Last size handed to MeasureOverride; either dimension may be infinite.
        /// </summary>
        private double _actualHeight;
        private double _actualWidth;
        private ScrollViewer m_ScrollViewer;
        private bool m_CanVerticallyScroll;
        private bool m_CanHorizontallyScroll;
        /// <summary>
        /// Horizontal scroll values are pixels built from column widths; vertical values act as row
        /// counts, since BringIntoView compares them with row indices and LineDown moves by 1.
        /// </summary>
        private double m_HorizontalOffset;
        private double m_VerticalOffset;
        private double m_ExtentHeight;
        private double m_ExtentWidth;
        private double m_ViewportHeight;
        private double m_ViewportWidth;
        #endregion

        #region i.Internal Properties
        /// <summary>
        /// Gets or sets the vertical offset used during layout and helps when virtualization is on.
        /// </summary>
        protected double LayoutVerticalOffset
        {
            get { return m_LayoutVerticalOffset; }
            set { m_LayoutVerticalOffset = value; }
        }

        /// <summary>
        /// Gets reference to the <see cref="T:DevComponents.WPF.Controls.ColumnDefinitionCollection"/> object that is used with this panel.
        /// </summary>
        protected ColumnDefinitionCollection ColumnDefinitions
        {
            // Null when the host is not an AdvTabularControl; callers check for null before using
            // the collection.
            get
            {
                AdvTabularControl control = Host as AdvTabularControl;
                if (control != null)
                    return control.ColumnDefinitions;
                return null;
            }
        }
        internal ScrollMode HostScrollMode
        {
            // Falls back to Normal when no AdvTabularControl hosts the panel, so vertical offsets
            // stay unrounded and horizontal line scrolling uses the fixed step.
            get
            {
                AdvTabularControl control = Host as AdvTabularControl;
                if (control != null)
                    return control.ScrollMode;
                return ScrollMode.Normal;
            }
        }
        /// <summary>
        /// Recomputes horizontal extent and viewport from the columns using the width recorded by
        /// the last measure; reset is passed on to star-width resolution.
        /// </summary>
        internal void RefreshHorizontalScroll(bool reset)
        {
            SetHorizontalScrollDataFromColumns(reset);
        }
        /// <summary>
        /// Set at the start of every measure; GetMaximumAvailableHeight uses it only when it is
        /// positive and finite.
        /// </summary>
        internal double AvailableHeight
        {
            get { return _actualHeight; }
            set { _actualHeight = value; }
        }

        internal double AvailableWidth
        {
            get { return _actualWidth; }
            set { _actualWidth = value; }
        }
        #endregion

        #region Events Handlers

        protected override void OnInitialized(EventArgs args)
        {
            base.OnInitialized(args);

            if (Host != null)
            {
                // The manager's LayoutUpdated event is what feeds vertical viewport, extent and
                // layout offset into this panel.
                TabularControlItemContainerManager manager = Host.ItemContainerManager as TabularControlItemContainerManager;
                if (manager != null)
                    manager.LayoutUpdated += ItemContainerManager_UpdateViewportSize;

                AdvTabularControl control = Host as AdvTabularControl;
                if (control != null)
                {
                    // Keeps the column listeners in step when the host's collection is replaced.
                    control.ColumnDefinitionsChanged += Control_ColumnDefinitionsChanged;
                    // if control already has it defined
                    if (control.ColumnDefinitions != null)
                    {
                        // Hooks a collection that was set before this panel initialized, because
                        // ColumnDefinitionsChanged will not fire for it.
                        UpdateColumnDefinitionListener(null, control.ColumnDefinitions);
                        // Queued on the dispatcher instead of run now, so the first horizontal
                        // calculation, with reset true, runs after initialization returns.
                        this.Dispatcher.BeginInvoke(new Action<bool>(SetHorizontalScrollDataFromColumns), true);
                    }
                }

                // Column pin changes are caught as routed events on the host and lead to a
                // horizontal recalculation in OnPinChanged.
                control.AddHandler(ColumnPresenter.PinChangedEvent, new RoutedEventHandler(OnPinChanged));
            }
            // Row pin changes from AdvRowControl only request a new measure, because pinned and
            // scrolling rows are measured as separate groups from the manager's lists.
            base.AddHandler(AdvRowControl.PinChangedEvent, new RoutedEventHandler(OnItemPinChanged));
            // The handler removes itself, so the Loaded work runs once.
            this.Loaded += ItemsControlPanel_Loaded;
        }
        protected override Size MeasureOverride(Size availableSize)
        {
            // Recorded for ArrangeOverride and the horizontal scroll math, which use it outside
            // this call.
            AvailableHeight = availableSize.Height;
            AvailableWidth = availableSize.Width;
            TabularControlItemContainerManager manager = (TabularControlItemContainerManager)Host.ItemContainerManager;
            ColumnDefinitionCollection columns = this.ColumnDefinitions;
            // With no children yet, the manager is updated with 0 and the column visibility and
            // horizontal scroll data are refreshed before any rows are measured.
            if (Children.Count == 0)
            {
                manager.UpdateLayout(0);
                UpdateColumnsVisibility();
                SetHorizontalScrollDataFromColumns(false);
            }
            // Each row is measured with unlimited width and height, so its desired size is its
            // natural size; the panel clips and scrolls rows instead of constraining them.
            Size infiniteHeight = new Size(double.PositiveInfinity, double.PositiveInfinity);

            double width = 0;
            double height = 0;

            // Paired with FlushPendingNotifications below, so all row measures happen between the
            // two calls on the column collection.
            if (columns != null)
                columns.ClearPendingLayout();
            // Width is that of the widest row; height sums the pinned rows, both separators and
            // the visible rows. Example: one top and one bottom pinned row of 30, two separators
            // of 2 and three rows of 25 give 139.
            foreach (AdvRowControl row in manager.TopPinnedContainers)
            {
                row.Measure(infiniteHeight);
                width = Math.Max(width, row.DesiredSize.Width);
                height += row.DesiredSize.Height;
            }
            foreach (AdvRowControl row in manager.BottomPinnedContainers)
            {
                row.Measure(infiniteHeight);
                width = Math.Max(width, row.DesiredSize.Width);
                height += row.DesiredSize.Height;
            }

            if (manager.TopPinnedRowsSeparator != null)
            {
                manager.TopPinnedRowsSeparator.Measure(infiniteHeight);
                height += manager.TopPinnedRowsSeparator.DesiredSize.Height;
            }
            if (manager.BottomPinnedRowsSeparator != null)
            {
                manager.BottomPinnedRowsSeparator.Measure(infiniteHeight);
                height += manager.BottomPinnedRowsSeparator.DesiredSize.Height;
            }

            foreach (FrameworkElement element in Host.ItemContainerManager.VisibleContainers)
            {
                element.Measure(infiniteHeight);
                width = Math.Max(width, element.DesiredSize.Width);
                height += element.DesiredSize.Height;
            }

            if (columns != null)
                columns.FlushPendingNotifications();
            else
            {
                // Without columns, the widest row becomes the horizontal extent and the measured
                // width the viewport; an infinite width is never stored as the viewport.
                UpdateExtentWidth(width);
                if (!double.IsInfinity(availableSize.Width))
                    UpdateViewportWidth(availableSize.Width);
            }

            return new Size(width, height);
        }

        protected override Size ArrangeOverride(Size finalSize)
        {
            // Stays 0 unless a bottom pinned row exists; the bottom clipping test below compares
            // against it.
            double availableHeight = 0;
            TabularControlItemContainerManager manager = (TabularControlItemContainerManager)Host.ItemContainerManager;
            // Every element gets the full final width; only Y and Height change from element to
            // element.
            Rect arrangeRect = new Rect(0, 0, finalSize.Width, 0);

            // arrange the bottom pins, we have to do it first so we could correctly measure available height
            foreach (AdvRowControl row in manager.BottomPinnedContainers)
            {
                // Y is still 0 only before the first bottom row is placed, so the available height
                // is fetched once and used as the bottom edge.
                if (arrangeRect.Y == 0)
                {
                    availableHeight = GetMaximumAvailableHeight();
                    arrangeRect.Y = availableHeight;
                }
                arrangeRect.Height = row.DesiredSize.Height;
                // Bottom rows stack upward, each one's top being the previous top minus its
                // height. Example: available height 400 and two rows of 30 place them at 370 and
                // 340.
                arrangeRect.Y -= arrangeRect.Height;
                row.Arrange(arrangeRect);
            }

            // The separator sits directly above the bottom pinned block.
            if (manager.BottomPinnedRowsSeparator != null)
            {
                arrangeRect.Height = manager.BottomPinnedRowsSeparator.DesiredSize.Height;
                arrangeRect.Y -= arrangeRect.Height;
                manager.BottomPinnedRowsSeparator.Arrange(arrangeRect);
            }
            // Top edge of the bottom pinned block; scrolling rows that reach past it are clipped.
            double bottomPinnedTop = arrangeRect.Y;

            // Do yet another pass for the top items...
            arrangeRect.Y = 0;
            // Top pinned rows stack downward from 0, followed by their separator.
            foreach (AdvRowControl row in manager.TopPinnedContainers)
            {
                arrangeRect.Height = row.DesiredSize.Height;
                row.Arrange(arrangeRect);
                arrangeRect.Y += arrangeRect.Height;
            }

            if (manager.TopPinnedRowsSeparator != null)
            {
                arrangeRect.Height = manager.TopPinnedRowsSeparator.DesiredSize.Height;
                manager.TopPinnedRowsSeparator.Arrange(arrangeRect);
                arrangeRect.Y += arrangeRect.Height;
            }
            // Bottom edge of the top pinned block; the scrolling rows start here, shifted by
            // LayoutVerticalOffset.
            double topPinnedBottom = arrangeRect.Y;
            arrangeRect.Y += LayoutVerticalOffset;

            foreach (AdvRowControl element in manager.VisibleContainers)
            {
                arrangeRect.Height = element.DesiredSize.Height;
                // A scrolling row starting above the top pinned block's bottom edge is clipped to
                // its part below that edge. Example: topPinnedBottom 40, row at Y 30 with height
                // 25 gives a clip from 10 with height 15.
                if (topPinnedBottom > 0 && arrangeRect.Y < topPinnedBottom)
                {
                    element.Clip = new RectangleGeometry(new Rect(0, topPinnedBottom - arrangeRect.Y, arrangeRect.Width, arrangeRect.Height - (topPinnedBottom - arrangeRect.Y)));
                }
                else if (bottomPinnedTop < availableHeight && arrangeRect.Y + arrangeRect.Height > bottomPinnedTop)
                {
                    // A row that runs into the bottom pinned block keeps only its part above the
                    // block; Math.Max keeps the clip height at 0 for a row lying wholly below it.
                    element.Clip = new RectangleGeometry(new Rect(0, 0, arrangeRect.Width, Math.Max(0, bottomPinnedTop - arrangeRect.Y)));
                }
                else
                {
                    // Clearing removes a clip left from an earlier pass once the row no longer
                    // overlaps a pinned block.
                    element.ClearValue(FrameworkElement.ClipProperty);
                }
                element.Arrange(arrangeRect);
                // Scrolling rows are laid out back to back with no gaps.
                arrangeRect.Y += arrangeRect.Height;
            }

            // Hidden containers get a zero-size rect at the last position, so they are arranged
            // but take no visible space.
            arrangeRect.Width = arrangeRect.Height = 0;
            foreach (FrameworkElement element in manager.HiddenContainers)
            {
                element.Arrange(arrangeRect);
            }

            return finalSize;
        }
        /// <summary>
        /// Brings the specific row into the view. 
        /// </summary>
        /// <param name="row">Row to bring into the view.</param>
        /// <returns>Returns amount of bring into view motion.</returns>
        protected internal virtual double BringIntoView(AdvRowControl row)
        {
            if (Host == null)
                return 0;

            // With a scroll owner the panel does its own vertical scrolling, so the row is turned
            // into an index and scrolled by index.
            if (ScrollOwner != null)
            {
                int index = Host.ItemContainerManager.IndexFromContainer(row);
                // A row the manager cannot find is treated as an error, not as a no-op.
                if (index < 0)
                    throw new InvalidOperationException("Cannot find row.");
                return BringIntoView(index);
            }
            else
            {
                // Without a scroll owner, WPF's own bring-into-view request is used, and the
                // motion is read as the change in the host ScrollViewer's VerticalOffset.
                var scrollHost = ((AdvTabularControl)Host).ScrollViewer;
                if (scrollHost != null)
                {
                    double offset = scrollHost.VerticalOffset;
                    row.BringIntoView();
                    return scrollHost.VerticalOffset - offset;
                }
            }

            return 0;
        }
        /// <summary>
        /// Brings the specific row given by index into the view. 
        /// </summary>
        /// <param name="index">Index of row to bring into the view.</param>
        /// <returns>Returns amount of bring into view motion.</returns>
        protected internal virtual double BringIntoView(int index)
        {
            if (ScrollOwner != null)
            {
                double offset = 0;
                // Index above the viewport: scroll up so it becomes the first visible row, never
                // past offset 0.
                if (index < VerticalOffset)
                {
                    offset = index - VerticalOffset;
                    if (VerticalOffset + offset < 0)
                        offset = -VerticalOffset;
                }
                else if (index > (VerticalOffset + ViewportHeight) - 1)
                {
                    // Index below the viewport: scroll so it becomes the last visible row, capped
                    // at the extent. Example: offset 10, viewport 5 and index 17 give last visible
                    // 14 and offset 3; with extent 16, 15 + 3 exceeds 16, so offset becomes 1.
                    offset = index - ((VerticalOffset + ViewportHeight) - 1);
                    if ((VerticalOffset + ViewportHeight) + offset > ExtentHeight)
                        offset = ExtentHeight - (VerticalOffset + ViewportHeight);
                }

                if (offset != 0)
                {
                    double viewportHeight = ViewportHeight;
                    OnSetVerticalOffset(VerticalOffset + offset, HostScrollMode);
                    // Lets queued layout run up to Loaded priority, so ViewportHeight reflects the
                    // new position before it is compared.
                    DispatcherHelper.WaitForPriority(System.Windows.Threading.DispatcherPriority.Loaded);

                    // If scrolling down changed how many rows fit, the target can still be partly
                    // outside, so one more row is scrolled and counted in the returned motion.
                    if (viewportHeight != ViewportHeight && offset > 0)
                    {
                        offset++;
                        OnSetVerticalOffset(VerticalOffset + 1, HostScrollMode);
                        DispatcherHelper.WaitForPriority(System.Windows.Threading.DispatcherPriority.Loaded);
                    }
                }

                return offset;
            }
            else if (Host != null)
            {
                // Without a scroll owner, the index is mapped to a container and handled by the
                // row overload.
                return BringIntoView(((AdvTabularControl)Host).ContainerFromIndex(index, true));
            }

            return 0;
        }
        /// <summary>
        /// Brings column into view.
        /// </summary>
        /// <param name="column"></param>
        /// <returns></returns>
        protected internal virtual double BringIntoView(ColumnDefinition column)
        {
            // Pinned columns do not scroll horizontally, so no motion is needed.
            if (column.Pin != ColumnPin.None)
                return 0;
            // The host's ScrollViewer is preferred, with the panel's scroll owner as the fallback.
            var scrollHost = ((AdvTabularControl)Host).ScrollViewer;
            if (scrollHost == null)
                scrollHost = ScrollOwner;
            if (scrollHost == null)
                return 0;

            return ScrollColumnIntoView(column, 0, scrollHost);
        }
        #endregion

        #region Internal Implementation

        /// <summary>
        /// Scrolls the viewer just enough to show the column and returns the applied motion in
        /// pixels: negative to the left, positive to the right, 0 when it is already in view.
        /// </summary>
        internal double ScrollColumnIntoView(ColumnDefinition column, double offset, ScrollViewer scrollViewer)
        {
            double scrollOffset = 0;
            // x becomes the column's left edge in scrollable coordinates: the widths of the
            // unpinned columns before it, less the given offset.
            double x = -offset;
            // Pinned columns are skipped because they are not part of the scrolled region.
            foreach (ColumnDefinition c in column.ParentCollection)
            {
                if (c.Pin != ColumnPin.None)
                    continue;
                if (c == column)
                    break;
                x += c.ActualWidth;
            }
            double hOffset = scrollViewer.HorizontalOffset;
            double viewWidth = scrollViewer.ViewportWidth;
            // The column starts left of the view, so it moves until its left edge meets the view's
            // left edge, stopping at 0.
            if (x < hOffset)
            {
                scrollOffset = x - hOffset;
                if (hOffset + scrollOffset < 0)
                    scrollOffset = -hOffset;
            }
            else if (x + column.ActualWidth > hOffset + viewWidth)
            {
                double extentWidth = scrollViewer.ExtentWidth;
                // The column ends right of the view, so it moves until its right edge meets the
                // view's right edge. Example: x 250, width 80, hOffset 0 and viewport 200 give a
                // motion of 130.
                scrollOffset = (x + column.ActualWidth) - hOffset - viewWidth;
                // When this test holds, the motion is reset so the new offset equals extentWidth
                // minus viewWidth.
                if (scrollOffset + hOffset + column.ActualWidth > extentWidth)
                    scrollOffset = extentWidth - hOffset - viewWidth;
            }
            if (scrollOffset != 0)
                scrollViewer.ScrollToHorizontalOffset(hOffset + scrollOffset);

            return scrollOffset;
        }
        /// <summary>
        /// Sets ExtentWidth and ViewportWidth from the column definitions; it does nothing without
        /// columns or a scroll owner.
        /// </summary>
        protected virtual void SetHorizontalScrollDataFromColumns(double availableWidth, bool reset)
        {
            if (ColumnDefinitions == null || ScrollOwner == null)
                return;

            m_Free = true;
            // Zero means no width was recorded yet, so the scroll owner's usable width is used.
            if (availableWidth == 0)
                availableWidth = (ScrollOwner != null ? ScrollOwner.UsableActualWidth() : ActualWidth);

            // The viewport is what remains after LayoutWidth, LayoutOffset and each visible pinned
            // column; the extent sums the visible unpinned columns. Example: available 800,
            // LayoutWidth 20, offset 0 and one pinned column of 100 give viewport 680; unpinned
            // columns of 300 and 500 give extent 800.
            double viewportWidth = availableWidth - ColumnDefinitions.LayoutWidth - ColumnDefinitions.LayoutOffset;
            double extentWidth = 0;
            foreach (ColumnDefinition column in ColumnDefinitions)
            {
                // Collapsed columns neither take viewport space nor add to the extent.
                if (column.Visibility == Visibility.Collapsed)
                    continue;
                if (column.Pin == ColumnPin.None)
                {
                    extentWidth += column.ActualWidth;
                }
                else
                {
                    viewportWidth -= column.ActualWidth;
                }
            }

            // Star widths are resolved only after an earlier pass has set a positive
            // ViewportWidth; the third argument is the width outside that earlier viewport.
            if (ViewportWidth > 0)
            {
                bool changed = ColumnDefinitions.ResolveStarWidths(availableWidth, extentWidth, availableWidth - ViewportWidth, reset);
                // Resolving star widths changes ActualWidth, so the extent is summed again from
                // the new widths.
                if (changed)
                {
                    extentWidth = 0;
                    foreach (ColumnDefinition column in ColumnDefinitions)
                    {
                        if (column.Visibility != Visibility.Collapsed && column.Pin == ColumnPin.None)
                            extentWidth += column.ActualWidth;
                    }
                }
            }

            // Both values are floored at 0, for example when pinned columns are wider than the
            // available width.
            UpdateExtentWidth(Math.Max(0, extentWidth));
            UpdateViewportWidth(Math.Max(0, viewportWidth));
            m_Free = false;
        }
        /// <summary>
        /// Uses the width from the last measure; a 0 there triggers the scroll owner fallback.
        /// </summary>
        private void SetHorizontalScrollDataFromColumns(bool reset = false)
        {
            SetHorizontalScrollDataFromColumns(AvailableWidth, reset);
        }
        /// <summary>
        /// Gives the bottom edge used to stack bottom pinned rows.
        /// </summary>
        private double GetMaximumAvailableHeight()
        {
            // The measured height is used first; when it is infinite or 0, the scroll viewer's
            // usable height is used, then ActualHeight.
            if (AvailableHeight > 0 && !double.IsInfinity(AvailableHeight))
                return AvailableHeight;
            ScrollViewer scrollViewer = ScrollOwner;
            if (scrollViewer == null)
            {
                AdvTabularControl control = this.Host as AdvTabularControl;
                if (control != null)
                    scrollViewer = control.ScrollViewer;
            }
            if (scrollViewer != null)
                return scrollViewer.UsableActualHeight();
            return this.ActualHeight;
        }
        private void ItemsControlPanel_Loaded(object sender, RoutedEventArgs e)
        {
            this.Loaded -= ItemsControlPanel_Loaded;
            // From here on, width changes of the scroll owner recompute the horizontal scroll
            // data.
            if (ScrollOwner != null)
                ScrollOwner.SizeChanged += ScrollViewer_SizeChanged;

            // First horizontal calculation after loading, with reset false, unlike collection
            // changes.
            SetHorizontalScrollDataFromColumns(false);
            UpdateColumnsVisibility();
        }
        private void Control_ColumnDefinitionsChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            UpdateColumnDefinitionListener((ColumnDefinitionCollection)e.OldValue, (ColumnDefinitionCollection)e.NewValue);
        }
        private void UpdateColumnDefinitionListener(ColumnDefinitionCollection oldValue, ColumnDefinitionCollection newValue)
        {
            // The old collection is unhooked so it no longer drives this panel after replacement.
            if (oldValue != null)
            {
                oldValue.ColumnStateChanged -= DefinitionCollection_DefinitionUpdated;
                // Width changes are routed to DefinitionCollection_ColumnVisibilityChanged, which
                // runs the same recompute as state changes.
                oldValue.ColumnWidthChanged -= DefinitionCollection_ColumnVisibilityChanged;
                oldValue.CollectionChanged -= ColumnDefinitions_CollectionChanged;
            }
            if (newValue != null)
            {
                newValue.ColumnStateChanged += DefinitionCollection_DefinitionUpdated;
                newValue.ColumnWidthChanged += DefinitionCollection_ColumnVisibilityChanged;
                newValue.CollectionChanged += ColumnDefinitions_CollectionChanged;
            }
        }

        private void ColumnDefinitions_CollectionChanged(object sender, System.Collections.Specialized.NotifyCollectionChangedEventArgs e)
        {
            // Adding or removing columns passes reset true to star-width resolution.
            SetHorizontalScrollDataFromColumns(true);
            UpdateColumnsVisibility();
        }

        void DefinitionCollection_ColumnVisibilityChanged(object sender, ColumnEventArgs e)
        {
            SetHorizontalScrollDataFromColumns(false);
            UpdateColumnsVisibility();
        }

        void ScrollViewer_SizeChanged(object sender, SizeChangedEventArgs e)
        {
            // Only width matters here; vertical data comes from the container manager.
            if (e.WidthChanged)
            {
                SetHorizontalScrollDataFromColumns(false);
            }
        }
        void OnPinChanged(object sender, RoutedEventArgs e)
        {
            SetHorizontalScrollDataFromColumns(false);
            UpdateColumnsVisibility();
        }

        void DefinitionCollection_DefinitionUpdated(object sender, EventArgs e)
        {
            // Ignored before loading, and while SetHorizontalScrollDataFromColumns is running,
            // which prevents re-entry.
            if (!IsLoaded || m_Free == true)
                return;
            SetHorizontalScrollDataFromColumns(false);
            UpdateColumnsVisibility();
        }

        void ItemContainerManager_UpdateViewportSize(object sender, TabularControlItemContainerManager.LayoutUpdatedEventArgs e)
        {
            UpdateViewportHeight(e.ViewportHeight);
            UpdateExtentHeight(e.ExtentHeight);
            if (LayoutVerticalOffset != e.VerticalOffset)
                LayoutVerticalOffset = e.VerticalOffset;
            // Measures again so the rows pick up the new layout offset and containers.
            this.InvalidateMeasure();
        }
        private void OnItemPinChanged(object sender, RoutedEventArgs e)
        {
            this.InvalidateMeasure();
        }

        /// <summary>
        /// When virtualizing, sets IsPinnedInternal on each unpinned column from its horizontal
        /// position against the viewport; otherwise it clears it on all columns.
        /// </summary>
        private void UpdateColumnsVisibility()
        {
            AdvTabularControl control = Host as AdvTabularControl;
            if (control == null || control.ColumnDefinitions == null)
                return;
            control.ColumnDefinitions.ClearPendingLayout();
            // viewportPosition tracks the left edge of the current column relative to the
            // viewport's left edge.
            double viewportPosition = -HorizontalOffset;
            foreach (ColumnDefinition column in control.ColumnDefinitions)
            {
                // Without virtualization every column is set false, and so are pinned columns.
                if (IsVirtualizing == false || column.Pin != ColumnPin.None)
                {
                    column.IsPinnedInternal = false;
                    continue;
                }
                // Collapsed columns are set true and do not advance the position.
                if (column.Visibility == Visibility.Collapsed)
                {
                    column.IsPinnedInternal = true;
                    continue;
                }
                double cWidth = column.ActualWidth;
                // A column starting left of the view is true only when its right edge is at or
                // before the view's left edge.
                if (viewportPosition < 0)
                {
                    viewportPosition += cWidth;
                    column.IsPinnedInternal = (viewportPosition <= 0);
                }
                else
                {
                    // A column starting in the view or past it is true when it starts past the
                    // viewport width. Example: offset 150, widths of 100 and viewport 120: the
                    // first ends at -50 (true), the second ends at 50 (false), the third starts at
                    // 50 (false) and the fourth starts at 150 (true).
                    column.IsPinnedInternal = (viewportPosition > ViewportWidth);
                    viewportPosition += cWidth;
                }
            }
            control.ColumnDefinitions.FlushPendingNotifications();
        }
        protected void UpdateExtentHeight(double height)
        {
            // Changes of 0.01 or less are ignored, so small floating differences cause no offset
            // changes or scroll invalidations.
            if (IsDouble(ExtentHeight, height))
            {
                ExtentHeight = height;
                // A shrinking extent pulls the offset back so the view does not end past the
                // content; SetVerticalOffset turns a negative result into 0.
                if (ExtentHeight < ViewportHeight + VerticalOffset)
                    SetVerticalOffset(ExtentHeight - ViewportHeight);

                if (ScrollOwner != null)
                    ScrollOwner.InvalidateScrollInfo();
            }
        }
        protected void UpdateViewportHeight(double height)
        {
            if (IsDouble(ViewportHeight, height))
            {
                ViewportHeight = height;
                if (ExtentHeight < ViewportHeight + VerticalOffset)
                    SetVerticalOffset(ExtentHeight - ViewportHeight);

                if (ScrollOwner != null)
                    ScrollOwner.InvalidateScrollInfo();
            }
        }
        protected void UpdateExtentWidth(double width)
        {
            if (IsDouble(ExtentWidth, width))
            {
                ExtentWidth = width;
                // The same clamp for width; SetHorizontalOffset turns a negative result into 0.
                if (HorizontalOffset > ExtentWidth - ViewportWidth)
                    SetHorizontalOffset(ExtentWidth - ViewportWidth);

                if (ScrollOwner != null)
                    ScrollOwner.InvalidateScrollInfo();
            }
        }
        protected void UpdateViewportWidth(double width)
        {
            if (IsDouble(ViewportWidth, width))
            {
                ViewportWidth = width;
                if (HorizontalOffset > ExtentWidth - ViewportWidth)
                    SetHorizontalOffset(ExtentWidth - ViewportWidth);

                if (ScrollOwner != null)
                    ScrollOwner.InvalidateScrollInfo();

                // A new viewport width changes which columns are in view.
                if (IsVirtualizing)
                    UpdateColumnsVisibility();
            }
        }
        #endregion

        #region IScrollInfo Members

        /// <summary>
        /// Gets or sets ScrollViewer that owns the IScrollInfo interface for the panel.
        /// </summary>
        public ScrollViewer ScrollOwner
        {
            // The ScrollViewer that uses this panel as its IScrollInfo sets this; while it is
            // null, BringIntoView falls back to the host's ScrollViewer.
            get { return m_ScrollViewer; }
            set { m_ScrollViewer = value; }
        }

        /// <summary>
        /// Gets/Sets whether horizontal scrolling is possible in the ScrollViewer.
        /// </summary>
        public bool CanHorizontallyScroll
        {
            get
            {
                return m_CanHorizontallyScroll;
            }
            set
            {
                m_CanHorizontallyScroll = value;
            }
        }

        /// <summary>
        /// Gets/Sets whether vertical scrolling is possible in the ScrollViewer.
        /// </summary>
        public bool CanVerticallyScroll
        {
            get
            {
                return m_CanVerticallyScroll;
            }
            set
            {
                m_CanVerticallyScroll = value;
            }
        }

        /// <summary>
        /// Gets horizontal offset of the scrolled content.
        /// </summary>
        public double HorizontalOffset
        {
            get { return m_HorizontalOffset; }
            private set { m_HorizontalOffset = value; }
        }

        /// <summary>
        /// Gets vertical offset of the scrolled content.
        /// </summary>
        public double VerticalOffset
        {
            get { return m_VerticalOffset; }
            set { m_VerticalOffset = value; }
        }

        /// <summary>
        /// Gets vertical size of the extent.
        /// </summary>
        public double ExtentHeight
        {
            get { return m_ExtentHeight; }
            private set { m_ExtentHeight = value; }
        }

        /// <summary>
        /// Gets horizontal size of the extent.
        /// </summary>
        public double ExtentWidth
        {
            get { return m_ExtentWidth; }
            private set { m_ExtentWidth = value; }
        }

        /// <summary>
        /// Gets vertical size of the viewport for this content.
        /// </summary>
        public double ViewportHeight
        {
            get { return m_ViewportHeight; }
            private set { m_ViewportHeight = value; }
        }

        /// <summary>
        /// Gets horizontal size of the viewport for this content.
        /// </summary>
        public double ViewportWidth
        {
            get { return m_ViewportWidth; }
            private set { m_ViewportWidth = value; }
        }

        /// <summary>
        /// Scrolls up by one item.
        /// </summary>
        public void LineUp()
        {
            // Ceiling and Floor snap a fractional offset to the adjacent whole row, so 4.3 goes to
            // 4 on LineUp and to 5 on LineDown.
            SetVerticalOffset(Math.Ceiling(VerticalOffset - 1));
        }

        /// <summary>
        /// Scrolls down by one item.
        /// </summary>
        public void LineDown()
        {
            SetVerticalOffset(Math.Floor(VerticalOffset + 1));
        }

        /// <summary>
        /// Scrolls up by one page.
        /// </summary>
        public void PageUp()
        {
            // A page moves one third of the viewport, so a viewport of 12 rows moves 4.
            SetVerticalOffset(VerticalOffset - ViewportHeight / 3);
        }

        /// <summary>
        /// Scrolls down by one page.
        /// </summary>
        public void PageDown()
        {
            SetVerticalOffset(VerticalOffset + ViewportHeight / 3);
        }

        /// <summary>
        /// Scrolls up by one mouse wheel tick.
        /// </summary>
        public void MouseWheelUp()
        {
            SetVerticalOffset(VerticalOffset - 1);
        }

        /// <summary>
        /// Scrolls down by one mouse wheel tick.
        /// </summary>
        public void MouseWheelDown()
        {
            SetVerticalOffset(VerticalOffset + 1);
        }

        /// <summary>
        /// Scrolls left by one actual column width or to next column based on scroll mode.
        /// </summary>
        public void LineLeft()
        {
            AdvTabularControl control = Host as AdvTabularControl;

            double offset;
            // In modes other than Normal, line scrolling snaps to column edges through
            // GetColumnOffset.
            if (HostScrollMode != ScrollMode.Normal && control != null)
            {
                offset = GetColumnOffset(control.ColumnsPresenter, true);
            }
            else
            {
                // In Normal mode the step is 5% of the scrollable range, at most 10 pixels.
                // Example: extent 1000 and viewport 600 give min(10, 20) = 10; when everything
                // fits, the step is at most 0 and nothing scrolls.
                offset = Math.Min(10, (ExtentWidth - ViewportWidth) * 0.05);
            }
            if (offset > 0)
                this.SetHorizontalOffset(HorizontalOffset - offset);
        }

        /// <summary>
        /// Scrolls right by one actual column width or to next column based on scroll mode.
        /// </summary>
        public void LineRight()
        {
            AdvTabularControl control = Host as AdvTabularControl;
            double offset;
            if (HostScrollMode != ScrollMode.Normal && control != null)
            {
                offset = GetColumnOffset(control.ColumnsPresenter, false);
            }
            else
            {
                offset = Math.Min(10, (ExtentWidth - ViewportWidth) * 0.05);
            }
            if (offset > 0)
                this.SetHorizontalOffset(HorizontalOffset + offset);
        }

        /// <summary>
        /// Attempts to scroll to make the passed in rectangle visible.
        /// </summary>
        /// <param name="visual">The visual that is scrolling, which may be a child of the IScrollInfo implementation.
        /// This visual is useful for recursively bubbling the request up to a parent logical.</param>
        /// <param name="rectangle">The rectangle that should be made visible.</param>
        /// <returns></returns>
        public Rect MakeVisible(System.Windows.Media.Visual visual, Rect rectangle)
        {
            return new Rect();
        }

        /// <summary>
        /// Scrolls left by one mouse wheel tick.
        /// </summary>
        public void MouseWheelLeft()
        {
            // Same step as Normal-mode line scrolling, whatever the scroll mode.
            double offset = Math.Min(10, (ExtentWidth - ViewportWidth) * 0.05);
            if (offset > 0)
                this.SetHorizontalOffset(HorizontalOffset - offset);
        }

        /// <summary>
        /// Scrolls right by one mouse wheel tick.
        /// </summary>
        public void MouseWheelRight()
        {
            double offset = Math.Min(10, (ExtentWidth - ViewportWidth) * 0.05);
            if (offset > 0)
                this.SetHorizontalOffset(HorizontalOffset + offset);
        }

        /// <summary>
        /// Scrolls left by one page.
        /// </summary>
        public void PageLeft()
        {
            // A horizontal page is 20% of the scrollable range, at most 50 pixels: a range of 400
            // gives 50 and a range of 100 gives 20.
            double offset = Math.Min(50, (ExtentWidth - ViewportWidth) * 0.2);
            if (offset > 0)
                this.SetHorizontalOffset(HorizontalOffset - offset);
        }

        /// <summary>
        /// Scrolls right by one page.
        /// </summary>
        public void PageRight()
        {
            double offset = Math.Min(50, (ExtentWidth - ViewportWidth) * 0.2);
            if (offset > 0)
                this.SetHorizontalOffset(HorizontalOffset + offset);
        }

        /// <summary>
        /// Sets the horizontal offset for scrolled content.
        /// </summary>
        /// <param name="offset">Desired horizontal offset.</param>
        public void SetHorizontalOffset(double offset)
        {
            // The offset is clamped to between 0 and ExtentWidth minus ViewportWidth, and it is 0
            // when all columns fit.
            if (offset < 0 || ViewportWidth >= ExtentWidth)
                offset = 0;
            else
            {
                if (offset + ViewportWidth > ExtentWidth)
                    offset = ExtentWidth - ViewportWidth;
            }
            if (IsDouble(HorizontalOffset, offset))
            {
                HorizontalOffset = offset;

                if (ScrollOwner != null)
                    ScrollOwner.InvalidateScrollInfo();

                // A horizontal change only updates column visibility and arrange; rows are not
                // measured again.
                if (IsVirtualizing)
                    UpdateColumnsVisibility();

                this.InvalidateArrange();
            }
        }

        /// <summary>
        /// Sets the vertical offset for scrolled content.
        /// </summary>
        /// <param name="offset">Desired vertical offset.</param>
        public void SetVerticalOffset(double offset)
        {
            // Uses the host's current scroll mode.
            OnSetVerticalOffset(offset, HostScrollMode);
        }
        private void OnSetVerticalOffset(double offset, ScrollMode scrollMode)
        {
            // Negative requests, and any request when all content fits, become 0.
            if (offset < 0 || ViewportHeight >= ExtentHeight)
                offset = 0;
            else
            {
                // Modes other than Normal round up to whole rows; ByItem caps at the rounded-up
                // maximum. Example: extent 100, viewport 9.5 and a request of 95.2 give 96, capped
                // to 91; Normal mode would cap at 90.5 with no rounding.
                if (scrollMode != ScrollMode.Normal)
                    offset = Math.Ceiling(offset);

                if (scrollMode == ScrollMode.ByItem)
                {
                    if (offset > Math.Ceiling(ExtentHeight - ViewportHeight))
                        offset = Math.Ceiling(ExtentHeight - ViewportHeight);
                }
                else if (offset + ViewportHeight > ExtentHeight)
                    offset = ExtentHeight - ViewportHeight;
            }
            if (IsDouble(VerticalOffset, offset))
            {
                VerticalOffset = offset;
                if (ScrollOwner != null)
                    ScrollOwner.InvalidateScrollInfo();
                // A vertical change invalidates measure, where rows are measured again, while
                // horizontal changes only invalidate arrange.
                this.InvalidateMeasure();
            }
        }

        private bool IsDouble(double source, double target)
        {
            // True when the two values differ by more than 0.01, meaning a real change.
            return Math.Abs(source - target) > 0.01;
        }
        /// <summary>
        /// Returns the positive pixel distance to scroll to the next column edge in the given
        /// direction, or 0 when no column qualifies.
        /// </summary>
        private static double GetColumnOffset(ColumnsPresenter columnsPresenter, bool backword)
        {
            double nextColumnOffset = double.MaxValue;
            foreach (ColumnPresenter columnPresenter in columnsPresenter.ColumnPresenters)
            {
                if (columnPresenter.Visibility == Visibility.Collapsed)
                    continue;
                // Left edge of the presenter relative to the columns presenter's origin.
                double offset = columnPresenter.TranslatePoint(new Point(0, 0), columnsPresenter).X;
                if (!backword)
                {
                    // Forward: the first column starting right of the origin gives its distance; a
                    // column straddling the origin gives the distance to its right edge when more
                    // than 3 pixels of it remain. Example: at -40 with width 100 it gives 60.
                    if (offset > 0)
                        return offset;
                    else if (offset < 0)
                    {
                        if (offset + columnPresenter.ActualWidth > 3)
                            return offset + columnPresenter.ActualWidth;
                    }
                }
                else
                {
                    // Backward: a straddling column cut off by more than 3 pixels gives the
                    // distance to its left edge; at the first column at or right of the origin,
                    // the previous column's distance is returned. Example: previous at -120 and
                    // current at 0 give 120.
                    if (offset < -3 && (offset + columnPresenter.ActualWidth) > 0)
                        return -offset;
                    else if (offset >= 0)
                    {
                        if (nextColumnOffset < double.MaxValue)
                            return -nextColumnOffset;
                    }
                }
                nextColumnOffset = offset;
            }
            return 0;
        }
        #endregion
    }
}
