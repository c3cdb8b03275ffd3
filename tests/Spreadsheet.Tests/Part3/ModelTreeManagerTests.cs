/*
 * Checks the parent rules of ModelItem, and how ModelTreeManager marks items as attached when
 * their subtree joins or leaves the root.
 */
using System;
using Xunit;

namespace Spreadsheet.Tests.Part3
{
    public class ModelTreeManagerTests
    {
        [Fact]
        public void AnItemHasOneParent()
        {
            var first = new ModelItem();
            var second = new ModelItem();
            var child = new ModelItem();
            // Once child belongs to first, adding it to second throws and child keeps its first
            // parent.
            first.Children.Add(child);
            Assert.Throws<ArgumentException>(() => second.Children.Add(child));
            Assert.Same(first, child.Parent);
        }

        [Fact]
        public void AnItemCannotBecomeAChildOfItsOwnDescendant()
        {
            var parent = new ModelItem();
            var child = new ModelItem();
            parent.Children.Add(child);
            // Adding an ancestor under its own descendant would make a cycle, so it throws and
            // parent is left without a parent.
            Assert.Throws<ArgumentException>(() => child.Children.Add(parent));
            Assert.Null(parent.Parent);
        }

        [Fact]
        public void SubtreesFollowTheirParentInAndOutOfTheTree()
        {
            // The manager is built with null and then given a root; items placed under that root
            // count as attached.
            var manager = new ModelTreeManager(null);
            var root = new ModelItem();
            manager.Root = root;
            var child = new ModelItem();
            var grandchild = new ModelItem();
            child.Children.Add(grandchild);

            // The grandchild was added before its parent joined the tree, and attaching the parent
            // attaches the whole subtree.
            root.Children.Add(child);
            Assert.True(grandchild.IsAttached);

            // Clearing the root's children detaches everything below them, and the removed child
            // loses its parent.
            root.Children.Clear();
            Assert.False(child.IsAttached);
            Assert.False(grandchild.IsAttached);
            Assert.Null(child.Parent);
        }
    }
}
