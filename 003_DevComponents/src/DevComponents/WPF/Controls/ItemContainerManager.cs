using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Automation.Peers;
using System.Windows.Controls;
using System.Collections.Specialized;
using System.Collections;

namespace DevComponents.WPF.Controls
{
    /// <summary>
    /// Base class that manages the items and containers (generated items) of an <see cref="IItemsControl"/>.
    /// </summary>
    public abstract class ItemContainerManager
    {
        #region Public Attached Events

        /// <summary>
        /// Adds handler for event that is raised when the particular item is being virtualized out. This allows
        /// controls whose items are virtualizable (such as ListBox) to clear virtualization. If derived control
        /// handles this event to clear virtualization it should set <see cref="ItemContainerEventArgs.Handled"/>
        /// property to true.
        /// </summary>
        /// <param name="d">Instance of container where handler will be registered.</param>
        /// <param name="handler">Handler to register</param>
        public static void AddContainerVirtualizingHandler(DependencyObject d, RoutedEventHandler handler)
        {
            // Elements that are not UIElements cannot hold routed-event handlers, so they are
            // skipped quietly rather than throwing.
            UIElement uiElement = d as UIElement;
            if (uiElement != null)
            {
                uiElement.AddHandler(ContainerVirtualizingEvent, handler);
            }
        }

        /// <summary>
        /// Removes handler for event that is raised when the item is being virtualized out. This allows
        /// controls whose items are virtualizable (such as ListBox) to clear virtualization. If derived control
        /// handles this event to clear virtualization it should set <see cref="ItemContainerEventArgs.Handled"/>
        /// </summary>
        /// <param name="d">Instance of container where handler will be registered.</param>
        /// <param name="handler">Handler to unregister</param>
        public static void RemoveContainerVirtualizingHandler(DependencyObject d, RoutedEventHandler handler)
        {
            UIElement uiElement = d as UIElement;
            if (uiElement != null)
            {
                uiElement.RemoveHandler(ContainerVirtualizingEvent, handler);
            }
        }

        /// <summary>
        /// Adds handler for event that is raised when the old container is recycled (reused) to display information about the other item.
        /// </summary>
        /// <param name="d">Instance of container where handler will be registered.</param>
        /// <param name="handler">Handler to register</param>
        public static void AddContainerRecycledHandler(DependencyObject d, RoutedEventHandler handler)
        {
            UIElement uiElement = d as UIElement;
            if (uiElement != null)
            {
                uiElement.AddHandler(ContainerRecycledEvent, handler);
            }
        }

        /// <summary>
        /// Removes handler for event that is raised when the old container is recycled (reused) to display information about the other item.
        /// </summary>
        /// <param name="d">Instance of container where handler will be registered.</param>
        /// <param name="handler">Handler to unregister</param>
        public static void RemoveContainerRecycledHandler(DependencyObject d, RoutedEventHandler handler)
        {
            UIElement uiElement = d as UIElement;
            if (uiElement != null)
            {
                uiElement.RemoveHandler(ContainerRecycledEvent, handler);
            }
        }

        /// <summary>
        /// Adds handler for event that is raised when the container has just been generated and the item has been inserted into it. Container
        /// is in visual tree when event is raised.
        /// </summary>
        /// <param name="d">Instance of container where handler will be registered.</param>
        /// <param name="handler">Handler to register</param>
        public static void AddContainerGeneratedHandler(DependencyObject d, RoutedEventHandler handler)
        {
            UIElement uiElement = d as UIElement;
            if (uiElement != null)
            {
                uiElement.AddHandler(ContainerGeneratedEvent, handler);
            }
        }

        /// <summary>
        /// Removes handler for event that is raised when the container has just been generated and the item has been inserted into it. Container
        /// is in visual tree when event is raised.
        /// </summary>
        /// <param name="d">Instance of container where handler will be registered.</param>
        /// <param name="handler">Handler to unregister</param>
        public static void RemoveContainerGeneratedHandler(DependencyObject d, RoutedEventHandler handler)
        {
            UIElement uiElement = d as UIElement;
            if (uiElement != null)
            {
                uiElement.RemoveHandler(ContainerGeneratedEvent, handler);
            }
        }

        #endregion
        #region Public Events

        /// <summary>
        /// Occurs when the visible containers changed.
        /// </summary>
        public event EventHandler VisibleContainersChanged;

        #endregion
        #region Private Variables

        private Dictionary<int, FrameworkElement> _generatedContainers = new Dictionary<int, FrameworkElement>();
        private List<FrameworkElement> _recycledContainers = new List<FrameworkElement>();
        private IItemsControl _hostContainer;
        private int _firstVisibleContainer;
        private int _lastVisibleContainer;


        #endregion
        #region Constructor

        /// <summary>
        /// Initializes new instance of ItemContainerManager.
        /// </summary>
        /// <param name="hostContainer">Control that hosts containers and items.</param>
        public ItemContainerManager(IItemsControl hostContainer)
        {
            // Together with FirstVisibleIndex staying 0, -1 marks an empty visible range from the
            // start.
            LastVisibleIndex = -1;

            // The cast needs HostContainer.Items to implement INotifyCollectionChanged, or the
            // constructor throws InvalidCastException. From here on every change to the items
            // triggers Reconcile.
            HostContainer = hostContainer;
            ((INotifyCollectionChanged)HostContainer.Items).CollectionChanged += HandleItemsChanged;
        }

        #endregion
        #region Public Properties

        /// <summary>
        /// Gets a value indicating whether item containers are actually being virtualized.
        /// </summary>
        public abstract bool IsVirtualizing { get; }

        /// <summary>
        /// Gets the control that hosts containers and items.
        /// </summary>
        public IItemsControl HostContainer
        {
            get { return _hostContainer; }
            private set { _hostContainer = value; }
        }

        /// <summary>
        /// Gets a Panel child elements.
        /// </summary>
        protected Panel Panel
        {
            get { return HostContainer.ItemsHost; }
        }

        /// <summary>
        /// Gets index of the first visible item in the host container collection.
        /// </summary>
        public int FirstVisibleIndex
        {
            get { return _firstVisibleContainer; }
            protected set { _firstVisibleContainer = value; }
        }
        /// <summary>
        /// Gets index of the last visible item in the host container collection.
        /// </summary>
        public int LastVisibleIndex
        {
            get { return _lastVisibleContainer; }
            protected set { _lastVisibleContainer = value; }
        }

        /// <summary>
        /// Returns enumeration with all visible containers. Containers are generated and existing.
        /// </summary>
        public virtual IEnumerable<FrameworkElement> VisibleContainers
        {
            get
            {
                if (LastVisibleIndex < FirstVisibleIndex)
                    yield break;
                else
                {
                    for (int i = FirstVisibleIndex; i <= LastVisibleIndex; i++)
                    {
                        // Indexes inside the visible range that have no generated container are
                        // skipped rather than created, so this never adds children to the panel.
                        if (_generatedContainers.ContainsKey(i))
                            yield return _generatedContainers[i];
                    }
                }
            }
        }

        /// <summary>
        /// Returns enumeration with the containers of all items, generating the containers that don't exist yet.
        /// </summary>
        public IEnumerable<FrameworkElement> AllContainers
        {
            get
            {
                // Each step creates any missing container, so enumerating this to the end realizes
                // a container for every item, whether or not virtualization is on.
                for (int i = 0; i < ItemCount; i++)
                    yield return ContainerFromIndex(i, true);
            }
        }

        /// <summary>
        /// Returns enumeration with all containers that have been virtualized, (are being generated but aren't being shown).
        /// </summary>
        public virtual IEnumerable<FrameworkElement> HiddenContainers
        {
            get
            {
                // Generated containers outside the visible range come first, then recycled ones. A
                // recycled container is normally no longer in the generated map, so it is yielded
                // only once.
                foreach (int index in _generatedContainers.Keys)
                {
                    if (index < FirstVisibleIndex || index > LastVisibleIndex)
                    {
                        yield return _generatedContainers[index];
                    }
                }

                foreach (FrameworkElement recycled in _recycledContainers)
                    yield return recycled;
            }
        }

        #endregion
        #region Internal Properties

        internal int PanelChildCount
        {
            get
            {
                if (Panel != null)
                    return Panel.Children.Count;

                return 0;
            }
        }

        internal IEnumerable<FrameworkElement> RealizedContainers
        {
            get
            {
                return _generatedContainers.Values;
            }
        }

        internal IEnumerable<FrameworkElement> RecycledContainers
        {
            get
            {
                return _recycledContainers;
            }
        }

        #endregion
        #region Public Methods

        /// <summary>
        /// Gets a value indicating whether item is contained in HostControl Items collection. Internally each container keeps reference
        /// to the item it contains.
        /// </summary>
        /// <param name="item">Item to find.</param>
        /// <returns>True if item is in HostContainer.Items; otherwise false.</returns>
        public virtual bool Contains(object item)
        {
            return HostContainer.Items.Contains(item);
        }

        /// <summary>
        /// Gets whether the given item is in the underlying collection of HostContainer.Items.
        /// </summary>
        /// <param name="item">Item to look for.</param>
        /// <returns>True if the item is in the HostContainer.Items underlying collection.</returns>
        public virtual bool UnderlyingCollectionContains(object item)
        {
            return HostContainer.Items.UnderlyingCollectionContains(item);
        }

        /// <summary>
        /// Returns the item a container is associated with. A container that is itself an item in HostContainer.Items is returned as is;
        /// otherwise implementation uses the container's DataContext property but falls back to the container itself if DataContext returns null.
        /// </summary>
        /// <param name="container">Container to find item for.</param>
        /// <returns>Item associated with the container.</returns>
        public virtual object ItemFromContainer(FrameworkElement container)
        {
            // Items that are their own containers may inherit a DataContext that is not their
            // item, so the container itself is checked against the items first.
            if (HostContainer.IsItemItsOwnContainer(container) && Contains(container))
                return container;
            return container.DataContext ?? container;
        }

        /// <summary>
        /// Returns the index of the item in the HostContainer collection.
        /// </summary>
        /// <param name="item">Item to find index for.</param>
        /// <returns>The zero-based index of the item if found in collection. If the item is not found, -1 is returned.</returns>
        public virtual int IndexFromItem(object item)
        {
            return HostContainer.Items.IndexOf(item);
        }

        /// <summary>
        /// Returns item from HostContainer.Items collection for a specific index.
        /// </summary>
        /// <param name="index">Index of item in the collection.</param>
        /// <returns>Item at specified position, or null if the index is past the end of the collection.</returns>
        public virtual object ItemFromIndex(int index)
        {
            // Only the upper bound is checked; an index past the end gives null instead of
            // throwing.
            if (index < HostContainer.Items.Count)
                return HostContainer.Items[index];

            return null;
        }

        /// <summary>
        /// Gets the number of items in the underlying collection of the host container.
        /// </summary>
        public virtual int ItemCount
        {
            get { return HostContainer.Items.Count; }
        }
        /// <summary>
        /// Returns the index of the item in the HostContainer collection.
        /// </summary>
        /// <param name="container"></param>
        /// <returns>The zero-based index of the item if found in collection. If the item is not found, -1 is returned.</returns>
        public virtual int IndexFromContainer(FrameworkElement container)
        {
            object item = ItemFromContainer(container);
            return IndexFromItem(item);
        }

        /// <summary>
        /// Returns a container for a given item.
        /// </summary>
        /// <param name="item">Item to get container for.</param>
        /// <param name="create">True indicates that container should be created if it doesn't exist; otherwise false.</param>
        /// <returns>A container for a given item or null if one doesn't exist.</returns>
        public virtual FrameworkElement ContainerFromItem(object item, bool create)
        {
            bool newlyCreated;
            return ContainerFromItem(item, create, out newlyCreated);
        }

        /// <summary>
        /// Returns a container for a given item.
        /// </summary>
        /// <param name="item">Item to get container for.</param>
        /// <param name="create">True indicates that container should be created if it doesn't exist; otherwise false.</param>
        /// <param name="newlyCreated">Receives information indicating whether the container was created from this call.</param>
        /// <returns>A container for a given item or null if one doesn't exist.</returns>
        public virtual FrameworkElement ContainerFromItem(object item, bool create, out bool newlyCreated)
        {
            int index = IndexFromItem(item);

            if (index >= 0)
                return ContainerFromIndex(index, create, out newlyCreated);

            newlyCreated = false;
            return null;
        }

        /// <summary>
        /// Returns a container for a given index.
        /// </summary>
        /// <param name="index">Index to get container for. An item's index is the same as it's index into the <b>HostContainer.Items</b>.</param>
        /// <param name="create">True indicates that container should be created if it doesn't exist; otherwise false.</param>
        /// <returns>A container for a given index or null if one doesn't exist.</returns>
        public virtual FrameworkElement ContainerFromIndex(int index, bool create)
        {
            bool newlyCreated;
            return ContainerFromIndex(index, create, out newlyCreated);
        }

        /// <summary>
        /// Returns a container for a given index.
        /// </summary>
        /// <param name="index">Index to get container for. An item's index is the same as it's index into the <b>HostContainer.Items</b>.</param>
        /// <param name="create">True indicates that container should be created if it doesn't exist; otherwise false.</param>
        /// <param name="newlyCreated">Receives information indicating whether the container was created from this call.</param>
        /// <returns>A container for a given index or null if one doesn't exist.</returns>
        public virtual FrameworkElement ContainerFromIndex(int index, bool create, out bool newlyCreated)
        {
            // Both bounds are checked against the current item count, so with no items every index
            // throws, including 0.
            if (index < 0 || index >= ItemCount) throw new ArgumentOutOfRangeException("index");

            newlyCreated = false;
            // An existing container is returned as is, even when create is true, and newlyCreated
            // stays false.
            if (_generatedContainers.ContainsKey(index))
            {
                return _generatedContainers[index];
            }

            if (!create)
                return null;

            object item = ItemFromIndex(index);
            // This may apply the host template to obtain the items panel. The exception below is
            // thrown only if the panel is still missing after that.
            Panel itemsHost = GetPanel();
            if (itemsHost == null)
                throw new InvalidOperationException("Cannot create container, there is no panel to put it in.");

            newlyCreated = true;
            FrameworkElement container;
            // An item that is its own container is placed in the panel directly, so it must be a
            // FrameworkElement or the cast throws.
            if (!HostContainer.IsItemItsOwnContainer(item))
                container = HostContainer.GetContainerForItem(item);
            else
                container = (FrameworkElement)item;

            // The container is added to the panel before PrepareContainer and before the Generated
            // event, so handlers see it already in the visual tree, as the event documentation
            // states.
            itemsHost.Children.Add(container);
            HostContainer.PrepareContainer(container, item);
            // It is registered under its index before the event is raised, so a handler that looks
            // up this index gets this container back instead of creating a second one.
            _generatedContainers[index] = container;

            OnContainerGenerated(new ItemContainerEventArgs(ContainerGeneratedEvent, container, item, this));
            // The result is ignored here; the call only checks whether the visible range still
            // matches the generated containers.
            updateFirstLastVisibleContainer();

            return container;

        }

        private Panel GetPanel()
        {
            // The panel normally exists only after the host template has been applied, so applying
            // it here lets containers be created before the first layout pass.
            if (Panel == null)
            {
                ((FrameworkElement)HostContainer).ApplyTemplate();
            }

            return Panel;
        }

        internal FrameworkElement GetRecycledContainer(int newItemIndex)
        {
            // With nothing recycled, null tells the caller to generate a new container.
            if (_recycledContainers.Count == 0)
                return null;

            // It is possible the recycled container was removed from the visual tree by another process, find one that is still
            // in the visual tree.
            FrameworkElement container = null;
            // Candidates are taken from the front and removed from the list whether or not they
            // are usable. A container no longer in the panel is dropped for good, and the loop
            // stops at the first one still in the panel or when the list is empty.
            do
            {
                container = _recycledContainers[0];
                _recycledContainers.Remove(container);
                if (!Panel.Children.Contains(container))
                    container = null;
            } while (container == null && _recycledContainers.Count > 0);

            // A null result here means every recycled container had left the panel. The list is
            // then empty and the caller must generate a new container.
            if (container != null)
                ReuseContainer(container, newItemIndex);

            return container;
        }

        /// <summary>
        /// This is a lazy iterator: nothing is removed until it is enumerated. That is why callers
        /// force it with ToList().
        /// </summary>
        internal IEnumerable<FrameworkElement> PurgeRecycledContainers()
        {
            // It walks backwards because TryRemoveRecycled removes the current entry from the same
            // list, which would shift later positions during a forward walk.
            for (int i = _recycledContainers.Count - 1; i >= 0; i--)
            {
                FrameworkElement container = _recycledContainers[i];
                if (TryRemoveRecycled(container))
                    yield return container;
            }
        }

        internal bool TryRemoveRecycled(FrameworkElement container)
        {
            // The container leaves the recycled list in every case. It is cleared and removed from
            // the panel only if it is still a child there, and only then is true returned.
            _recycledContainers.Remove(container);
            bool existsInPanel = Panel.Children.Contains(container);
            if (existsInPanel)
            {
                HostContainer.ClearContainer(container);
                Panel.Children.Remove(container);
            }

            return existsInPanel;
        }

        /// <summary>
        /// Clears the containers, virtualizing them when the panel is virtualizing.
        /// </summary>
        /// <returns>True if all containers were virtualized, false if the virtualization of some container was handled.</returns>
        internal bool Clear(bool keepAlive, bool force)
        {
            bool success = true;

            if (IsVirtualizing)
            {
                // The keys are copied first because Virtualize removes entries from the dictionary
                // during the loop.
                foreach (int index in _generatedContainers.Keys.ToList())
                {
                    FrameworkElement container = _generatedContainers[index];

                    // One container whose virtualization is handled makes the result false. With
                    // force the container is still removed, but the result stays false.
                    if (!Virtualize(container, index, keepAlive, force))
                        success = false;
                }

                // With keepAlive the virtualized containers stay in the recycled list and in the
                // panel for reuse. Otherwise they are cleared and removed from the panel now.
                if(!keepAlive)
                    PurgeRecycledContainers().ToList();
            }
            else
            {
                // Without virtualization nothing is kept for reuse, and the panel is emptied
                // directly. Containers are not cleared and no Virtualizing event is raised.
                _generatedContainers.Clear();
                _recycledContainers.Clear();
                Panel.Children.Clear();
            }

            // After a clear the visible range is empty, 0 to -1, whichever branch ran.
            ResetVisibleRange();

            return success;
        }

        internal void TrimHiddenContainers()
        {
            // The keys are copied because Virtualize removes entries during the loop. Only
            // containers outside the visible range are affected.
            foreach (int key in _generatedContainers.Keys.ToArray())
            {
                if (key < FirstVisibleIndex || key > LastVisibleIndex)
                    Virtualize(key, false);
            }

            // ToList() forces the lazy purge so the recycled containers really are cleared and
            // removed.
            PurgeRecycledContainers().ToList();
        }

        internal bool IsInPanel(FrameworkElement container)
        {
            return Panel.Children.Contains(container);
        }

        internal void SetVisibleRange(int firstVisible, int lastVisible)
        {
            bool changed = (firstVisible != FirstVisibleIndex || lastVisible != LastVisibleIndex);
            // If the range is unchanged, this returns without invalidating layout or raising
            // VisibleContainersChanged.
            if (!changed)
                return;

            FirstVisibleIndex = firstVisible;
            LastVisibleIndex = lastVisible;
            // While virtualizing, a new range can change which containers exist, so the panel is
            // measured again; WPF arranges again after a measure. Otherwise the same children only
            // need to be arranged again.
            if (IsVirtualizing)
                Panel.InvalidateMeasure();
            else
                Panel.InvalidateArrange();

            OnVisibleContainersChanged();
        }

        internal void ReuseContainer(FrameworkElement container, int newIndex)
        {
            // A panel child keeps its place; only a container outside this panel is moved in.
            if (!Panel.Children.Contains(container))
            {
                // The container can't keep another parent, remove it from that panel first.
                Panel itemsHost = container.Parent as Panel;
                // WPF lets an element have only one logical parent, so adding the container while
                // another panel still holds it would throw.
                if (itemsHost != null)
                    itemsHost.Children.Remove(container);

                Panel.Children.Add(container);
            }

            // The container's old index is dropped first so that two indexes never map to the same
            // container.
            if (_generatedContainers.ContainsValue(container))
                _generatedContainers.Remove(CollectionExtensions.KeyFromValue(_generatedContainers, container));

            object newItem = ItemFromIndex(newIndex);
            HostContainer.PrepareContainer(container, newItem);
            // Any container already mapped at newIndex is replaced in the map without being
            // cleared or removed from the panel.
            _generatedContainers[newIndex] = container;
            OnContainerRecycled(new ItemContainerEventArgs(ContainerRecycledEvent, container, newItem, this));
        }

        internal bool Virtualize(int index, bool keepAlive)
        {
            return Virtualize(ContainerFromIndex(index, false), index, keepAlive, false);
        }

        internal bool Virtualize(FrameworkElement container, int index, bool keepAlive, bool force)
        {
            // The Virtualizing event is raised before anything changes, so handlers still see the
            // container in the panel and tied to its old item.
            bool handled = OnContainerVirtualizing((UIElement)HostContainer, container, ItemFromContainer(container));
            // force removes the container even when a handler kept it, but the return value still
            // reports that the event was handled.
            bool removed = !handled || force;

            if (removed)
            {
                // An index below zero tells this method to look the index up through the
                // container's item. That lookup gives -1 once the item has left the collection.
                if (index < 0)
                    index = IndexFromContainer(container);

                // If the item can no longer be found, the entry is located by the container
                // instead, so the map never keeps a stale entry for a removed container.
                if (index >= 0)
                    _generatedContainers.Remove(index);
                else if (_generatedContainers.ContainsValue(container))
                    _generatedContainers.Remove(CollectionExtensions.KeyFromValue(_generatedContainers, container));

                // keepAlive keeps the container in the panel and adds it to the recycled list for
                // GetRecycledContainer. Otherwise it is cleared and removed from the panel.
                if (keepAlive)
                    _recycledContainers.Add(container);
                else
                {
                    HostContainer.ClearContainer(container);
                    Panel.Children.Remove(container);
                }
            }

            return !handled;
        }

        #endregion
        #region Protected Methods

        /// <summary>
        /// Occurs when visible containers changed. Visible containers are called only items that are currently being showed in the host control.
        /// </summary>
        protected virtual void OnVisibleContainersChanged()
        {
            if (VisibleContainersChanged != null)
            {
                VisibleContainersChanged(this, EventArgs.Empty);
            }
        }

        /// <summary>
        /// Occurs when the specified container is about to be virtualized out. Allows people derived containers to clear virtualization. The <b>container</b>
        /// is in the visual tree and is currently associated with the <b>item</b> when this event is raised.
        /// </summary>
        /// <param name="e">Event arguments.</param>
        protected virtual void OnContainerVirtualizing(ItemContainerEventArgs e)
        {
            e.Container.RaiseEvent(e);
        }

        /// <summary>
        /// Occurs when the specified container has just been generated; the item has been associated with it and inserted in the container tree (Container is in visual tree as well).
        /// </summary>
        /// <param name="e">Event args.</param>
        protected virtual void OnContainerGenerated(ItemContainerEventArgs e)
        {
            e.Container.RaiseEvent(e);
        }

        /// <summary>
        /// Occurs when the specified container has just been recycled; the item that the container holds has reference and has changed.
        /// </summary>
        /// <param name="e">Event args.</param>
        protected virtual void OnContainerRecycled(ItemContainerEventArgs e)
        {
            e.Container.RaiseEvent(e);
        }

        /// <summary>
        /// Handles changes in host container children. This will normally only happen when the host container
        /// collection changes and the panel is virtualizing.
        /// </summary>
        /// <param name="sender">Event sender.</param>
        /// <param name="e">Event arguments.</param>
        protected virtual void HandleItemsChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            Reconcile();
        }

        #endregion
        #region Private Methods

        /// <summary>
        /// This rebuilds the index-to-container map from the panel's children, because any change
        /// to the items can shift every index.
        /// </summary>
        private void Reconcile()
        {
            // With no panel there are no containers to reconcile yet.
            if (Panel == null) return;

            if (!HostContainer.HasItems)
            {
                // force removes every container even if a Virtualizing handler keeps it, because
                // none of them can still show an item.
                Clear(false, true);
            }
            else
            {
                _generatedContainers.Clear();

                int childCount = Panel.Children.Count;

                // The walk goes backwards so that RemoveAt in the non-virtualizing branch does not
                // shift children not yet visited.
                for (int i = childCount - 1; i >= 0; i--)
                {
                    FrameworkElement child = (FrameworkElement)Panel.Children[i];
                    // Skip containers that have been recycled.
                    if (_recycledContainers.Contains(child))
                        continue;

                    // A child whose item is no longer in Items gets -1 and is virtualized or
                    // removed. Any other child is mapped under the item's current index.
                    int index = IndexFromContainer(child);
                    if (index >= 0)
                        _generatedContainers[index] = child;
                    else if (IsVirtualizing)
                    {
                        // Passing -1 makes Virtualize look for the container by value, and it is
                        // kept alive as recycled for reuse.
                        Virtualize(child, -1, true, true);
                    }
                    else
                        Panel.Children.RemoveAt(i);
                }

                // If the old visible range no longer has a container at every index, it is reset
                // to empty, 0 to -1, so the panel works it out again.
                if (!updateFirstLastVisibleContainer())
                    ResetVisibleRange();
            }
        }

        private bool updateFirstLastVisibleContainer()
        {
            // -1 means no range has been set yet, so there is nothing to check and it counts as
            // consistent.
            if (LastVisibleIndex == -1)
                return true;

            bool firstLastVisibleContainersMatch = true;
            // If the item count dropped below the range, the range is invalid whatever containers
            // exist.
            if (FirstVisibleIndex >= ItemCount || LastVisibleIndex >= ItemCount)
                firstLastVisibleContainersMatch = false;

            if (firstLastVisibleContainersMatch)
            {
                for (int i = FirstVisibleIndex; i <= LastVisibleIndex; i++)
                {
                    if (!_generatedContainers.ContainsKey(i))
                    {
                        firstLastVisibleContainersMatch = false;
                        break;
                    }
                }
            }

            // If it seems like they're still consistent, make sure no recycled containers are among the generated ones.
            if (firstLastVisibleContainersMatch)
            {
                foreach (FrameworkElement recycled in _recycledContainers)
                {
                    if (_generatedContainers.ContainsValue(recycled))
                    {
                        firstLastVisibleContainersMatch = false;
                        break;
                    }
                }
            }

            return firstLastVisibleContainersMatch;
        }

        internal void ResetVisibleRange()
        {
            FirstVisibleIndex = 0;
            LastVisibleIndex = -1;
        }

        /// <summary>
        /// The return value is true when a handler set Handled, which means the handler wants to
        /// keep the container.
        /// </summary>
        private bool OnContainerVirtualizing(UIElement hostContainer, FrameworkElement container, object item)
        {
            ItemContainerEventArgs e = new ItemContainerEventArgs(ContainerVirtualizingEvent, container, item, hostContainer);

            OnContainerVirtualizing(e);
            return e.Handled;
        }

        #endregion

        #region Routed Events
        /// <summary> 
        /// <para>
        /// Occurs when the specified container is about to be virtualized out. Container is available through the Container
        /// property which also allows you to cancel virtualization. Item is also accessible through the Item property to allow
        /// you to finalize recycling operation such as manually updating container.
        /// </para>
        /// </summary>
        /// <remarks> 
        /// Identifies the ItemContainerEventArgs.ContainerVirtualizing routed event. 
        /// </remarks>
        public static readonly RoutedEvent ContainerVirtualizingEvent = EventManager.RegisterRoutedEvent("ContainerVirtualizing", RoutingStrategy.Bubble, typeof(ItemContainerEventHandler), typeof(ItemContainerManager));
        /// <summary> 
        /// <para>
        /// Occurs when the specified container has just been recycled and now reused to hold a new item. Item in the raised event args is the new
        /// item that the container now holds.
        /// </para>
        /// </summary>
        /// <remarks> 
        /// Identifies the ItemContainerEventArgs.ContainerRecycled routed event. 
        /// </remarks>
        public static readonly RoutedEvent ContainerRecycledEvent = EventManager.RegisterRoutedEvent("ContainerRecycled", RoutingStrategy.Bubble, typeof(ItemContainerEventHandler), typeof(ItemContainerManager));
        /// <summary> 
        /// <para>
        /// Occurs when the specified container has just been generated and the item is already associated with it and the
        /// container has been inserted in the visual tree. A container can either be generated, which raises the <b>Generated</b>
        /// event, or it can be reusing a recycled container, which raises the <b>Recycled</b> event.
        /// </para>
        /// </summary>
        /// <remarks> 
        /// Identifies the ItemContainerEventArgs.ContainerGenerated routed event. 
        /// </remarks>
        public static readonly RoutedEvent ContainerGeneratedEvent = EventManager.RegisterRoutedEvent("ContainerGenerated", RoutingStrategy.Bubble, typeof(ItemContainerEventHandler), typeof(ItemContainerManager));

        #endregion
    }
}
