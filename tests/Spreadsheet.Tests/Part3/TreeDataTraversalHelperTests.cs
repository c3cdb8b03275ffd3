/*
 * Tests a search that walks a tree of items and the lists they hold, returning the first item that
 * matches a predicate. The search fills a Stack with the route to that item, passed in by ref.
 */
using System.Collections;
using System.Collections.Generic;
using DevComponents.WPF.Controls;
using Xunit;

namespace Spreadsheet.Tests.Part3
{
    public class TreeDataTraversalHelperTests
    {
        public class Node
        {
            public string Name { get; set; }
            public List<Node> Children { get; set; } = new List<Node>();
        }

        /// <summary>
        /// Holder gives the predicate nothing to match itself; its ints can be reached only through
        /// the Numbers list.
        /// </summary>
        public class Holder
        {
            public List<int> Numbers { get; set; } = new List<int>();
        }

        [Fact]
        public void FindsNestedItemAndStacksPathWithRootOnTop()
        {
            var leaf = new Node { Name = "leaf" };
            var middle = new Node { Name = "middle", Children = { leaf } };
            var root = new Node { Name = "root", Children = { middle } };
            var path = new Stack();

            var found = new TreeDataTraversalHelper().FindItemInTree<Node>(new[] { root }, n => n.Name == "leaf", ref path);

            Assert.Same(leaf, found);
            // Stack.ToArray lists items from the top down. The root comes first, so it is on top,
            // and the found leaf comes last.
            Assert.Equal(new object[] { root, middle, leaf }, path.ToArray());
        }

        [Fact]
        public void MissReturnsDefaultAndLeavesPathEmpty()
        {
            var path = new Stack();
            var root = new Node { Name = "root" };

            Assert.Null(new TreeDataTraversalHelper().FindItemInTree<Node>(new[] { root }, n => n.Name == "x", ref path));
            // A miss returns default(T), which is null for Node, and leaves no partial route in
            // the stack.
            Assert.Empty(path);
        }

        [Fact]
        public void ValueTypeSearchGoesPastNestedListsWithoutAMatch()
        {
            var first = new Holder { Numbers = { 1, 2 } };
            var second = new Holder { Numbers = { 5 } };
            var path = new Stack();

            // The first Holder's 1 and 2 fail the predicate, so the search goes on into the second
            // Holder's list.
            var found = new TreeDataTraversalHelper().FindItemInTree<int>(new[] { first, second }, n => n == 5, ref path);

            Assert.Equal(5, found);
            // The route holds the owning Holder and the matching int itself, but not the list
            // between them.
            Assert.Equal(new object[] { second, 5 }, path.ToArray());
        }
    }
}
