/*
 * Decides where items dragged over an AdvTree land and inserts them there. GetTargetNode maps the
 * pointer to a node and a mode, and GetTargetItems maps those to the list that receives the items.
 * CanDrop, UpdateAdorner and DoDrop each recompute both from the same pointer position, so the
 * adorner marks the place DoDrop uses. DraggedItems turns the drag data into a sequence of items.
 * When the drag handler's source is this same tree, DoDrop takes each item out of its current list
 * before inserting it.
 */
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;

namespace DevComponents.WPF.Controls
{
    /// <summary>
    /// Drop handling of an AdvTree: the dragged item (or items) go before or after the node under the
    /// pointer (upper or lower quarter of its header) or into it as children (the middle). A node is
    /// never dropped into itself or its own descendants.
    /// </summary>
    public class AdvTreeDropHandler : DropHandler
    {
        private AdvTree Tree
        {
            get { return (AdvTree)DropTarget; }
        }

        protected internal override bool CanDrop(Point mousePosition)
        {
            if (Data == null)
                return false;
            InsertionAdornerMode mode;
            AdvTreeNode node = GetTargetNode(mousePosition, out mode);
            if (node == null)
                return Tree.Items.ControlsSourceCollection;
            ItemsCollection items = GetTargetItems(node, mode);
            if (items == null || !items.ControlsSourceCollection)
                return false;
            // Dropping a node into itself or below itself would cut it off the tree.
            foreach (object item in DraggedItems())
            {
                // Walks from the target node up to the root. A match on the target itself is
                // rejected only for InsertInto, so a node may still go just before or after
                // itself. A match on any ancestor is always rejected.
                for (AdvTreeNode n = node; n != null; n = n.ParentNode)
                {
                    if (Equals(n.Item, item) && (n != node || mode == InsertionAdornerMode.InsertInto))
                        return false;
                }
            }
            return true;
        }

        protected override IDragDropAdorner CreateAdorner()
        {
            IDragDropAdorner adorner = base.CreateAdorner();
            // Falls back to a vertical insertion adorner when the base handler creates none.
            if (adorner == null)
                adorner = new InsertionAdorner(DropTarget, Orientation.Vertical);
            return adorner;
        }

        protected override void UpdateAdorner(Point mousePosition)
        {
            InsertionAdornerMode mode;
            AdvTreeNode node = GetTargetNode(mousePosition, out mode);
            InsertionAdorner insertion = DropAdorner as InsertionAdorner;
            if (insertion != null)
            {
                insertion.Mode = mode;
                insertion.ReferenceElement = node;
            }
            if (node == null)
            {
                RemoveAdorner();
                return;
            }
            // The offset is relative to the tree. InsertBefore keeps the header's top edge,
            // InsertAfter moves down one header height, and InsertInto covers the whole header.
            Point origin = node.TranslatePoint(new Point(), DropTarget);
            DropAdorner.Width = node.ActualWidth;
            if (mode == InsertionAdornerMode.InsertInto)
                DropAdorner.Height = node.HeaderHeight;
            else if (mode == InsertionAdornerMode.InsertAfter)
                origin.Y += node.HeaderHeight;
            DropAdorner.SetPosition(origin);
        }

        protected override void DoDrop(Point mousePosition)
        {
            InsertionAdornerMode mode;
            AdvTreeNode node = GetTargetNode(mousePosition, out mode);
            ItemsCollection target = node != null ? GetTargetItems(node, mode) : Tree.Items;
            if (target == null)
                return;
            List<object> items = DraggedItems().ToList();
            bool move = ActiveDragHandler != null && ActiveDragHandler.DragSource == DropTarget;
            // Appending at the end is the default, used over empty space and for InsertInto.
            int index = target.Count;
            if (node != null && mode != InsertionAdornerMode.InsertInto)
            {
                index = target.IndexOf(node.Item);
                if (mode == InsertionAdornerMode.InsertAfter)
                    index++;
            }
            foreach (object item in items)
            {
                if (move)
                {
                    // An item moved within the tree leaves its old place first; a place before the
                    // drop position in the same list shifts the drop position.
                    ItemsCollection source = FindOwningItems(item);
                    if (source != null)
                    {
                        int oldIndex = source.IndexOf(item);
                        source.Remove(item);
                        // Example: an item moves from index 1 to drop index 4 in the same list.
                        // After its removal the old index 4 is 3, so the insert goes to 3.
                        if (source == target && oldIndex >= 0 && oldIndex < index)
                            index--;
                    }
                }
                // Post-increment places several dragged items one after another in their dragged
                // order.
                target.Insert(index++, item);
            }
            // Expanding the node shows the children that were just added.
            if (node != null && mode == InsertionAdornerMode.InsertInto)
                node.IsExpanded = true;
        }

        /// <summary>
        /// The node whose header is under the pointer, and where relative to it the drop goes.
        /// </summary>
        private AdvTreeNode GetTargetNode(Point mousePosition, out InsertionAdornerMode mode)
        {
            // InsertAfter is the mode reported when no node is under the pointer.
            mode = InsertionAdornerMode.InsertAfter;
            AdvTreeNode node = Tree.GetNodeAt(mousePosition);
            if (node == null)
                return null;
            double header = node.HeaderHeight;
            double y = DropTarget.TranslatePoint(mousePosition, node).Y;
            // y is measured from the node's top. With a 20-pixel header, y below 5 gives
            // InsertBefore, and above 15 on a collapsed node gives InsertAfter. Anything else
            // gives InsertInto, so an expanded node's lower quarter also means InsertInto.
            if (y < header / 4)
                mode = InsertionAdornerMode.InsertBefore;
            else if (y > header * 3 / 4 && !node.IsExpanded)
                mode = InsertionAdornerMode.InsertAfter;
            else
                mode = InsertionAdornerMode.InsertInto;
            return node;
        }

        private ItemsCollection GetTargetItems(AdvTreeNode node, InsertionAdornerMode mode)
        {
            if (mode == InsertionAdornerMode.InsertInto)
                return node.Items;
            // Top-level nodes have no parent node, so their siblings are the tree's root items.
            return node.ParentNode != null ? node.ParentNode.Items : Tree.Items;
        }

        private ItemsCollection FindOwningItems(object item)
        {
            if (Tree.Items.Contains(item))
                return Tree.Items;
            AdvTreeNode node = Tree.FindNode(item, AdvTreeNodeSearchMethod.NodeTraversal, false);
            // An item not found in the tree yields null, and DoDrop then inserts it without
            // removing anything.
            if (node == null)
                return null;
            return node.ParentNode != null ? node.ParentNode.Items : Tree.Items;
        }

        private IEnumerable<object> DraggedItems()
        {
            object data = Data;
            if (data == null)
                yield break;
            IEnumerable list = data as IEnumerable;
            // A string is enumerable as characters but is treated here as a single item.
            if (list != null && !(data is string))
            {
                foreach (object item in list.Cast<object>().ToList())
                    yield return item;
            }
            else
            {
                yield return data;
            }
        }
    }
}
