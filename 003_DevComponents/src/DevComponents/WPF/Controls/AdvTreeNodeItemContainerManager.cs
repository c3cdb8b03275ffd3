/*
 * Manages the item containers for the children of one AdvTreeNode and extends container lookup
 * from the node's direct items to its whole subtree. ContainerFromItem first checks the node's own
 * items. Otherwise it searches depth-first through nested node managers with FindContainerInTree,
 * trying without creating containers before it tries with creation. Virtualizing events left
 * unhandled here go to the owning tree's manager, which is captured at construction.
 * ExistingDescendentNodes walks the containers that already exist, passing only through expanded
 * nodes.
 */
using System.Collections.Generic;
using System.Linq;
using System.Windows;

namespace DevComponents.WPF.Controls
{
public class AdvTreeNodeItemContainerManager : ItemContainerManager
{
    private AdvTreeItemContainerManager _anchor;

    public AdvTreeNodeItemContainerManager(AdvTreeNode node) : base(node)
    {
        // node.ParentTree must be set when this runs. _anchor stays null when the tree's manager
        // is not an AdvTreeItemContainerManager, and event forwarding is then skipped.
        this._anchor = node.ParentTree.ItemContainerManager as AdvTreeItemContainerManager;
    }

    public override bool IsVirtualizing
    {
        get
        {
            var host = (AdvTreeNode)this.HostContainer;
            // A node that is not connected to a tree always reports virtualizing. A connected node
            // reports it only when its tree uses Recycling mode.
            if (!host.IsConnected)
                return true;
            
            return host.ParentTree is not null &&
                   host.ParentTree.VirtualizingMode == VirtualizingMode.Recycling;
        }
    }

    /// <summary>
    /// Gets the container that represents the specified item.
    /// </summary>
    /// <param name="item">The item to get the container for.</param>
    /// <param name="create">true to create the container if it does not exist; otherwise, false.</param>
    public override FrameworkElement ContainerFromItem(object item, bool create)
    {
        if (IndexFromItem(item) >= 0)
            return base.ContainerFromItem(item, create);

        // The first pass creates nothing, so an item already realized somewhere in the subtree is
        // found without generating containers. The second pass, which generates containers as it
        // descends, runs only when the first pass fails and create is true.
        var node = FindContainerInTree(this, item, false, false);
        if (node is null && create) 
            node = FindContainerInTree(this, item, true, false);

        return node;
    }

    public override object ItemFromContainer(FrameworkElement container)
    {
        return ((AdvTreeNode)container).Item;
    }

    protected override void OnContainerVirtualizing(ItemContainerEventArgs e)
    {
        base.OnContainerVirtualizing(e);
        if (!e.Handled && this._anchor is not null)
            this._anchor.HandleContainerVirtualizing(e);
    }

    /// <summary>
    /// Gets an enumerable that returns all existing (already generated) AdvTreeNodes recursively.
    /// </summary>
    public IEnumerable<AdvTreeNode> ExistingDescendentNodes
    {
        get
        {
            foreach (var node in this.VisibleContainers.Cast<AdvTreeNode>())
            {
                yield return node;
                // Collapsed nodes are not descended into, so their generated children are left
                // out.
                if (node.IsExpanded)
                {
                    foreach (var descendent in ((AdvTreeNodeItemContainerManager) node.ItemContainerManager).ExistingDescendentNodes)
                        yield return descendent;
                }
            }
        }
    }

    /// <summary>
    /// Depth-first search. It returns this manager's container when the item is a direct item.
    /// Otherwise it visits each child index in order and recurses into that child's manager,
    /// returning the first match or null. With create false, unrealized children come back null and
    /// their subtrees are skipped. With ensureVisible, only expanded nodes are searched.
    /// </summary>
    internal static AdvTreeNode FindContainerInTree(ItemContainerManager manager, object item, bool create, bool ensureVisible)
    {
        if (manager.IndexFromItem(item) >= 0)
        {
            return manager.ContainerFromItem(item, create) as AdvTreeNode;
        }
        int i = 0;
        while (i < manager.ItemCount)
        {
            var advTreeNode = manager.ContainerFromIndex(i, create) as AdvTreeNode;
            if (advTreeNode is not null)
            {
                if (!ensureVisible || advTreeNode.IsExpanded)
                {
                    var value = FindContainerInTree(advTreeNode.ItemContainerManager, item, create, ensureVisible);
                    if (value is not null)
                        return value;
                }
            }
            i++;
        }
        return null;
    }
}
}
