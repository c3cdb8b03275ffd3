using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Media;
using System.Windows.Media.Media3D;

namespace DevComponents.WPF.Controls
{
	public static class VisualTreeExtensions
	{
		/// <summary>
		/// Performs a visual tree hit test on the UIElement for the specified type of element.
		/// </summary>
		/// <typeparam name="T">A class that implements a visual (i.e.: inherits from UIElement)</typeparam>
		/// <param name="position">The position WITHIN the UIElement that was right clicked or whatever -- think of this like the System.Drawing.Point "Location" properties that always describes
		/// the location within the coordinates of the control you're firing the hit test upon.</param>
		/// <param name="condition">An optional uh, condition (like a predicate) that also needs to be true to make this 'hit'.</param>
		public static IEnumerable<T> HitTestForAll<T>(this UIElement element, Point position, System.Predicate<T> condition = null) where T : class =>
			HitTestForAll<T>(element, position, new Thickness(0), condition);

		/// <summary>
		/// Performs a visual tree hit test on the UIElement for the specified type of element.
		/// </summary>
		/// <typeparam name="T">A class that implements a visual (i.e.: inherits from UIElement)</typeparam>
		/// <param name="position">The position WITHIN the UIElement that was right clicked or whatever -- think of this like the System.Drawing.Point "Location" properties that always describes
		/// the location within the coordinates of the control you're firing the hit test upon.</param>
		/// <param name="margin">An additional margin of error -- to account for antialiasing and other issues around windows boundaries.</param>
		/// <param name="condition">An optional uh, condition (like a predicate) that also needs to be true to make this 'hit'.</param>
		public static IEnumerable<T> HitTestForAll<T>(this UIElement element, Point position, Thickness margin, System.Predicate<T> condition = null) where T : class
		{
			foreach (T child in element.GetVisuals<T>(condition))
			{
				if (child is UIElement ui)
				{
					// convert the location relative to the parent into the child's coordinates
					Point locationInChild = element.TranslatePoint(position, ui);

					if (ui.IsPointWithin(locationInChild, margin))
						yield return child;
				}
			}
		}

		/// <summary>
		/// Performs a hit test for the first UIElement that conforms to the desired type.
		/// </summary>
		/// <typeparam name="T">A class that implements a visual (i.e.: inherits from UIElement)</typeparam>
		/// <param name="position">The position WITHIN the UIElement that was right clicked or whatever -- think of this like the System.Drawing.Point "Location" properties that always describes
		/// the location within the coordinates of the control you're firing the hit test upon.</param>
		/// <param name="condition">An optional uh, condition (like a predicate) that also needs to be true to make this 'hit'.</param>
		public static T HitTestForOne<T>(this UIElement element, Point position, System.Predicate<T> condition = null) where T : class =>
			element.HitTestForAll<T>(position, condition).FirstOrDefault();

		/// <summary>
		/// Performs a hit test for the first UIElement that conforms to the desired type.
		/// </summary>
		/// <typeparam name="T">A class that implements a visual (i.e.: inherits from UIElement)</typeparam>
		/// <param name="position">The position WITHIN the UIElement that was right clicked or whatever -- think of this like the System.Drawing.Point "Location" properties that always describes
		/// the location within the coordinates of the control you're firing the hit test upon.</param>
		/// <param name="margin">An additional margin of error -- to account for antialiasing and other issues around windows boundaries.</param>
		/// <param name="condition">An optional uh, condition (like a predicate) that also needs to be true to make this 'hit'.</param>
		public static T HitTestForOne<T>(this UIElement element, Point position, Thickness margin, System.Predicate<T> condition = null) where T : class =>
			element.HitTestForAll<T>(position, margin, condition).FirstOrDefault();

		/// <summary>
		/// Grabs the very first item that's a visual parent of this control. Useful for covering the use case where you just need the top-most control in your window or something.
		/// </summary>
		/// <param name="descendent">The descendent of this visual.</param>
		/// <returns>The uber parent root visual, if it exists.</returns>
		public static DependencyObject GetVisualRoot(this DependencyObject descendent)
		{
			DependencyObject lastParent = descendent;
			DependencyObject parent = descendent;

			while ((parent = VisualTreeHelper.GetParent(parent)) is not null)
				lastParent = parent;

			return lastParent;
		}

		/// <summary>
		/// Recursively determines if this control is a visual descendent of the indicated parent control.
		/// </summary>
		/// <param name="element">The UIElement, presumably deep in the visual tree, as an example.</param>
		/// <param name="visualParent">The visual to check to see if this UIElement is a descendent of.</param>
		/// <returns>True if the element is a descendent of the indicated visual tree parent. This method does NOT check logical tree parents!</returns>
		public static bool IsVisualDescendentOf(this UIElement element, UIElement visualParent)
		{
			if (element is null)
				return false;

			for (DependencyObject parent = VisualTreeHelper.GetParent(element); parent is not null; parent = VisualTreeHelper.GetParent(parent))
			{
				if (parent == visualParent)
					return true;
			}

			return false;
		}

		/// <summary>
		/// Finds the first visual(!) parent control that meets the condition specified.
		/// </summary>
		/// <typeparam name="T">A class that implements a visual (i.e.: inherits from UIElement or Visual The only type of class you should search for.</typeparam>
		/// <param name="descendent">The descendent of this visual. Need not (but should, if not checking logical parents) be a Visual; might be a Visual3D.</param>
		/// <param name="condition">If specified, a condition to check against the visual parent (i.e. for isolating the first visual parent that has a height of greater than 100)</param>
		/// <param name="includeLogicals">If false, don't check the logical tree.</param>
		/// <returns>The parent control meeting the search criteria, or null.</returns>
		/// <remarks>This method does NOT check logical tree children of the indicated descendent, just visual tree items.</remarks>
		public static T GetVisualParent<T>(this DependencyObject descendent, System.Func<T, bool> condition = null, bool includeLogicals = true) where T : class
		{
			if (descendent == null)
				return default(T);

			// check the parent, see if it's a UIElement
			for (DependencyObject parent = GetParent(descendent, includeLogicals); parent != null; parent = GetParent(parent, includeLogicals))
			{
				if (parent is T parentAsUIElement)
				{
					if (condition is null || condition(parentAsUIElement))
						return parentAsUIElement;
				}
			}

			return default(T);
		}

		/// <summary>
		/// Visual and Visual3D objects use the visual parent first; others, such as content
		/// elements, can only move up through the logical tree when includeLogicals is true.
		/// </summary>
		private static DependencyObject GetParent(DependencyObject element, bool includeLogicals)
		{
			DependencyObject parent = null;
			if (element is Visual || element is Visual3D)
				parent = VisualTreeHelper.GetParent(element);

			// if a visual parent check failed; check a logical ancestor
			if (parent is null && includeLogicals)
				parent = LogicalTreeHelper.GetParent(element);

			return parent;
		}

        public static T GetFirstDescendent<T>(this DependencyObject root, System.Predicate<T> condition = null) where T : class
        {
            return root.GetVisuals(condition).FirstOrDefault();
        }

        /// <summary>
        /// Yields descendants level by level, breadth first, and the root itself is never yielded.
        /// </summary>
        public static IEnumerable<T> GetVisuals<T>(this DependencyObject root, System.Predicate<T> condition = null) where T : class
        {
            IEnumerable<DependencyObject> children = _GetVisualChildren(root);
            // Each loop counts the current level, which enumerates it once more, and every level
            // rebuilds a chain of Concat calls from its parents.
            while (EnumerableExtensions.Count(children) > 0)
            {
                foreach (DependencyObject child in children)
                {
                    if (child is T childAsT && (condition is null || condition(childAsT)))
                        yield return childAsT;
                }

                // The next level is gathered from the children of the whole current level.
                children = _GetVisualChildren(children);
            }
        }

        /// <summary>
        /// Internal method that loops through the direct visual children.
        /// </summary>
        private static IEnumerable<DependencyObject> _GetVisualChildren(DependencyObject element)
		{
			for (var i = 0; i < VisualTreeHelper.GetChildrenCount(element); i++)
			{
				yield return VisualTreeHelper.GetChild(element, i);
			}
		}

        static IEnumerable<DependencyObject> _GetVisualChildren(IEnumerable<DependencyObject> elements)
        {
            IEnumerable<DependencyObject> children = Enumerable.Empty<DependencyObject>();
            foreach (var x in elements)
            {
                var child = _GetVisualChildren(x);
                if (child != null)
                    children = children.Concat(child);
            }

            return children;
        }
    }
}
