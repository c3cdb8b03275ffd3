/*
 * Manages the row containers of an AdvTabularControl on top of the base container manager. It
 * keeps pinned, selected and cell-selected rows from being passed to base virtualization, and
 * leaves pinned rows out of the visible and hidden container lists. Once the host table is loaded,
 * column, pin, scroll and size events lead to reloads, separator updates or calls to the abstract
 * UpdateLayout. A layout pass runs either directly or through a single queued dispatcher callback
 * guarded by UpdateLayoutPending. Subclasses do the actual layout and can raise LayoutUpdated with
 * the viewport, extent and offset they computed.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Threading;

namespace DevComponents.WPF.Controls
{
    public abstract class TabularControlItemContainerManager : ItemContainerManager
    {
        /// <summary>
        /// Backing delegate for the internal LayoutUpdated event; the add and remove accessors
        /// combine handlers into it by hand.
        /// </summary>
        private LayoutUpdatedHandler _layoutUpdated;
        /// <summary>
        /// True from the moment ScheduleUpdateLayout queues a callback until that callback runs, so
        /// repeated requests in that window collapse into one layout pass.
        /// </summary>
        private bool _updateLayoutPending;
        /// <summary>
        /// Null while no realized row is pinned to the top; otherwise it is a child of Panel.
        /// </summary>
        private PinnedRowsSeparator _topPinnedRowsSeparator;
        private PinnedRowsSeparator _bottomPinnedRowsSeparator;

        /// <summary>
        /// Event wiring needs a loaded table, so it runs now or after the first Loaded, and never
        /// both.
        /// </summary>
        public TabularControlItemContainerManager(AdvTabularControl table)
            : base(table)
        {
            if (table.IsLoaded)
                OnLoaded();
            else table.Loaded += HandleLoaded;
        }



        /// <summary>
        /// Discards containers through the base Clear, then queues a layout pass; the pass is
        /// dropped if the panel is not loaded or one is already pending.
        /// </summary>
        public void Reload()
        {
            Clear(true, true);
            ScheduleUpdateLayout();
        }

        #region Fones
        internal event LayoutUpdatedHandler LayoutUpdated
        {
            add { _layoutUpdated = (LayoutUpdatedHandler)Delegate.Combine(_layoutUpdated, value); }
            remove { _layoutUpdated = (LayoutUpdatedHandler)Delegate.Remove(_layoutUpdated, value); }
        }

        /// <summary>
        /// The delegate is copied to a local so the null check and the call see the same handler
        /// list.
        /// </summary>
        protected virtual void OnLayoutUpdated(double viewportHeight, double extentHeight, double layoutVerticalOffset)
        {
            var eventHandler = _layoutUpdated;
            if (eventHandler != null)
                eventHandler(this, new LayoutUpdatedEventArgs(viewportHeight, extentHeight, layoutVerticalOffset));
        }
        #endregion


        #region EventHandlers
        /// <summary>
        /// The separator update is queued rather than run inline, so it happens after this routed
        /// event has been handled.
        /// </summary>
        protected virtual void HandleRowPinChanged(object sender, RoutedEventArgs e)
        {
            Dispatcher.CurrentDispatcher.BeginInvoke(new Action(UpdatePinnedRowsSeparators));
        }

        /// <summary>
        /// For each edge, a separator is created and added when at least one realized row is pinned
        /// there and none exists yet. It is removed and nulled when no realized row is pinned there
        /// any more.
        /// </summary>
        private void UpdatePinnedRowsSeparators()
        {
            if (TopPinnedContainers.HasItems())
            {
                if (TopPinnedRowsSeparator == null)
                {
                    TopPinnedRowsSeparator = new PinnedRowsSeparator();
                    TopPinnedRowsSeparator.Pin = RowPin.Top;
                    Panel.Children.Add(TopPinnedRowsSeparator);
                }
            }
            else if (TopPinnedRowsSeparator != null)
            {
                Panel.Children.Remove(TopPinnedRowsSeparator);
                TopPinnedRowsSeparator = null;
            }
            if (BottomPinnedContainers.HasItems())
            {
                if (BottomPinnedRowsSeparator == null)
                {
                    BottomPinnedRowsSeparator = new PinnedRowsSeparator();
                    BottomPinnedRowsSeparator.Pin = RowPin.Bottom;
                    Panel.Children.Add(BottomPinnedRowsSeparator);
                }
            }
            else if (BottomPinnedRowsSeparator != null)
            {
                Panel.Children.Remove(BottomPinnedRowsSeparator);
                BottomPinnedRowsSeparator = null;
            }
        }

        /// <summary>
        /// Width-only changes are ignored; growing from 300 to 420 pixels high passes 120, and
        /// shrinking back passes -120.
        /// </summary>
        protected virtual void HandleSizeChanged(object sender, SizeChangedEventArgs e)
        {
            if (e.HeightChanged)
                UpdateLayout(e.NewSize.Height - e.PreviousSize.Height);
        }

        /// <summary>
        /// ScrollChanged bubbles up from nested viewers, so only events from the table's own
        /// ScrollViewer count. Pixel scrolling (CanContentScroll false) and horizontal-only
        /// scrolling trigger no layout pass.
        /// </summary>
        protected virtual void HandleScrollChanged(object sender, ScrollChangedEventArgs e)
        {
            var itempresenter = HostContainer as AdvTabularControl;
            if (e.OriginalSource != itempresenter.ScrollViewer)
                return;
            if (!itempresenter.ScrollViewer.CanContentScroll)
                return;
            if (e.VerticalChange != 0)
                UpdateLayout();
        }

        /// <summary>
        /// Unsubscribing first keeps OnLoaded from wiring the handlers a second time when Loaded
        /// fires again.
        /// </summary>
        private void HandleLoaded(object sender, RoutedEventArgs e)
        {
            ((AdvTabularControl)HostContainer).Loaded -= HandleLoaded;
            OnLoaded();
        }

        /// <summary>
        /// New column definitions affect every row, so all containers are rebuilt instead of
        /// updated.
        /// </summary>
        private void HandleColumnDefinitionsChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            Reload();
        }
        #endregion


        #region Props
        
        /// <summary>
        /// Only ScheduleUpdateLayout changes this, through the private setter.
        /// </summary>
        protected bool UpdateLayoutPending
        {
            get { return _updateLayoutPending; }
            private set { _updateLayoutPending = value; }
        }
        /// <summary>
        /// Scroll and scheduled passes use the default 0; HandleSizeChanged passes the height
        /// difference.
        /// </summary>
        public abstract void UpdateLayout(double availableHeightChange = 0);

        protected abstract bool UpdatingLayout { get; }

        /// <summary>
        /// Lazily filters the realized containers, so every enumeration reflects the current pins.
        /// </summary>
        public IEnumerable<AdvRowControl> TopPinnedContainers
        {
            get { return RealizedContainers.Cast<AdvRowControl>().Where(c => c.Pin == RowPin.Top); }
        }

        /// <summary>
        /// Reverse buffers the filtered rows and yields them last-first in realized order.
        /// </summary>
        public IEnumerable<AdvRowControl> BottomPinnedContainers
        {
            get { return RealizedContainers.Cast<AdvRowControl>().Where(c => c.Pin == RowPin.Bottom).Reverse(); }
        }
        public PinnedRowsSeparator TopPinnedRowsSeparator
        {
            get { return _topPinnedRowsSeparator; }
            private set { _topPinnedRowsSeparator = value; }
        }

        public PinnedRowsSeparator BottomPinnedRowsSeparator
        {
            get { return _bottomPinnedRowsSeparator; }
            private set { _bottomPinnedRowsSeparator = value; }
        }

        /// <summary>
        /// Prefers the panel's ScrollOwner and falls back to the table's ScrollViewer; null when
        /// neither is available.
        /// </summary>
        protected ScrollViewer ScrollViewer
        {
            get
            {
                if (Panel is AdvTabularControlPanel panel && panel.ScrollOwner != null)
                    return panel.ScrollOwner;
                if (HostContainer is AdvTabularControl itemsControl)
                    return itemsControl.ScrollViewer;
                return null;
            }
        }

        /// <summary>
        /// True for any ScrollMode other than Pixel, and false when the host is not an
        /// AdvTabularControl.
        /// </summary>
        protected bool ScrollByItem
        {
            get
            {
                var table = HostContainer as AdvTabularControl;
                return table != null && table.ScrollMode != ScrollMode.Pixel;
            }
        }

        /// <summary>
        /// Only Recycling mode counts as virtualizing; every other VirtualizingMode reports false.
        /// </summary>
        public override bool IsVirtualizing => ((AdvTabularControl)HostContainer).VirtualizingMode == VirtualizingMode.Recycling;

        public override object ItemFromContainer(FrameworkElement container)
        {
            return ((AdvRowControl)container).Item;
        }

        /// <summary>
        /// Pinned rows are tracked through TopPinnedContainers and BottomPinnedContainers instead
        /// of this list.
        /// </summary>
        public override IEnumerable<FrameworkElement> VisibleContainers
        {
            get
            {
                foreach (var container in base.VisibleContainers)
                    if (((AdvRowControl)container).Pin == RowPin.None)
                        yield return container;
            }
        }

        public override IEnumerable<FrameworkElement> HiddenContainers
        {
            get
            {
                foreach (var container in base.HiddenContainers)
                    if (((AdvRowControl)container).Pin == RowPin.None)
                        yield return container;
            }
        }
        #endregion


        /// <summary>
        /// Selected rows, rows holding a selected cell and pinned rows are marked handled. Neither
        /// they nor events already handled elsewhere are passed on to the base handler.
        /// </summary>
        protected override void OnContainerVirtualizing(ItemContainerEventArgs e)
        {
            AdvRowControl row = (AdvRowControl)e.Container;
            if (row.IsSelected || row.IsCellSelectedWithin || row.Pin != RowPin.None)
                e.Handled = true;
            if (!e.Handled)
                base.OnContainerVirtualizing(e);
        }

        /// <summary>
        /// Requires Panel to be an AdvTabularControlPanel.
        /// </summary>
        protected double GetAvailableHeight()
        {
            return ((AdvTabularControlPanel)Panel).AvailableHeight;
        }

        /// <summary>
        /// The flag is cleared before UpdateLayout so a request made during the pass can queue
        /// another one. With the default Send priority the callback runs ahead of other queued
        /// work. A request made while Panel is null or not loaded is dropped, not deferred.
        /// </summary>
        protected void ScheduleUpdateLayout(DispatcherPriority dispatcherPriority = DispatcherPriority.Send)
        {
            if (!UpdateLayoutPending && Panel != null && Panel.IsLoaded)
            {
                UpdateLayoutPending = true;
                Dispatcher.CurrentDispatcher.BeginInvoke(new Action(() =>
                {
                    UpdateLayoutPending = false;
                    UpdateLayout();
                }), dispatcherPriority);
            }
        }

        /// <summary>
        /// Rows raise PinChanged and nested viewers raise ScrollChanged as routed events, hence
        /// AddHandler on the table. The final call syncs separators with rows that are already
        /// pinned.
        /// </summary>
        private void OnLoaded()
        {
            var itemsControl = (AdvTabularControl)HostContainer;
            itemsControl.ColumnDefinitionsChanged += HandleColumnDefinitionsChanged;
            itemsControl.AddHandler(AdvRowControl.PinChangedEvent, new RoutedEventHandler(HandleRowPinChanged));
            itemsControl.AddHandler(ScrollViewer.ScrollChangedEvent, new ScrollChangedEventHandler(HandleScrollChanged));
            itemsControl.SizeChanged += HandleSizeChanged;
            UpdatePinnedRowsSeparators();
        }

        internal delegate void LayoutUpdatedHandler(object sender, LayoutUpdatedEventArgs e);
        /// <summary>
        /// Carries the viewport height, extent height and vertical offset passed to
        /// OnLayoutUpdated.
        /// </summary>
        internal class LayoutUpdatedEventArgs : EventArgs
        {
            public LayoutUpdatedEventArgs(double height, double extentHeight, double layoutVerticalOffset)
            {
                this.ViewportHeight = height;
                this.ExtentHeight = extentHeight;
                this.VerticalOffset = layoutVerticalOffset;
            }

            public double ViewportHeight { get; private set; }
            public double ExtentHeight { get; private set; }
            public double VerticalOffset { get; private set; }

        }
    }
}
