/*
 * Lays out a list of UI elements in a single horizontal row and tracks which of them holds
 * keyboard focus. The items collection is created lazily on first access and also serves as the
 * visual and logical child list, so measure, arrange, rendering and tree walks all see the same
 * elements in the same order. Measuring sums child widths plus spacing and takes the tallest
 * child; arranging places left and center children from the left edge and right-aligned children
 * from the right edge. Stretched children then share the gap between those two blocks. Focus
 * helpers let derived groups react when a direct child loses focus, and move focus to the first
 * visible input.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Markup;
using System.Windows.Media;
using System.ComponentModel;
using System.Windows.Input;

namespace DevComponents.WpfEditors.Primitives
{
    /// <summary>
    /// Represents a group of elements that work interact with each other.
    /// </summary>
    [DesignTimeVisible(false)]
    [ContentProperty("Items")]
    public class EditorGroup : EditorElement
    {
        #region Public
        /// <summary>
        /// Gets the collection of child elements of this group.
        /// </summary>
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
        public UIElementCollection Items
        {
            // Reads through InternalItems so the collection is built on first access; Items never
            // returns null.
            get { return InternalItems; }
        }
        /// <summary>
        /// Gets reference to the Items. Made available to override in a derived class.
        /// </summary>
        protected internal UIElementCollection InternalItems
        {
            get
            {
                // The collection is built the first time anything reads it, whether Items,
                // VisualChildrenCount, GetVisualChild or LogicalChildren, and goes through the
                // overridable factory so derived groups can supply their own collection type.
                if (_items == null)
                {
                    _items = CreateUIElementCollection(this);
                }
                return _items;
            }
        }
        #endregion
        /// <summary>
        /// When overridden in a derived class, creates an order-based UIElementCollection, which can be a superset of the base UIElementCollection.
        /// </summary>
        /// <param name="logicalParent">A reference that represents the conceptual parent object for this System.Windows.UIElement.</param>
        /// <returns></returns>
        protected virtual UIElementCollection CreateUIElementCollection(FrameworkElement logicalParent)
        {
            // The group is passed as the visual parent, so elements added to the collection become
            // visual children of this group; logicalParent becomes their logical parent.
            return new UIElementCollection(this, logicalParent);
        }

        /// <summary>
        /// Measures the child elements of a <see cref="EditorGroup"/> in anticipation of arranging them during the System.Windows.FrameworkElement.ArrangeOverride(System.Windows.Size)
        /// </summary>
        /// <param name="availableSize">The available size that parent elements can give to child elements.</param>
        /// <returns></returns>
        protected override Size MeasureOverride(Size availableSize)
        {
            // Width adds each child's rounded-up width plus one spacing, so a trailing gap is
            // included. Two children 30.2 and 20 wide with spacing 1 give 31 + 1 + 20 + 1 = 53.
            // Height is the tallest rounded-up child height.
            Size desiredSize = new Size();
            UIElementCollection items = Items;
            double spacing = HorizontalItemSpacing;
            foreach (UIElement child in items)
            {
                // Each child is offered the full available size, not what earlier children left
                // over, so the summed width can exceed availableSize.Width.
                child.Measure(availableSize);
                desiredSize.Width += Math.Ceiling(child.DesiredSize.Width) + spacing;
                desiredSize.Height = Math.Max(desiredSize.Height, Math.Ceiling(child.DesiredSize.Height));
            }
            return desiredSize;
        }
        /// <summary>
        /// Positions and sizes the child elements of a <see cref="EditorGroup"/> when overridden in a derived class.
        /// </summary>
        /// <param name="finalSize"> The final area within the parent that this object should use to arrange itself and its children.</param>
        /// <returns></returns>
        protected override Size ArrangeOverride(Size finalSize)
        {
            // Arranges in three passes: left and center children flow from x = 0, right-aligned
            // children are stacked leftwards from the right edge, and stretched children fill
            // whatever lies between.
            UIElementCollection items = Items;
            double spacing = HorizontalItemSpacing;
            double x = 0;
            VerticalAlignment itemAlignment = VerticalContentAlignment;
            List<FrameworkElement> childrenAlignRight = new List<FrameworkElement>();
            List<FrameworkElement> childrenFill = new List<FrameworkElement>();

            foreach (UIElement child in items)
            {
                // Collapsed children get no slot and no spacing in any of the passes.
                if (child.Visibility == Visibility.Collapsed)
                    continue;

                // Starts from the group's VerticalContentAlignment; a child's own non-Stretch
                // VerticalAlignment replaces it, while a Stretch child keeps the group setting but
                // is given the full height.
                VerticalAlignment alignment = itemAlignment;
                Size childSize = child.DesiredSize;

                // Elements that are not FrameworkElements have no alignment properties, so they
                // always stay in the left-to-right flow.
                if (child is FrameworkElement)
                {
                    FrameworkElement element = child as FrameworkElement;
                    if (element.VerticalAlignment == VerticalAlignment.Stretch)
                    {
                        childSize.Height = finalSize.Height;
                    }
                    else
                    {
                        alignment = element.VerticalAlignment;
                    }
                    // Right and Stretch children are set aside for the later passes; Left and
                    // Center children are placed here in declared order.
                    if (element.HorizontalAlignment == HorizontalAlignment.Right)
                    {
                        childrenAlignRight.Add(element);
                        continue;
                    }
                    else if (element.HorizontalAlignment == HorizontalAlignment.Stretch)
                    {
                        childrenFill.Add(element);
                        continue;
                    }
                }
                // Centering is the default: a 20-high child in a 30-high group gets y = 5. Top
                // puts it at 0, Bottom at 10, and Stretch at 0 with the full 30 height.
                double yLocation = ((finalSize.Height - childSize.Height)) / 2;
                if (alignment == VerticalAlignment.Top)
                    yLocation = 0;
                else if (alignment == VerticalAlignment.Bottom)
                    yLocation = finalSize.Height - childSize.Height;
                else if (alignment == VerticalAlignment.Stretch)
                {
                    yLocation = 0;
                    childSize.Height = finalSize.Height;
                }

                // The width is rounded up to match what measure counted, and x then moves past the
                // child plus one spacing.
                Rect rect = new Rect(x, yLocation, Math.Ceiling(childSize.Width), childSize.Height);
                child.Arrange(rect);
                x += rect.Width + spacing;
            }
            // x2 is the right boundary of the free space and moves leftwards as each right-aligned
            // child is placed.
            double x2 = finalSize.Width;
            if (childrenAlignRight.Count > 0)
            {
                int len = childrenAlignRight.Count - 1;
                // Walking the list backwards puts the last declared right-aligned child at the far
                // right, so these children still appear left to right in declared order.
                for (int i = len; i >= 0; i--)
                {
                    FrameworkElement child = childrenAlignRight[i];
                    Size childSize = child.DesiredSize;

                    VerticalAlignment alignment = itemAlignment;
                    if (child.VerticalAlignment == VerticalAlignment.Stretch)
                    {
                        childSize.Height = finalSize.Height;
                    }
                    else
                    {
                        alignment = child.VerticalAlignment;
                    }

                    double yLocation = ((finalSize.Height - childSize.Height)) / 2;
                    if (alignment == VerticalAlignment.Top)
                        yLocation = 0;
                    else if (alignment == VerticalAlignment.Bottom)
                        yLocation = finalSize.Height - childSize.Height;
                    else if (alignment == VerticalAlignment.Stretch)
                    {
                        yLocation = 0;
                        childSize.Height = finalSize.Height;
                    }

                   
                    // x2 drops by the child's width before placement and by one spacing
                    // afterwards, leaving it at the left edge of the right-aligned block minus a
                    // gap.
                    x2 -= childSize.Width;
                    Rect rect = new Rect(x2, yLocation, Math.Ceiling(childSize.Width), childSize.Height);
                    child.Arrange(rect);

                    x2 -= spacing;
                }
            }

            if (childrenFill.Count > 0)
            {
                // Stretched children split the space between the end of the left flow (x) and the
                // start of the right block (x2), less one spacing each, with a floor of 4.
                // Example: x = 50, x2 = 150, two fill children, spacing 1: (100 - 2) / 2 = 49
                // each.
                double width = Math.Max(4, (((x2 - x) - (childrenFill.Count * spacing)) / childrenFill.Count));
                foreach (FrameworkElement child in childrenFill)
                {
                    Size childSize = child.DesiredSize;
                    double yLocation = ((finalSize.Height - childSize.Height)) / 2;
                    // Only the child's own VerticalAlignment is used in this pass; the group's
                    // VerticalContentAlignment has no effect on stretched children.
                    if (child.VerticalAlignment == VerticalAlignment.Top)
                        yLocation = 0;
                    else if (child.VerticalAlignment == VerticalAlignment.Bottom)
                        yLocation = finalSize.Height - childSize.Height;
                    else if (child.VerticalAlignment == VerticalAlignment.Stretch)
                    {
                        yLocation = 0;
                        childSize.Height = finalSize.Height;
                    }
                    Rect rect = new Rect(x, yLocation, Math.Ceiling(width), childSize.Height);
                    child.Arrange(rect);
                    x += rect.Width + spacing;
                }
            }
            // The full final size is always reported, however much the children used.
            return finalSize;
        }
        #region Dependency Properties
        /// <summary>
        /// Identifies the HorizontalItemSpacing dependency property.
        /// </summary>
        public static readonly DependencyProperty HorizontalItemSpacingProperty =
            DependencyProperty.Register("HorizontalItemSpacing", typeof(double), typeof(EditorGroup), new FrameworkPropertyMetadata((double)1, FrameworkPropertyMetadataOptions.AffectsMeasure));
        /// <summary>
        /// Gets or sets horizontal space between items.
        /// </summary>
        [DefaultValue(1), Bindable(true)]
        public double HorizontalItemSpacing
        {
            // The default is 1, and the registration marks the property AffectsMeasure, so a
            // change re-runs measure and then arrange.
            get
            {
                return ((double)this.GetValue(HorizontalItemSpacingProperty));
            }
            set
            {
                this.SetValue(HorizontalItemSpacingProperty, value);
            }
        }
        /// <summary>
        /// Identifies the VerticalContentAlignment dependency property.
        /// </summary>
        public static readonly DependencyProperty VerticalContentAlignmentProperty =
            DependencyProperty.Register("VerticalContentAlignment", typeof(VerticalAlignment), typeof(EditorGroup),
            new FrameworkPropertyMetadata(VerticalAlignment.Center, FrameworkPropertyMetadataOptions.AffectsArrange));
        /// <summary>
        /// Gets or sets the vertical distribution of child content within the <see cref="EditorGroup"/>.
        /// </summary>
        [Category("Layout"), Bindable(true)]
        public System.Windows.VerticalAlignment VerticalContentAlignment
        {
            // Read by ArrangeOverride for left-flow and right-aligned children; the default is
            // Center, and a change triggers arrange only, without a new measure.
            get { return (System.Windows.VerticalAlignment)GetValue(VerticalContentAlignmentProperty); }
            set { SetValue(VerticalContentAlignmentProperty, value); }
        }
        /// <summary>
        /// Identifies the HorizonalContentAlignment dependency property.
        /// </summary>
        public static readonly DependencyProperty HorizonalContentAlignmentProperty =
            DependencyProperty.Register("HorizonalContentAlignment", typeof(HorizontalAlignment), typeof(EditorGroup),
            new FrameworkPropertyMetadata(HorizontalAlignment.Left, FrameworkPropertyMetadataOptions.AffectsArrange));
        /// <summary>
        /// Gets or sets the horizontal distribution of child content within the <see cref="EditorGroup"/>.
        /// </summary>
        [Category("Layout"), Bindable(true)]
        public HorizontalAlignment HorizonalContentAlignment
        {
            get { return (HorizontalAlignment)GetValue(HorizonalContentAlignmentProperty); }
            set { SetValue(HorizonalContentAlignmentProperty, value); }
        }
        #endregion
        #region Internal implementation
        /// <summary>
        /// Null until InternalItems is first read.
        /// </summary>
        UIElementCollection _items;
        /// <summary>
        /// Gets or sets focused item in the group.
        /// </summary>
        public EditorElement FocusedItem
        {
            get
            {
                // Computed from the current keyboard focus rather than stored: returns the focused
                // element only if it is an EditorElement held directly in Items; focus on a nested
                // descendant or outside the group gives null.
                EditorElement element = Keyboard.FocusedElement as EditorElement;
                if (element == null)
                    return null;

                if (Items.Contains(element))
                    return element;

                return null;
            }
            set
            {
                // Setting null does nothing. Otherwise focus is only requested, so a later read
                // can still return another item, or null if focus was refused.
                if (value != null)
                    value.Focus();
            }
        }
        protected override void OnLostKeyboardFocus(KeyboardFocusChangedEventArgs e)
        {
            // Acts only when the element losing focus is a direct EditorElement child; the group
            // itself losing focus, or a deeper descendant, is ignored. The child that lost focus
            // is passed on as the previous focus.
            if (e.Source != this && e.Source is EditorElement && Items.Contains(e.Source as EditorElement))
            {
                OnFocusedItemChanged(e.Source as EditorElement);
            }
            base.OnLostKeyboardFocus(e);
        }
        /// <summary>
        /// Hook for derived groups; the base does nothing. It runs before base.OnLostKeyboardFocus.
        /// </summary>
        protected virtual void OnFocusedItemChanged(EditorElement previousFocus)
        {

        }
        /// <summary>
        /// An element qualifies only if it is non-null, Visible (not Hidden or Collapsed), enabled,
        /// and either focusable itself or an EditorInputGroup, even when that group's Focusable is
        /// false.
        /// </summary>
        protected virtual bool CanFocus(EditorElement v)
        {
            if (v != null && v.Visibility == Visibility.Visible)
            {
                if (v.Focusable ||
                    v is EditorInputGroup)
                    return v.IsEnabled;
            }
            return false;
        }
        /// <summary>
        /// The visual children are exactly Items, so GetVisualChild(i) returns Items[i] and the
        /// count always matches.
        /// </summary>
        protected override int VisualChildrenCount
        {
            get
            {
                return Items.Count;
            }
        }
        protected override Visual GetVisualChild(int index)
        {
            return Items[index];
        }
        /// <summary>
        /// Enumerating Items exposes the same elements as logical children for logical tree walks.
        /// </summary>
        protected override System.Collections.IEnumerator LogicalChildren
        {
            get
            {
                return Items.GetEnumerator();
            }
        }
        /// <summary>
        /// Tries visible items in order and stops at the first one that accepts focus; it returns
        /// false if none does, including when Items is empty. Only EditorInputBase and
        /// FreeTextEntryBox children are tried; nested groups and buttons are skipped, and their
        /// contents are not searched.
        /// </summary>
        public virtual bool FocusFirstInput()
        {
            foreach (UIElement element in Items)
            {
                if (element.Visibility != Visibility.Visible)
                    continue;

                if (element is EditorInputBase)
                {
                    if (element.Focus())
                        return true;
                }
                else if (element is FreeTextEntryBox && element.Visibility == Visibility.Visible)
                {
                    if (element.Focus())
                        return true;
                }
            }

            return false;
        }
        #endregion
    }
}
