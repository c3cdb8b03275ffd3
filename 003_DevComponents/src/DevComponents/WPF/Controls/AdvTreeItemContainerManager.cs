/*
 * Lays out and virtualizes the rows of an expandable tree, treating every visible header across
 * all nesting levels as one line in a flattened sequence of "tree indices". A nested tracker keeps
 * an outline of expanded items, keyed by item hash code, and derives from it row counts and the
 * tree index of any node. The expand, collapse, connect, disconnect and items-changed routed
 * events raised in the owning tree update that outline and per-item stored values, then schedule a
 * layout pass. The line-mode pass walks the nested container managers recursively from the scroll
 * offset, realizing just enough rows to fill the viewport and recycling the rest into a shared
 * pool. BeginSuppressLayout and EndSuppressLayout bracket walks that realize containers, so no
 * pass runs partway through one.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Threading;

namespace DevComponents.WPF.Controls
{
    /// <summary>
    /// Serves as the root-level manager. Each node's children are handled by that node's own
    /// ItemContainerManager, and most methods here pick between this instance (for null) and
    /// node.ItemContainerManager.
    /// </summary>
    public class AdvTreeItemContainerManager : TabularControlItemContainerManager
    {
        #region Private Variables

        /// <summary>
        /// The tree whose routed events are subscribed in the constructor. Its AlternationCount and
        /// CalculateFullExtentOnLoad settings are read during layout.
        /// </summary>
        private AdvTree _Owner;
        /// <summary>
        /// Holds per-item values. IsChecked is saved when a node disconnects and restored onto
        /// whichever node next connects for the same item. Records are dropped when their item is
        /// removed, or when a reset leaves the item outside the underlying collection.
        /// </summary>
        private StoredContainerValues _StoredContainerValues = new StoredContainerValues();
        /// <summary>
        /// The outline of expanded items from which every tree index and visible row count in this
        /// class is computed.
        /// </summary>
        private ExpansionTracker _ExpandedTracking;
        /// <summary>
        /// Nodes given up during virtualization, available for reuse under any parent by
        /// GetReusableContainer. The pool is cut back to _ReusableContainerCount entries after each
        /// virtualizing pass.
        /// </summary>
        private List<AdvTreeNode> _ReusableContainers = new List<AdvTreeNode>();
        /// <summary>
        /// Maps tree index to the realized node on that row. It is cleared and refilled by each
        /// virtualizing line-mode pass, so its keys cover FirstVisibleTreeIndex through
        /// LastVisibleTreeIndex.
        /// </summary>
        private Dictionary<int, AdvTreeNode> _TreeIndexedContainers = new Dictionary<int, AdvTreeNode>();
        /// <summary>
        /// Upper bound on pooled nodes kept by _UpdateReusableContainers; entries at list positions
        /// 4 and above are discarded.
        /// </summary>
        private int _ReusableContainerCount = 4;
        /// <summary>
        /// While true, UpdateLayout_LineMode returns at once. It is set by BeginSuppressLayout and
        /// for the duration of a root-level RemoveItemContainers call.
        /// </summary>
        private bool _IsExpandedPending;
        /// <summary>
        /// Re-entrancy guard for UpdateLayout_LineMode. Expand and collapse events raised while it
        /// is set are ignored by their handlers, and item changes do not schedule another pass.
        /// </summary>
        private bool _UpdatingLayout;
        private int _FirstVisibleTreeIndex;
        private int _LastVisibleTreeIndex;

        #endregion

        #region Constructor

        public AdvTreeItemContainerManager(AdvTree tree)
            : base(tree)
        {
            _Owner = tree;
            // Passing true registers for events already marked handled, so expansion changes reach
            // the tracker even when a node handles its own event.
            _Owner.AddHandler(AdvTreeNode.ExpandedEvent, new RoutedEventHandler(_OnNodeExpanded), true);
            _Owner.AddHandler(AdvTreeNode.CollapsedEvent, new RoutedEventHandler(_OnNodeCollapsed), true);
            _Owner.AddHandler(AdvRowControl.ConnectingEvent, new RoutedEventHandler(_NodeConnecting));
            _Owner.AddHandler(AdvRowControl.DisconnectingEvent, new RoutedEventHandler(_NodeDisconnecting));
            _Owner.AddHandler(AdvTabularControl.ItemsChangedEvent, new ItemsChangedRoutedEventHandler(_OnItemsChanged), true);

            // Created after the base constructor has run, so the root record's count starts from
            // the root-level ItemCount.
            _ExpandedTracking = new ExpansionTracker(this);
            // With the first index at 0, a last index of -1 gives an empty range, so
            // VisibleTreeNodes yields nothing before the first virtualizing pass.
            LastVisibleTreeIndex = -1;
        }

        #endregion

        #region Public Properties

        public int FirstVisibleTreeIndex
        {
            get { return _FirstVisibleTreeIndex; }
            private set { _FirstVisibleTreeIndex = value; }
        }

        public int LastVisibleTreeIndex
        {
            get { return _LastVisibleTreeIndex; }
            private set { _LastVisibleTreeIndex = value; }
        }

        /// <summary>
        /// Reads rows from the map filled by the virtualizing pass. The non-virtual path never
        /// moves the range from its initial 0..-1, so it yields nothing there.
        /// </summary>
        public IEnumerable<AdvTreeNode> VisibleTreeNodes
        {
            get
            {
                for (int index = FirstVisibleTreeIndex; index <= LastVisibleTreeIndex; index++)
                {
                    yield return _TreeIndexedContainers[index];
                }
            }
        }

        /// <summary>
        /// Exposes the re-entrancy flag to the base class.
        /// </summary>
        protected override bool UpdatingLayout
        {
            get { return _UpdatingLayout; }
        }

        #endregion

        #region Overrides

        /// <summary>
        /// When the scroll viewer scrolls by content, offsets are measured in rows, and the
        /// line-mode pass realizes rows from the offset down. Otherwise every container is
        /// populated and only counted. A nonzero availableHeightChange is passed through and stops
        /// the trimming done when scrolling up.
        /// </summary>
        public override void UpdateLayout(double availableHeightChange = 0)
        {
            var scrollViewer = ScrollViewer;
            if (scrollViewer != null && scrollViewer.CanContentScroll)
                UpdateLayout_LineMode(scrollViewer.VerticalOffset, GetAvailableHeight(), availableHeightChange);
            else
                PopulateItemContainers();
        }

        /// <summary>
        /// Lookup order: a root-level item goes through the base lookup; next, the rows realized in
        /// the last virtualizing pass are scanned; last, the tree is searched through
        /// FindContainerInTree. With create set, a second search that differs only in its last
        /// argument is tried when the first returns null.
        /// </summary>
        public override FrameworkElement ContainerFromItem(object item, bool create)
        {
            if (IndexFromItem(item) >= 0)
                return base.ContainerFromItem(item, create);

            foreach (var node in _TreeIndexedContainers.Values)
            {
                if (node.Item == item) return node;
            }

            if (create)
            {
                var newNode = AdvTreeNodeItemContainerManager.FindContainerInTree(this, item, true, true);
                if (newNode == null && create)
                    newNode = AdvTreeNodeItemContainerManager.FindContainerInTree(this, item, true, false);
                return newNode;
            }
            else return AdvTreeNodeItemContainerManager.FindContainerInTree(this, item, false, false);
        }

        /// <summary>
        /// The container must be an AdvTreeNode; any other element throws on the cast.
        /// </summary>
        public override object ItemFromContainer(FrameworkElement container)
        {
            return ((AdvTreeNode)container).Item;
        }
        /// <summary>
        /// The base handler runs first. If it leaves the event unhandled, the node is either pinned
        /// (when selected) or added to the reusable pool.
        /// </summary>
        protected override void OnContainerVirtualizing(ItemContainerEventArgs e)
        {
            base.OnContainerVirtualizing(e);
            if (!e.Handled)
            {
                HandleContainerVirtualizing(e);
            }
        }

        #endregion

        #region Internal Methods

        /// <summary>
        /// The flag is a single bool, not a count, so in nested Begin/End pairs suppression ends at
        /// the first End.
        /// </summary>
        internal void BeginSuppressLayout()
        {
            _IsExpandedPending = true;
        }

        /// <summary>
        /// Runs the layout at once unless one is already scheduled, so changes made while
        /// suppressed are laid out.
        /// </summary>
        internal void EndSuppressLayout()
        {
            _IsExpandedPending = false;
            if (!UpdateLayoutPending) UpdateLayout();
        }

        /// <summary>
        /// Total rows in the flattened tree: the root items plus the children of every expanded,
        /// attached record below them.
        /// </summary>
        internal int GetTotalVisibleCount()
        {
            return _ExpandedTracking.GetVisibleCount();
        }

        /// <summary>
        /// Yields containers only for children that have outline records (expanded items and the
        /// collapsed records kept above them), in child-index order. The index list is copied
        /// first, because realizing a container fires the connecting handler, which can add records
        /// to that same child list.
        /// </summary>
        internal IEnumerable<AdvTreeNode> EnumerateChildContainers(AdvTreeNode node = null, bool forceCreateContainer = true)
        {
            var icm = node != null ? node.ItemContainerManager : (ItemContainerManager)this;
            foreach (var index in _ExpandedTracking.GetChildIndices(node).ToList())
            {
                yield return (AdvTreeNode)icm.ContainerFromIndex(index, forceCreateContainer);
            }
        }

        /// <summary>
        /// Fast path: a node realized by the last virtualizing pass already has its tree index as
        /// its map key. Otherwise the ancestor chain is stacked and unwound from the root. Each
        /// level adds one for the row itself plus CountBeforeIndex, which is the node's index plus
        /// the visible descendants of expanded siblings before it. Example: root items A (expanded,
        /// 3 children) and B; for B, -1 + 1 + (1 + 3) = 4.
        /// </summary>
        internal int GetTreeIndex(AdvTreeNode node)
        {
            if (node == null)
                throw new ArgumentNullException("node");

            if (IsVirtualizing && _TreeIndexedContainers.ContainsValue(node))
            {
                return _TreeIndexedContainers.KeyFromValue(node);
            }
            else
            {
                var index = -1;
                var nodes = new Stack<AdvTreeNode>();
                for (var n = node; n != null; n = n.ParentNode)
                {
                    nodes.Push(n);
                }

                AdvTreeNode parentNode = null;
                ItemContainerManager icm = this;
                while (nodes.Count > 0)
                {
                    var childContainer = nodes.Pop();
                    var correction = _ExpandedTracking.CountBeforeIndex(parentNode, icm.IndexFromContainer(childContainer));
                    index += 1 + correction;

                    icm = childContainer.ItemContainerManager;
                    parentNode = childContainer;
                }

                return index;
            }
        }

        /// <summary>
        /// Finds the row at a tree index by descending from the root. At each level, whole subtrees
        /// that end before the target are skipped; otherwise the walk descends into the item whose
        /// subtree holds it. Returns null when createIfNeeded is false and a container on the path
        /// is not realized. int.MaxValue asks for the last row.
        /// </summary>
        internal AdvTreeNode GetNodeAtTreeIndex(int index, bool createIfNeeded)
        {
            if (IsVirtualizing && _TreeIndexedContainers.ContainsKey(index))
                return _TreeIndexedContainers[index];

            if (index == int.MaxValue)
                index = _ExpandedTracking.GetVisibleCount((AdvTreeNode)null) - 1;

            var treeIndex = -1;

            // Suppressed so that containers realized along the way do not start a line-mode pass
            // midway; EndSuppressLayout then runs one if none is scheduled.
            BeginSuppressLayout();

            AdvTreeNode childContainer = null;
            var icm = (ItemContainerManager)this;
            while (treeIndex < index && childContainer == null && icm != null)
            {
                for (int itemIndex = 0; itemIndex < icm.ItemCount; itemIndex++)
                {
                    treeIndex++;
                    if (treeIndex == index)
                    {
                        childContainer = (AdvTreeNode)icm.ContainerFromIndex(itemIndex, createIfNeeded);
                        break;
                    }

                    var item = icm.ItemFromIndex(itemIndex);
                    // nextTreeIndex is the tree index of this item's last visible descendant.
                    // Example: A on row 0 with 3 visible descendants, target 2: next is 3, which
                    // is not below 2, so the walk descends into A. The child loop restarts at item
                    // 0 while treeIndex keeps counting from A's row, so child 1 lands on row 2.
                    var nextTreeIndex = treeIndex + _ExpandedTracking.GetVisibleCount(item);
                    if (nextTreeIndex < index)
                        treeIndex = nextTreeIndex;
                    else
                    {
                        var container = (AdvTreeNode)icm.ContainerFromIndex(itemIndex, createIfNeeded);
                        if (container != null)
                        {
                            icm = container.ItemContainerManager;
                            break;
                        }
                        else
                        {
                            // Without a container there is no child manager to descend into, so
                            // the outer loop stops and null is returned.
                            icm = null;
                            break;
                        }
                    }
                }
            }

            EndSuppressLayout();
            return childContainer;
        }

        /// <summary>
        /// Returns the items of rows firstTreeIndex through lastTreeIndex inclusive, in display
        /// order. When both indices are equal, only the first item is returned.
        /// </summary>
        internal List<object> GetItemsInRange(int firstTreeIndex, int lastTreeIndex)
        {
            var items = new List<object>();

            var firstNode = GetNodeAtTreeIndex(firstTreeIndex, true);
            items.Add(firstNode.Item);
            var count = lastTreeIndex - firstTreeIndex;

            if (count == 0) return items;

            // Rows inside the first node's expanded subtree are collected first, then the following
            // siblings at each level up to the root until the range is filled.
            if (firstNode.IsExpanded)
            {
                var icm = firstNode.ItemContainerManager;
                _GetItemsByTreeIndex(icm, 0, ref count, items);
            }
            // Climbing to the parent after each level continues with the siblings that follow the
            // current node's whole subtree, which is the next stretch of rows in tree order.
            for (var node = firstNode; node != null && count > 0; node = node.ParentNode)
            {
                var parentIcm = node.ParentNode != null ? node.ParentNode.ItemContainerManager : (ItemContainerManager)this;
                _GetItemsByTreeIndex(parentIcm, parentIcm.IndexFromContainer(node) + 1, ref count, items);
            }
            return items;
        }

        /// <summary>
        /// Pre-order collection from firstIndex onward, decrementing the shared count per item and
        /// stopping at zero. An item with a nonzero visible count has its container realized,
        /// because its children are reached only through that node's manager.
        /// </summary>
        private void _GetItemsByTreeIndex(ItemContainerManager icm, int firstIndex, ref int count, List<object> itemList)
        {
            for (int itemIndex = firstIndex; itemIndex < icm.ItemCount; itemIndex++)
            {
                var item = icm.ItemFromIndex(itemIndex);

                itemList.Add(item);
                count--;
                if (count == 0) break;

                var subItemCount = _ExpandedTracking.GetVisibleCount(item);
                if (subItemCount > 0)
                {
                    var node = (AdvTreeNode)icm.ContainerFromItem(item, true);
                    _GetItemsByTreeIndex(node.ItemContainerManager, 0, ref count, itemList);
                    if (count == 0) break;
                }
            }
        }

        /// <summary>
        /// With null, counts the whole tree including root items. For a node, counts only its
        /// descendant rows, which is 0 when the node is collapsed or has no record.
        /// </summary>
        internal int GetVisibleCount(AdvTreeNode parentNode = null)
        {
            return _ExpandedTracking.GetVisibleCount(parentNode);
        }

        /// <summary>
        /// A node that is selected, or holds a selected cell, is marked handled and not pooled, so
        /// the selection stays on a live row. Every other node goes into the reusable pool.
        /// </summary>
        internal void HandleContainerVirtualizing(ItemContainerEventArgs e)
        {
            var node = (AdvTreeNode)e.Container;

            if (node.IsSelected || node.IsCellSelectedWithin)
            {
                e.Handled = true;
                return;
            } 
            if (!e.Handled)
            {
                SaveReusableContainer(node);
            }
        }

        #endregion

        #region Event Handlers

        /// <summary>
        /// Runs for both new and reused nodes. Removing the node from the pool keeps it from being
        /// handed out twice. Expansion is reconciled in both directions: an already expanded node
        /// is registered, and a node whose item the outline records as expanded is expanded again.
        /// This is how expansion survives recycling.
        /// </summary>
        private void _NodeConnecting(object sender, RoutedEventArgs e)
        {
            var node = (AdvTreeNode)e.OriginalSource;
            if (_ReusableContainers.Contains(node)) _ReusableContainers.Remove(node);
            _StoredContainerValues.RestoreValues(node.Item, node);

            if (node.IsExpanded)
            {
                _ExpandedTracking.RegisterExpanded(node);
            }
            else if (_ExpandedTracking.IsExpanded(node.Item))
            {
                node.IsExpanded = true;
            }
        }
        private void _NodeDisconnecting(object sender, RoutedEventArgs e)
        {
            var node = (AdvTreeNode)e.OriginalSource;

            // Root-level nodes store 0 as the parent item.
            var parentItem = node.ParentNode != null ? node.ParentNode.Item : 0;
            _StoredContainerValues.StoreValues(node.Item, parentItem, node, AdvTreeNode.IsCheckedProperty);
        }
        /// <summary>
        /// Expansion set during a layout pass is skipped here. Without virtualization, containers
        /// of expanded descendants are first passed through RemoveItemContainers. Send is the
        /// highest dispatcher priority, so the layout follows almost immediately.
        /// </summary>
        private void _OnNodeExpanded(object sender, RoutedEventArgs e)
        {
            if (_UpdatingLayout) return;

            var node = (AdvTreeNode)e.OriginalSource;
            _ExpandedTracking.RegisterExpanded(node);

            if (!IsVirtualizing)
                RemoveItemContainers(node);

            ScheduleUpdateLayout(DispatcherPriority.Send);
        }
        /// <summary>
        /// A non-recursive collapse keeps records of expanded descendants as collapsed entries, so
        /// expanding the node again restores its grandchildren's state. When virtualizing, the
        /// node's realized children are recycled at once.
        /// </summary>
        private void _OnNodeCollapsed(object sender, RoutedEventArgs e)
        {
            if (_UpdatingLayout) return;

            var node = (AdvTreeNode)e.OriginalSource;
            _ExpandedTracking.RegisterCollapsed(node, false);

            if (IsVirtualizing)
                VirtualizeChildContainers(node);

            ScheduleUpdateLayout(DispatcherPriority.Send);
        }

        /// <summary>
        /// OriginalSource is the node whose children changed, or something other than an
        /// AdvTreeNode for root-level items, which maps to the root record. Changes under
        /// disconnected nodes are ignored. An Add updates only the level's item count; a Remove
        /// also drops the stored values of removed items.
        /// </summary>
        private void _OnItemsChanged(object sender, ItemsChangedRoutedEventArgs e)
        {
            var node = e.OriginalSource as AdvTreeNode;
            if (node != null && !node.IsConnected) return;
            var action = e.OriginalArgs.Action;
            if (action == NotifyCollectionChangedAction.Reset)
            {
                _ExpandedTracking.OnItemsReset(node);
                RemoveUnknownStoredValues(node);
            }
            else if (action == NotifyCollectionChangedAction.Add)
                _ExpandedTracking.OnItemsAdded(node, e.OriginalArgs.NewStartingIndex);
            else if (action == NotifyCollectionChangedAction.Remove)
            {
                _ExpandedTracking.OnItemsRemoved(node, e.OriginalArgs.OldStartingIndex);
                foreach (var item in e.OriginalArgs.OldItems)
                    _StoredContainerValues.RemoveRecord(item);
            }
            else if (action == NotifyCollectionChangedAction.Move)
                _ExpandedTracking.OnItemsMoved(node, e.OriginalArgs.OldStartingIndex, e.OriginalArgs.NewStartingIndex);

            if (!UpdatingLayout)
                ScheduleUpdateLayout(DispatcherPriority.Send);
        }

        #endregion

        #region Helpers

        /// <summary>
        /// Clears stored values whose parent is this level but whose item is no longer in the
        /// underlying collection, after a reset.
        /// </summary>
        private void RemoveUnknownStoredValues(AdvTreeNode node)
        {
            var parentItem = node != null ? node.Item : null;
            var icm = node == null ? (ItemContainerManager)this : node.ItemContainerManager;
            foreach (var item in _StoredContainerValues.StoredItems(parentItem))
            {
                if (!icm.UnderlyingCollectionContains(item))
                    _StoredContainerValues.RemoveRecord(item);
            }
        }

        /// <summary>
        /// Used when the viewer does not scroll by content. Counts every container in
        /// AllContainers, adding the counts of expanded nodes' children recursively, and marks each
        /// level's full item range visible. Only the root call reports, giving the count as header
        /// height with 0 for total height and first item offset.
        /// </summary>
        private int PopulateItemContainers(AdvTreeNode node = null)
        {
            int sum = 0;
            var icm = node == null ? (ItemContainerManager)this : node.ItemContainerManager;
            foreach (AdvTreeNode node1 in icm.AllContainers)
            {
                sum += 1;
                if (node1.IsExpanded) sum += PopulateItemContainers(node1);
            }

            icm.SetVisibleRange(0, icm.ItemCount - 1);

            if (node == null) this.OnLayoutUpdated(0, sum, 0);
            return sum;
        }

        /// <summary>
        /// Descends into expanded children before trimming, so hidden containers are trimmed
        /// deepest first, each through its own node's manager, and only when virtualizing. The root
        /// level itself is not trimmed. The root call holds _IsExpandedPending for its duration so
        /// no layout runs midway.
        /// </summary>
        private void RemoveItemContainers(AdvTreeNode node = null)
        {
            if (node == null)
            {
                _IsExpandedPending = true; // suppress layout update
            }

            var icm = node == null ? (ItemContainerManager)this : node.ItemContainerManager;

            foreach (AdvTreeNode node1 in icm.AllContainers)
            {

                if (node1.IsExpanded)
                {
                    RemoveItemContainers(node1);
                }
            }

            if (IsVirtualizing && node != null)
                icm.TrimHiddenContainers();

            if (node == null) _IsExpandedPending = false;
        }

        /// <summary>
        /// offset is the scroll position in rows; availableHeight is in pixels. The virtual path
        /// realizes rows from floor(offset) until the viewport is full and returns the number of
        /// rows shown. The non-virtual path realizes everything and converts pixels to rows. Both
        /// report totals through OnLayoutUpdated.
        /// </summary>
        private void UpdateLayout_LineMode(double offset, double availableHeight, double availableHeightChange)
        {
            if (_IsExpandedPending || _UpdatingLayout) return;
            _UpdatingLayout = true;

            var alternationIndex = 0;

            var alternationCount = _Owner.AlternationCount;
            double totalHeight = 0;
            double extentOffset = 0;
            double totalHeaderHeight = 0;
            double firstItemHeight = 0;
            bool scrollByItem = ScrollByItem;

            if (IsVirtualizing)
            {
                // With CalculateFullExtentOnLoad, a first pass (empty map) starts by running
                // RemoveItemContainers over the whole tree.
                if (IsVirtualizing && _TreeIndexedContainers.Count == 0 && _Owner.CalculateFullExtentOnLoad)
                {
                    RemoveItemContainers();
                }

                // The first visible row's tree index, e.g. 12 for offset 12.4.
                var visibleIndex = (int)Math.Floor(offset);

                // When scrolling up with an unchanged viewport height, rows at the bottom of the
                // previous range are virtualized before the map is cleared, because this step
                // reads the old map. Example: old range 10..30, new first row 7: keys above 27 go.
                if (IsVirtualizing && visibleIndex < FirstVisibleTreeIndex && Math.Abs(availableHeightChange) == 0)
                {
                    RemoveHiddenTopContainers(visibleIndex);
                }

                // Cleared because the arrange pass below re-adds every realized row under its new
                // tree index.
                _TreeIndexedContainers.Clear(); // visible index as key

                var remainingHeight = availableHeight;
                // Seeding with the tree index anchors stripes to rows while scrolling; with 2
                // alternations and first row 7, the first row gets 1.
                if (alternationCount > 1)
                    alternationIndex = visibleIndex % alternationCount;

                // Decremented because the arrange pass pre-increments before storing each row.
                visibleIndex--;
                totalHeight = ArrangeItems_LineMode_Virtual(null, offset, ref remainingHeight, ref firstItemHeight, ref visibleIndex, alternationCount, ref alternationIndex);

                // Nothing arranged despite items existing means the offset is past the end, for
                // example after a collapse or removal, so the pass is redone from row 0. The flag
                // is cleared first because the guard would otherwise stop the repeat call.
                if (totalHeight == 0 && offset > 0 && ItemCount > 0)
                {
                    _UpdatingLayout = false;
                    UpdateLayout_LineMode(0, availableHeight, availableHeightChange);
                    return;
                }

                // The extent is reported in rows: the total visible row count of the tree.
                totalHeaderHeight = _ExpandedTracking.GetVisibleCount();
                FirstVisibleTreeIndex = (int)Math.Floor(offset);
                LastVisibleTreeIndex = visibleIndex; // inclusive

                // Rows ran out before the viewport filled, so the shown rows are scaled up to the
                // full viewport. Example: 6 rows using 150 of 200 px gives 6 + 6 * 50 / 150 = 8.
                if (remainingHeight > 0)
                {
                    totalHeight += totalHeight * remainingHeight / (availableHeight - remainingHeight);
                }

                // Done after arranging so containers taken from the pool this pass are already out
                // of it.
                _UpdateReusableContainers();
            }
            else
            {
                var remainingHeight = availableHeight;
                var verticalOffset = offset;
                totalHeight = ArrangeItems_LineMode_NoVirtualization(null, ref remainingHeight, ref verticalOffset, ref firstItemHeight, ref totalHeaderHeight, ref extentOffset, alternationCount, ref alternationIndex);
                // Without scroll-by-item, rows are converted through the average height. Example:
                // 2000 px over 100 rows is 20 px per row, a 300 px viewport is 15 rows, and offset
                // 4.5 puts the first item at -90 px.
                if (!scrollByItem)
                {
                    var pixelPerLine = extentOffset / totalHeaderHeight;
                    totalHeight = availableHeight / pixelPerLine;
                    if (offset > 0) firstItemHeight = -offset * pixelPerLine;
                }
            }

            _UpdatingLayout = false;
            // The flag is cleared before reporting, so handlers run from the report can schedule
            // layout again.
            this.OnLayoutUpdated(totalHeight, totalHeaderHeight, firstItemHeight);
        }


        /// <summary>
        /// Arranges one level. offset counts rows to skip within this parent's flattened subtree.
        /// extentOffset accumulates the negative pixel position of the first shown row.
        /// visibleIndex is the last assigned tree index, shared across the recursion. Returns the
        /// rows shown, the last one possibly fractional.
        /// </summary>
        private double ArrangeItems_LineMode_Virtual(AdvTreeNode parentNode, double offset, ref double remainingHeight, ref double extentOffset, ref int visibleIndex, int alternationCount, ref int alternationIndex)
        {
            var icm = parentNode == null ? (ItemContainerManager)this : parentNode.ItemContainerManager;
            int firstRealizedItemIndex = 0;
            int firstItemIndex = (int)Math.Floor(offset);
            double partialFirstItem = offset - firstItemIndex;
            if (firstItemIndex > 0)
            {
                // Converts the row offset into the child whose block holds the first row, leaving
                // firstItemIndex as the offset inside that block, where 0 is the child's own
                // header. If it is still positive, that header is above the viewport, so one whole
                // row is added to the hidden amount.
                firstRealizedItemIndex = this.CalculateRealizedItemIndex(parentNode, ref firstItemIndex);
                if (firstItemIndex > 0)
                    partialFirstItem += 1;
            }

            // Containers that were visible above the new first child in the previous pass are
            // virtualized, deferred.
            if (IsVirtualizing && firstRealizedItemIndex > icm.FirstVisibleIndex)
            {
                OnContainerVirtualizing(icm, icm.FirstVisibleIndex, firstRealizedItemIndex - 1, true);
            }

            var visibleHeight = (double)0;
            var lastVisibleItemIndex = firstRealizedItemIndex - 1;
            while (remainingHeight > 0 && lastVisibleItemIndex < icm.ItemCount - 1)
            {
                lastVisibleItemIndex++;
                var node = GetContainer(icm, lastVisibleItemIndex, remainingHeight);

                // Rows with collapsed visibility take no tree index and no height.
                if (node.Visibility == Visibility.Collapsed) continue;


                // Only rows at or below the first visible row get a tree index and an alternation
                // index. A header whose descendants start the viewport is skipped here.
                if (firstItemIndex <= 0)
                {
                    _TreeIndexedContainers[++visibleIndex] = node;
                    if (alternationCount > 1)
                    {
                        node.AlternationIndex = alternationIndex++;
                        if (alternationIndex >= alternationCount)
                            alternationIndex = 0;
                    }
                }

                var nodeHeight = node.HeaderHeight;


                // Example: offset 3.25 with a 20 px header shifts the row 5 px up, returns those 5
                // px to the remaining height and counts the row as 0.75.
                if (partialFirstItem > 0)
                {
                    extentOffset = extentOffset - nodeHeight * partialFirstItem;
                    remainingHeight = remainingHeight + nodeHeight * partialFirstItem;
                    visibleHeight -= partialFirstItem;
                }

                visibleHeight++;
                remainingHeight = remainingHeight - nodeHeight;
                // A partly shown last row counts as a fraction. Example: 10 px left for a 25 px
                // row gives -15, so 1 - 0.6 = 0.4 of a row.
                if (remainingHeight < 0)
                    visibleHeight += remainingHeight / nodeHeight;


                if (node.IsExpanded && remainingHeight > 0)
                {
                    var margin = new Thickness();
                    if (node.ItemsHost != null)
                        margin = node.ItemsHost.Margin;

                    // n is 1 when this node's header was hidden, so the items host's top margin is
                    // hidden too and moves the extent offset instead of using viewport height.
                    var n = Math.Min(1, partialFirstItem);
                    extentOffset = extentOffset - margin.Top * n;
                    remainingHeight = remainingHeight - margin.Top * (1 - n);
                    if (remainingHeight > 0)
                    {
                        // Child offsets exclude the parent's header row, hence the minus one; at 0
                        // the children start from their first item.
                        int childIndex = Math.Max(0, firstItemIndex - 1);

                        // When the node's AlternationCount is unset (as
                        // DependencyExtensions.IsUnsetValue judges it), its children continue the
                        // parent's stripe sequence by reference. Otherwise they restart at 0 with
                        // the node's own count.
                        if (DependencyExtensions.IsUnsetValue(AdvTreeNode.AlternationCountProperty, node, true))
                            visibleHeight += ArrangeItems_LineMode_Virtual(node, childIndex, ref remainingHeight, ref extentOffset, ref visibleIndex, alternationCount, ref alternationIndex);
                        else
                        {
                            int itemsHostAlternationIndex = 0;
                            visibleHeight += ArrangeItems_LineMode_Virtual(node, childIndex, ref remainingHeight, ref extentOffset, ref visibleIndex, node.AlternationCount, ref itemsHostAlternationIndex);
                        }
                        // Only the first subtree entered starts partway through; later siblings
                        // are arranged from their headers.
                        firstItemIndex = 0;

                        remainingHeight = remainingHeight - margin.Bottom;
                    }
                }

                partialFirstItem = 0;
            }


            // Containers at this level outside the new realized range are recycled, then the range
            // is recorded. When nothing was shown, the whole level is cleared instead.
            if (visibleHeight > 0)
            {
                foreach (AdvTreeNode child in icm.RealizedContainers.ToList())
                {
                    var itemIndex = icm.IndexFromContainer(child);
                    if (itemIndex < firstRealizedItemIndex || itemIndex > lastVisibleItemIndex)
                        PrepareContainerForReuse(icm, child, false, itemIndex);
                }
                icm.PurgeRecycledContainers();
                icm.SetVisibleRange(firstRealizedItemIndex, lastVisibleItemIndex);
            }
            else
                icm.Clear(false, false);
            return visibleHeight;
        }

        /// <summary>
        /// Realizes every container at this level and below. verticalOffset counts down by one per
        /// row: rows still above it push firstItemHeight negative by their full height, and the row
        /// it lands in splits its height. Example with 20 px rows and offset 1.5: row 0 adds -20,
        /// row 1 adds -10 and counts 0.5 visible.
        /// </summary>
        private double ArrangeItems_LineMode_NoVirtualization(AdvTreeNode parentNode, ref double remainingHeight, ref double verticalOffset, ref double firstItemHeight, ref double totalHeaderHeight, ref double extentOffset, int alternationCount, ref int alternationIndex)
        {
            var icm = parentNode == null ? (ItemContainerManager)this : parentNode.ItemContainerManager;
            var visibleHeight = (double)0;
            var itemIndex = -1;
            while (itemIndex < icm.ItemCount - 1)
            {
                itemIndex++;
                var node = GetContainer(icm, itemIndex, 0);

                if (node.Visibility == Visibility.Collapsed) continue;

                // A node counts as expanded here only when it also has items, so the margins of
                // empty expanded nodes are ignored.
                var isExpanded = node.HasItems && node.IsExpanded;
                var nodeHeight = node.HeaderHeight;
                var f = 1.0;
                totalHeaderHeight++;
                extentOffset += nodeHeight;

                if (verticalOffset > 0)
                {
                    if (verticalOffset >= 1)
                    {
                        firstItemHeight = firstItemHeight - nodeHeight;
                        f = 0;
                    }
                    else
                    {
                        f = 1.0 - verticalOffset;
                        firstItemHeight = firstItemHeight - verticalOffset * nodeHeight;
                        visibleHeight += f;
                        remainingHeight -= nodeHeight * f;
                    }
                }
                else if (remainingHeight > 0)
                {
                    if (remainingHeight > nodeHeight)
                    {
                        visibleHeight++;
                    }
                    else
                    {
                        visibleHeight += remainingHeight / nodeHeight;
                    }
                    remainingHeight -= nodeHeight;
                }

                verticalOffset = verticalOffset - 1;
                if (alternationCount > 1)
                {
                    node.AlternationIndex = alternationIndex++;
                    if (alternationIndex >= alternationCount)
                        alternationIndex = 0;
                }

                // The extent includes both items-host margins. The top margin goes to the first
                // item's offset in the hidden fraction (1 - f) and uses viewport height in the
                // shown fraction f.
                if (isExpanded)
                {
                    var margin = node.ItemsHost != null ? node.ItemsHost.Margin : new Thickness();
                    extentOffset = extentOffset + margin.Top + margin.Bottom;
                    firstItemHeight = firstItemHeight - margin.Top * (1.0 - f);
                    remainingHeight = remainingHeight - margin.Top * f;

                    // Registering every expanded node met here builds the outline from existing
                    // expansion, since no connect event may have registered it.
                    _ExpandedTracking.RegisterExpanded(node);

                    if (DependencyExtensions.IsUnsetValue(AdvTreeNode.AlternationCountProperty, node, true))
                        visibleHeight += ArrangeItems_LineMode_NoVirtualization(node, ref remainingHeight, ref verticalOffset, ref firstItemHeight, ref totalHeaderHeight, ref extentOffset, alternationCount, ref alternationIndex);
                    else
                    {
                        var itemsHostAlternationIndex = 0;
                        visibleHeight += ArrangeItems_LineMode_NoVirtualization(node, ref remainingHeight, ref verticalOffset, ref firstItemHeight, ref totalHeaderHeight, ref extentOffset, node.AlternationCount, ref itemsHostAlternationIndex);
                    }

                    // If the offset still lies beyond this subtree, the bottom margin is above the
                    // viewport as well; otherwise it uses visible height.
                    if (verticalOffset >= 0)
                        firstItemHeight = firstItemHeight - margin.Bottom;
                    else
                        remainingHeight = remainingHeight - margin.Bottom;
                }
            }
            // All items at this level are marked visible, because all were realized.
            icm.SetVisibleRange(0, itemIndex);
            return visibleHeight;
        }

        /// <summary>
        /// Returns the index of the child whose block (its row plus visible descendants) holds row
        /// itemIndex, and reduces itemIndex to the offset within that block. Example: blocks A = 4,
        /// B = 1, C = 3; row 5 gives C with offset 0, and row 2 gives A with offset 2. Past the
        /// end, ItemCount is returned and itemIndex is left unchanged.
        /// </summary>
        private int CalculateRealizedItemIndex(AdvTreeNode parentNode, ref int itemIndex)
        {
            int realizedItemIndex = 0;
            var icm = parentNode == null ? (ItemContainerManager)this : parentNode.ItemContainerManager;
            int parentHash = parentNode != null ? parentNode.Item.GetHashCode() : 0;
            var totalSubitemCount = 0;
            for (int childIndex = 0, itemCount = icm.ItemCount; childIndex < itemCount; childIndex++)
            {
                var item = icm.ItemFromIndex(childIndex);
                var subitemCount = _ExpandedTracking.GetVisibleCount(item) + 1;

                if (totalSubitemCount + subitemCount > itemIndex)
                {
                    itemIndex -= totalSubitemCount;
                    break;
                }
                realizedItemIndex++;
                totalSubitemCount += subitemCount;
            }
            return realizedItemIndex;
        }

        /// <summary>
        /// Lookup order: an already realized container (created outright when not virtualizing),
        /// then one recycled by the same manager, then a pooled node from any level, then a new
        /// one. The result is taken out of the pool so it cannot be handed out again.
        /// </summary>
        private AdvTreeNode GetContainer(ItemContainerManager icm, int index, double availableHeight)
        {
            var container = (AdvTreeNode)icm.ContainerFromIndex(index, !IsVirtualizing);
            if (container != null) return container;

            container = (AdvTreeNode)icm.GetRecycledContainer(index);

            if (container == null)
            {
                container = GetReusableContainer(icm, index, availableHeight);
            }

            if (container == null)
            {
                container = (AdvTreeNode)icm.ContainerFromIndex(index, true);
            }
            if (container != null && _ReusableContainers.Contains(container))
                _ReusableContainers.Remove(container);

            return container;
        }

        /// <summary>
        /// Chooses the pooled node whose panel already holds closest to the number of child rows
        /// this item could show, the smaller of its visible descendants and the rows that fit. The
        /// smallest count at or above the target is preferred, otherwise the closest below, and an
        /// exact match stops the search. Example: target 3, pool counts 0, 7, 4, 3 pick 0, then 7,
        /// 4 and finally 3.
        /// </summary>
        private AdvTreeNode GetReusableContainer(ItemContainerManager newContainerManager, int index, double availableHeight)
        {
            AdvTreeNode reusableContainer = null;
            var item = newContainerManager.ItemFromIndex(index);
            var totalSubitemCount = _ExpandedTracking.GetVisibleCount(item);

            foreach (var container in _ReusableContainers.ToArray())
            {
                var profitableSubExtent = Math.Min(totalSubitemCount, availableHeight / container.HeaderHeight);
                if (reusableContainer == null)
                {
                    reusableContainer = container;
                    continue;
                }
                if (container.ItemContainerManager.PanelChildCount >= profitableSubExtent)
                {
                    if (container.ItemContainerManager.PanelChildCount < reusableContainer.ItemContainerManager.PanelChildCount || reusableContainer.ItemContainerManager.PanelChildCount < profitableSubExtent)
                        reusableContainer = container;
                }
                else
                {
                    if (profitableSubExtent - container.ItemContainerManager.PanelChildCount < Math.Abs(profitableSubExtent - reusableContainer.ItemContainerManager.PanelChildCount))
                        reusableContainer = container;
                }

                if (reusableContainer.ItemContainerManager.PanelChildCount == profitableSubExtent)
                    break;
            }

            if (reusableContainer != null)
            {
                _ReusableContainers.Remove(reusableContainer);
                // A node still connected under another manager is first taken out of that
                // manager's recycled set, then re-indexed under the new one.
                if (reusableContainer.IsConnected)
                {
                    var containerManager = GetContainerManager(reusableContainer);
                    if (containerManager != newContainerManager)
                        containerManager.TryRemoveRecycled(reusableContainer);
                }
                newContainerManager.ReuseContainer(reusableContainer, index);
            }
            return reusableContainer;
        }

        /// <summary>
        /// Runs on collapse: every realized child and its descendants are recycled at once rather
        /// than deferred, and the child range is reset.
        /// </summary>
        private void VirtualizeChildContainers(AdvTreeNode node)
        {
            foreach (AdvTreeNode child in node.ItemContainerManager.RealizedContainers.ToList())
            {
                PrepareContainerForReuse(node.ItemContainerManager, child, false);
            }
            node.ItemContainerManager.PurgeRecycledContainers();
            node.ItemContainerManager.ResetVisibleRange();
        }

        /// <summary>
        /// Visits map keys from highest to lowest and stops at LastVisibleTreeIndex minus the
        /// upward shift. Consecutive rows sharing a parent are gathered into one index range.
        /// Because the walk descends, lastItemIndex is fixed when a group starts and firstItemIndex
        /// moves down. Each range is virtualized, deferred, when the parent changes and once more
        /// at the end; disconnected rows are just dropped from the map.
        /// </summary>
        private void RemoveHiddenTopContainers(int index)
        {
            IItemsControl itemsControl = null;
            int firstItemIndex = 0, lastItemIndex = 0;
            foreach (var treeId in _TreeIndexedContainers.Keys.OrderByDescending(i => i).ToList())
            {
                if (treeId <= LastVisibleTreeIndex - (FirstVisibleTreeIndex - index)) break;

                var node = _TreeIndexedContainers[treeId];
                if (node.IsConnected)
                {
                    var icm = (IItemsControl)node.ParentNode ?? node.ParentTree;
                    if (icm != itemsControl)
                    {
                        if (itemsControl != null)
                            OnContainerVirtualizing(itemsControl.ItemContainerManager, firstItemIndex, lastItemIndex, true);
                        itemsControl = icm;
                        firstItemIndex = lastItemIndex = itemsControl.ItemContainerManager.IndexFromContainer(node);
                    }
                    else
                        firstItemIndex = itemsControl.ItemContainerManager.IndexFromContainer(node);
                }
                else
                    _TreeIndexedContainers.Remove(treeId);
            }
            if (itemsControl != null)
                OnContainerVirtualizing(itemsControl.ItemContainerManager, firstItemIndex, lastItemIndex, true);
        }

        /// <summary>
        /// Clamps the range to the last item index and recycles each realized container in it.
        /// Returns true only if every one was virtualized.
        /// </summary>
        private bool OnContainerVirtualizing(ItemContainerManager icm, int firstIndex, int lastIndex, bool deferVirtualization)
        {
            if (firstIndex > icm.ItemCount - 1)
                firstIndex = icm.ItemCount - 1;
            if (lastIndex > icm.ItemCount - 1)
                lastIndex = icm.ItemCount - 1;

            bool virtualized = true;
            for (int index = firstIndex; index <= lastIndex; index++)
            {
                var child = icm.ContainerFromIndex(index, false) as AdvTreeNode;
                if (child != null)
                    virtualized &= PrepareContainerForReuse(icm, child, deferVirtualization, index);
            }

            return virtualized;
        }

        /// <summary>
        /// Depth-first: the realized children of an expanded container are recycled and its child
        /// range reset before the container itself. The container is virtualized only if all its
        /// descendants were, and that result is passed up. index is -1 where the caller has not
        /// looked it up.
        /// </summary>
        private bool PrepareContainerForReuse(ItemContainerManager icm, AdvTreeNode container, bool deferVirtualization, int index = -1)
        {
            var virtualized = true;

            if (container.IsExpanded)
            {
                foreach (AdvTreeNode child in container.ItemContainerManager.RealizedContainers.ToArray())
                {
                    virtualized &= PrepareContainerForReuse(container.ItemContainerManager, child, deferVirtualization);
                }
                container.ItemContainerManager.ResetVisibleRange();
            }

            if (virtualized)
                virtualized = icm.Virtualize(container, index, deferVirtualization, false);

            return virtualized;
        }

        /// <summary>
        /// The Contains check keeps the pool free of duplicates.
        /// </summary>
        private void SaveReusableContainer(AdvTreeNode node)
        {
            if (!_ReusableContainers.Contains(node))
                _ReusableContainers.Add(node);
        }
        /// <summary>
        /// Walks backwards so RemoveAt does not shift entries not yet visited. A pooled node still
        /// attached to a parent is detached, through its manager's recycled set if connected,
        /// otherwise straight from its panel, which requires that parent to be a Panel. Only the
        /// first _ReusableContainerCount entries are kept.
        /// </summary>
        private void _UpdateReusableContainers()
        {
            for (int index = _ReusableContainers.Count - 1; index >= 0; index--)
            {
                var container = _ReusableContainers[index];
                if (container.Parent != null)
                {
                    var icm = GetContainerManager(container);
                    if (icm != null)
                        icm.TryRemoveRecycled(container);
                    else
                        ((Panel)container.Parent).Children.Remove(container);
                }

                if (index >= _ReusableContainerCount)
                    _ReusableContainers.RemoveAt(index);
            }
        }
        /// <summary>
        /// Returns null for a disconnected node, the tree's manager for a root-level node, and
        /// otherwise the parent node's manager.
        /// </summary>
        private ItemContainerManager GetContainerManager(AdvTreeNode node)
        {
            if (!node.IsConnected) return null;
            if (node.ParentNode == null) return node.ParentTree.ItemContainerManager;
            return node.ParentNode.ItemContainerManager;
        }

        #endregion

        #region ExpansionTracker

        /// <summary>
        /// Keeps one record per item hash code, with key 0 reserved for the root record, which has
        /// no item. Records form a tree through parent and Children. Each record's visibleCount is
        /// the item count at its level, and its GetVisibleCount adds the counts of expanded,
        /// attached children. Collapsed records are kept when they still carry expanded
        /// descendants.
        /// </summary>
        private class ExpansionTracker
        {
            private AdvTreeItemContainerManager _Owner;
            private Dictionary<int, ExpansionRecord> _Outline = new Dictionary<int, ExpansionRecord>();
            public ExpansionTracker(AdvTreeItemContainerManager owner)
            {
                _Owner = owner;
                // The root starts expanded with the current root item count; item-change events
                // keep that count up to date.
                var root = new ExpansionRecord(0, null) { visibleCount = _Owner.ItemCount };
                _Outline[0] = root;
            }

            /// <summary>
            /// True only while a record exists and is not collapsed; an item never expanded has no
            /// record.
            /// </summary>
            public bool IsExpanded(object item)
            {
                int itemHash = item.GetHashCode();
                return _Outline.ContainsKey(itemHash) && !_Outline[itemHash].isCollapsed;
            }

            /// <summary>
            /// Yields the child indices of records under the node, in the order they were added.
            /// </summary>
            public IEnumerable<int> GetChildIndices(AdvTreeNode node = null)
            {
                var nodeHash = node != null ? node.Item.GetHashCode() : 0;
                if (_Outline.ContainsKey(nodeHash))
                {
                    return _Outline[nodeHash].Children.Select(r => r.childIndex);
                }

                return Enumerable.Empty<int>();
            }

            /// <summary>
            /// A new record takes the node's child count and its index in its parent level, then is
            /// linked to the root through __RelinkRecord__. An existing record is reopened and
            /// refreshed instead.
            /// </summary>
            public void RegisterExpanded(AdvTreeNode node)
            {
                var nodeHash = node.Item.GetHashCode();
                var record = _Outline.ContainsKey(nodeHash) ? _Outline[nodeHash] : null;
                if (record == null)
                {
                    var index = node.ParentNode != null ? node.ParentNode.ItemContainerManager.IndexFromContainer(node) : _Owner.IndexFromContainer(node);
                    record = new ExpansionRecord(nodeHash, node.Item) { visibleCount = node.ItemContainerManager.ItemCount, childIndex = index };
                    _Outline[nodeHash] = record;
                    __RelinkRecord__(record, node);
                }
                else
                {
                    __UpdateRecord__(record, node);
                }
            }
            /// <summary>
            /// The non-recursive form turns a record that still has children into a collapsed
            /// record and erases one without children.
            /// </summary>
            public void RegisterCollapsed(AdvTreeNode node, bool recursive)
            {
                var nodeHash = node.Item.GetHashCode();
                if (!_Outline.ContainsKey(nodeHash)) return;
                var record = _Outline[nodeHash];
                __Collapse_EraseRecord__(_Outline[nodeHash], recursive);
            }

            public void OnItemsRemoved(AdvTreeNode node, int index)
            {
                var nodeHash = node != null ? node.Item.GetHashCode() : 0;
                if (_Outline.ContainsKey(nodeHash))
                {
                    var record = _Outline[nodeHash];
                    var icm = node != null ? node.ItemContainerManager : (ItemContainerManager)_Owner;
                    // Read from the manager after the change, so the count already excludes the
                    // removed item.
                    record.visibleCount = icm.ItemCount;

                    if (record.HasChildren)
                    {
                        for (int childIndex = record.Children.Count - 1; childIndex >= 0; childIndex--)
                        {
                            var childRecord = record.Children[childIndex];
                            // The record at the removed index goes; sibling indices after it
                            // are shifted down by one.
                            if (childRecord.childIndex == index)
                            {
                                __Remove(childRecord);
                            }
                            else if (childRecord.childIndex > index)
                            {
                                childRecord.childIndex--;
                            }
                        }
                    }
                }
            }

            /// <summary>
            /// Only the level's item count is refreshed here.
            /// </summary>
            public void OnItemsAdded(AdvTreeNode node, int index)
            {
                var nodeHash = node != null ? node.Item.GetHashCode() : 0;
                if (_Outline.ContainsKey(nodeHash))
                {
                    var icm = node != null ? node.ItemContainerManager : (ItemContainerManager)_Owner;
                    var record = _Outline[nodeHash];
                    record.visibleCount = icm.ItemCount;
                }
            }

            /// <summary>
            /// Retargets the first child record found at the old index and stops; other records
            /// keep their indices.
            /// </summary>
            public void OnItemsMoved(AdvTreeNode node, int index, int targetIndex)
            {
                var nodeHash = node != null ? node.Item.GetHashCode() : 0;
                if (_Outline.ContainsKey(nodeHash))
                {
                    var record = _Outline[nodeHash];
                    if (record.HasChildren)
                    {
                        foreach (var childRecord in record.Children)
                        {
                            if (childRecord.childIndex == index)
                            {
                                childRecord.childIndex = targetIndex;
                                return;
                            }
                        }
                    }
                }
            }

            /// <summary>
            /// Re-resolves each child record by its item. Found in the view, it takes the new
            /// index. Still in the underlying collection but not in the view, it becomes detached
            /// with index -1 and drops out of counts. Otherwise the record is removed.
            /// </summary>
            public void OnItemsReset(AdvTreeNode node)
            {
                var nodeHash = node != null ? node.Item.GetHashCode() : 0;
                if (!_Outline.ContainsKey(nodeHash)) return;

                var icm = node != null ? node.ItemContainerManager : (ItemContainerManager)_Owner;
                var record = _Outline[nodeHash];
                record.visibleCount = icm.ItemCount;
                if (!record.HasChildren) return;


                for (int index = record.Children.Count - 1; index >= 0; index--)
                {
                    var childRecord = record.Children[index];
                    var childItem = childRecord.Item;
                    int itemIndex = childItem != null ? icm.IndexFromItem(childItem) : -1;
                    if (itemIndex >= 0)
                    {
                        childRecord.childIndex = itemIndex;
                        childRecord.isDetached = false;
                    }
                    else if (icm.UnderlyingCollectionContains(childItem))
                    {
                        childRecord.childIndex = -1;
                        childRecord.isDetached = true;
                    }
                    else
                    {
                        record.Children.RemoveAt(index);
                        _Outline.Remove(childRecord.key);
                    }
                }
            }

            /// <summary>
            /// The root's count includes the root item rows themselves, while a node's count covers
            /// only its descendants.
            /// </summary>
            public int GetVisibleCount(AdvTreeNode node = null)
            {
                if (node != null) return GetVisibleCount(node.Item);
                return _Outline[0].GetVisibleCount();
            }
            /// <summary>
            /// A null item maps to key 0, the root record. An item with no record contributes 0.
            /// </summary>
            public int GetVisibleCount(object item)
            {
                int itemHash = item != null ? item.GetHashCode() : 0;

                if (_Outline.ContainsKey(itemHash))
                    return _Outline[itemHash].GetVisibleCount();

                return 0;
            }

            /// <summary>
            /// Returns index plus the visible descendants of attached expanded siblings before it,
            /// which is the row offset of that child within its parent's block. Example: index 2
            /// with an expanded sibling at 0 showing 3 rows gives 5.
            /// </summary>
            public int CountBeforeIndex(AdvTreeNode node, int index)
            {
                var sum = index;
                var nodeHash = node != null ? node.Item.GetHashCode() : 0;
                if (_Outline.ContainsKey(nodeHash))
                {
                    var rootRecord = _Outline[nodeHash];
                    if (rootRecord.HasChildren)
                    {
                        foreach (var record in rootRecord.Children.Where(r => !r.isDetached && r.childIndex < index))
                        {
                            sum += record.GetVisibleCount();
                        }
                    }
                }
                return sum;
            }

            /// <summary>
            /// Removes the record and its whole subtree from the dictionary and from its parent's
            /// list. Clearing each child's parent before recursing stops the child from removing
            /// itself from the list being enumerated.
            /// </summary>
            private void __Remove(ExpansionRecord record)
            {
                if (!_Outline.ContainsKey(record.key)) return;

                _Outline.Remove(record.key);
                if(record.parent!=null && record.parent.Children.Contains(record))
                    record.parent.Children.Remove(record);

                foreach (var child in record.Children)
                {
                    child.parent = null;
                    __Remove(child);
                }
            }

            /// <summary>
            /// Walks up from the new record, creating a collapsed record for each ancestor without
            /// one, each with its index and child count, until an existing record is reached; the
            /// root at key 0 always ends the walk. The collapsed ancestors add no rows until they
            /// are expanded themselves.
            /// </summary>
            private void __RelinkRecord__(ExpansionRecord childRecord, AdvTreeNode childNode)
            {
                var record = childRecord;
                int parentHash = 0;
                var parentNode = childNode.ParentNode;
                if (parentNode != null)
                    parentHash = parentNode.Item.GetHashCode();

                var treeRecord = _Outline.ContainsKey(parentHash) ? _Outline[parentHash] : null;
                while (treeRecord == null)
                {
                    var index = parentNode.ParentNode != null ? parentNode.ParentNode.ItemContainerManager.IndexFromContainer(parentNode) : _Owner.IndexFromContainer(parentNode);
                    treeRecord = new ExpansionRecord(parentHash, parentNode.Item) { isCollapsed = true, childIndex = index, visibleCount = parentNode.ItemContainerManager.ItemCount };
                    record.parent = treeRecord;
                    treeRecord.Children.Add(record);
                    _Outline.Add(parentHash, treeRecord);

                    record = treeRecord;
                    parentNode = parentNode.ParentNode;
                    if (parentNode != null)
                    {
                        parentHash = parentNode.Item.GetHashCode();
                        treeRecord = _Outline.ContainsKey(parentHash) ? _Outline[parentHash] : null;
                    }
                    else
                    {
                        parentHash = 0;
                        treeRecord = _Outline[parentHash];
                    }
                }

                // Links the last record of the chain under the first existing ancestor, skipping
                // the add if it is already there.
                record.parent = treeRecord;
                if (!treeRecord.Children.Contains(record))
                    treeRecord.Children.Add(record);
            }

            /// <summary>
            /// Reopens the record when the node is expanded. When the node's item count differs
            /// from the stored one, each child record is re-matched against the node's items:
            /// matches get the current index and missing items are removed with their subtrees.
            /// </summary>
            private void __UpdateRecord__(ExpansionRecord record, AdvTreeNode node)
            {
                if (node.IsExpanded) record.isCollapsed = false;
                if (record.visibleCount != node.ItemContainerManager.ItemCount)
                {
                    record.visibleCount = node.ItemContainerManager.ItemCount;

                    for (int recordIndex = record.Children.Count - 1; recordIndex >= 0; recordIndex--)
                    {
                        var childRecord = record.Children[recordIndex];
                        int index;
                        if (!__Contains(node.Items, childRecord.Item, childRecord.key, out index))
                        {
                            __Remove(childRecord);
                        }
                        else
                        {
                            if (childRecord.childIndex != index)
                                childRecord.childIndex = index;
                        }
                    }
                }
            }

            /// <summary>
            /// Matches a live item by Contains and IndexOf. When the weak reference has died and
            /// item is null, the list is scanned for an item with the recorded hash, and index ends
            /// at that item's position.
            /// </summary>
            static private bool __Contains(ItemsCollection list, object item, int hashCode, out int index)
            {
                index = -1;
                if (item != null)
                {
                    if (list.Contains(item))
                    {
                        index = list.IndexOf(item);
                        return true;
                    }
                    return false;
                }
                else
                {
                    foreach (var childItem in list)
                    {
                        index++;
                        if (childItem.GetHashCode() == hashCode)
                            return true;
                    }
                    return false;
                }
            }
            
            /// <summary>
            /// A record that is already collapsed survives this call, which keeps collapsed
            /// ancestors of expanded descendants in place.
            /// </summary>
            private void __Collapse_EraseRecord__(ExpansionRecord record, bool recursive)
            {
                if (record.HasChildren)
                {
                    if (recursive)
                        foreach (var childRecord in record.Children)
                            __Collapse_EraseRecord__(childRecord, recursive);
                    else
                        record.isCollapsed = true;
                }

                if (!record.isCollapsed)
                {
                    if (record.parent != null)
                        record.parent.Children.Remove(record);

                    _Outline.Remove(record.key);
                }
            }

            /// <summary>
            /// Holds the item only through a WeakReference, so the outline does not keep removed
            /// items alive; key keeps the hash for matching after collection.
            /// </summary>
            private class ExpansionRecord
            {
                private WeakReference _Item;

                public ExpansionRecord(int itemHash, object item)
                {
                    key = itemHash;
                    if (item != null)
                        _Item = new WeakReference(item);
                }

                public int key;

                /// <summary>
                /// Number of direct child items at this record's level, not counting deeper rows.
                /// </summary>
                public int visibleCount;

                /// <summary>
                /// Position among the parent's items; -1 when detached or never set.
                /// </summary>
                public int childIndex = -1;

                /// <summary>
                /// A collapsed record contributes no rows but keeps its children, so their
                /// expansion returns when it is reopened.
                /// </summary>
                public bool isCollapsed;

                /// <summary>
                /// Detached records are skipped by GetVisibleCount and CountBeforeIndex.
                /// </summary>
                public bool isDetached;

                public object Item
                {
                    get
                    {
                        if (_Item != null && _Item.IsAlive)
                            return _Item.Target;
                        return null;
                    }
                }

                public ExpansionRecord parent;

                private List<ExpansionRecord> _Children;

                /// <summary>
                /// Created on first access; HasChildren checks the field directly so that testing
                /// does not allocate.
                /// </summary>
                public List<ExpansionRecord> Children
                {
                    get
                    {
                        if (_Children == null)
                            _Children = new List<ExpansionRecord>();
                        return _Children;
                    }
                }

                public bool HasChildren
                {
                    get { return _Children != null && _Children.Count > 0; }
                }

                /// <summary>
                /// Recursive row count. Example: a record with 3 items and one expanded, attached
                /// child having 2 items returns 5; a collapsed record returns 0.
                /// </summary>
                public int GetVisibleCount()
                {
                    if (isCollapsed == false)
                    {
                        var sum = visibleCount;
                        if (HasChildren)
                        {
                            foreach (var child in Children)
                            {
                                if (child.isCollapsed == false && !child.isDetached)
                                    sum += child.GetVisibleCount();
                            }
                        }
                        return sum;
                    }
                    return 0;
                }
            }
        }

        #endregion
    }
}
