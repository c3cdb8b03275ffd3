/*
 * A rating control whose items are RatingItem containers, each with a Value, and whose look is set
 * by assigning every item's State. When the template is applied and there are no items, one item
 * is created per MaxRating; otherwise an item without a Value takes its position. Moving the mouse
 * previews the rating up to the hovered item. Leaving the control, or hovering no item, restores
 * the normal view, and a left click commits that item's Value to Rating. Rating is held between 0
 * and MaxRating, and each change raises the bubbling RatingChanged event. While Rating is 0 and
 * AverageRating is nonzero, the normal view shows the average, with a fraction for the partly
 * filled item.
 */
using System;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Input;
using System.Windows.Media;

namespace DevComponents.WPF.Controls
{
	[System.ComponentModel.DesignTimeVisibleAttribute(false)]
	public class RatingControl : ItemsControl
    {
        public static readonly RoutedEvent RatingChangedEvent =
           EventManager.RegisterRoutedEvent(
              "RatingChanged",
              RoutingStrategy.Bubble,
              typeof(RoutedEventHandler),
              typeof(RatingControl));

        /// <summary>
        /// Changes go to OnAverageRatingChanged, which redraws only when no positive Rating is set
        /// and the mouse is not over the control.
        /// </summary>
        public static readonly DependencyProperty AverageRatingProperty =
           DependencyProperty.Register(
              "AverageRating",
              typeof(double),
              typeof(RatingControl),
              new UIPropertyMetadata(0.0, (o, e) => ((RatingControl)o).OnAverageRatingChanged((double)e.OldValue, (double)e.NewValue)));

        public static readonly DependencyProperty MaxRatingProperty =
           DependencyProperty.Register(
              "MaxRating",
              typeof(int),
              typeof(RatingControl),
              new UIPropertyMetadata(5));

        public static readonly DependencyProperty OrientationProperty =
          DependencyProperty.Register(
             "Orientation",
             typeof(Orientation),
             typeof(RatingControl),
             new UIPropertyMetadata(Orientation.Horizontal));

        public static readonly DependencyProperty RatingProperty =
            DependencyProperty.Register(
                "Rating",
                typeof(int),
                typeof(RatingControl),
                new UIPropertyMetadata(0, (o, e) => ((RatingControl)o).OnRatingChanged((int)e.OldValue, (int)e.NewValue),
                (o, v) =>
                {
                    // Coercion clamps any assigned value into 0..MaxRating. With MaxRating 5, -2
                    // becomes 0 and 9 becomes 5, and the changed callback sees only the clamped
                    // value.
                    int newValue = (int)v;
                    if (newValue < 0)
                        return 0;
                    int maxRating = ((RatingControl)o).MaxRating;
                    if (newValue > maxRating)
                        return maxRating;
                    return newValue;
                }));

        /// <summary>
        /// Every item container gets this value through a one-way binding made in
        /// PrepareContainerForItemOverride.
        /// </summary>
        public static readonly DependencyProperty RatingItemDataProperty =
            DependencyProperty.Register(
                "RatingItemData",
                typeof(RatingItemData),
                typeof(RatingControl),
                new UIPropertyMetadata(null, (o, e) => ((RatingControl)o).OnRatingItemDataChanged((RatingItemData)e.OldValue, (RatingItemData)e.NewValue)));

        public static readonly DependencyProperty StretchProperty =
            DependencyProperty.Register(
                "Stretch",
                typeof(Stretch),
                typeof(RatingControl),
                new UIPropertyMetadata(Stretch.Uniform));

        static RatingControl()
        {
            DefaultStyleKeyProperty.OverrideMetadata(typeof(RatingControl), new FrameworkPropertyMetadata(typeof(RatingControl)));
        }

        /// <summary>
        /// Occurs when rating is changed.
        /// </summary>
        public event RoutedEventHandler RatingChanged
        {
            add { AddHandler(RatingChangedEvent, value); }
            remove { RemoveHandler(RatingChangedEvent, value); }
        }

        public double AverageRating
        {
            get { return (double)GetValue(AverageRatingProperty); }
            set { this.SetCurrentValue(AverageRatingProperty, value); }
        }

        public int MaxRating
        {
            get { return (int)GetValue(MaxRatingProperty); }
            set { this.SetCurrentValue(MaxRatingProperty, value); }
        }

        public Orientation Orientation
        {
            get { return (Orientation)GetValue(OrientationProperty); }
            set { this.SetCurrentValue(OrientationProperty, value); }
        }

        public int Rating
        {
            get { return (int)GetValue(RatingProperty); }
            set { this.SetCurrentValue(RatingProperty, value); }
        }

        public RatingItemData RatingItemData
        {
            get { return (RatingItemData)GetValue(RatingItemDataProperty); }
            set { this.SetCurrentValue(RatingItemDataProperty, value); }
        }

        public Stretch Stretch
        {
            get { return (Stretch)GetValue(StretchProperty); }
            set { this.SetCurrentValue(StretchProperty, value); }
        }

        public override void OnApplyTemplate()
        {
            base.OnApplyTemplate();

            // Items are generated only when none were supplied, so items that were added directly
            // decide the count instead of MaxRating.
            if (!HasItems)
            {
                CreateRatingItems();
            }

            // With no rating and an average of 0 there is nothing to show, so the initial visuals
            // are left as the template defines them.
            if (Rating > 0 || AverageRating > 0)
            {
                GoToNormalState();
            }
        }

        protected override bool IsItemItsOwnContainerOverride(object item)
        {
            return item is RatingItem;
        }

        protected override DependencyObject GetContainerForItemOverride()
        {
            return new RatingItem();
        }

        protected override void PrepareContainerForItemOverride(DependencyObject element, object item)
        {
            base.PrepareContainerForItemOverride(element, item);

            RatingItem ratingItem = (RatingItem)element;

            // A Value of 0 counts as unset, so the item takes its 1-based position; the third item
            // gets Value 3.
            if (ratingItem.Value == 0)
            {
                ratingItem.Value = this.Items.IndexOf(item) + 1;
            }

            // Data is bound to this control's RatingItemData only when
            // DependencyExtensions.IsUnsetValue reports it unset, so a Data value already on the
            // item is kept.
            if (DependencyExtensions.IsUnsetValue(RatingItem.DataProperty, ratingItem, true))
            {
                ratingItem.Bind(RatingItem.DataProperty, this, RatingItemDataProperty, mode: BindingMode.OneWay);
            }
        }

        protected override void OnMouseMove(MouseEventArgs e)
        {
            base.OnMouseMove(e);

            // The hit item is found from the element directly under the mouse, so hovering a child
            // element inside a RatingItem still previews that item.
            var itemUnderMouse = GetRatingItemUnderMouse();

            if (itemUnderMouse != null)
            {
                GoToPreviewState(itemUnderMouse.Value);
            }
            else
            {
                // The mouse is over the control but between items, so the preview is dropped and
                // the normal view returns.
                GoToNormalState();
            }
        }

        protected override void OnMouseLeave(MouseEventArgs e)
        {
            base.OnMouseLeave(e);

            GoToNormalState();
        }

        protected override void OnMouseLeftButtonDown(MouseButtonEventArgs e)
        {
            base.OnMouseLeftButtonDown(e);

            var ratingItem = GetRatingItemUnderMouse();

            if (ratingItem != null)
            {
                // The value is coerced first. If the clamped value equals the current Rating, no
                // change callback runs and RatingChanged is not raised.
                this.Rating = ratingItem.Value;
            }
        }

        protected virtual void OnRatingChanged()
        {
            // The event's source is this control, and it bubbles up the element tree.
            RoutedEventArgs args = new RoutedEventArgs(RatingChangedEvent, this);
            RaiseEvent(args);
        }

        private void OnRatingItemDataChanged(RatingItemData oldValue, RatingItemData newValue)
        {
            if (newValue == null)
                return;
            newValue._raised = true;
            // The StyleKey resource becomes the ItemContainerStyle only while no container style
            // has been set. A missing resource, or one that is not a Style, leaves
            // ItemContainerStyle null.
            if (newValue.StyleKey != null && DependencyExtensions.IsUnsetValue(ItemsControl.ItemContainerStyleProperty, this, true))
            {
                this.ItemContainerStyle = this.TryFindResource(newValue.StyleKey) as Style;
            }
        }

        private void CreateRatingItems()
        {
            // Values run from 1 to MaxRating inclusive; a MaxRating of 0 or less creates no items.
            for (int i = 1; i <= MaxRating; ++i)
            {
                Items.Add(new RatingItem { Value = i });
            }
        }

        private void OnRatingChanged(int oldValue, int newValue)
        {
            // While the mouse is over the control the preview states stay; the new rating shows
            // once the mouse leaves or moves off the items.
            if (!IsMouseOver)
            {
                GoToNormalState();
            }

            OnRatingChanged();
        }

        private void OnAverageRatingChanged(double oldValue, double newValue)
        {
            // The average shows only while Rating is not positive, which matches the choice made
            // in GoToNormalState.
            if (Rating <= 0 && !IsMouseOver)
            {
                GoToAverageState();
            }
        }

        private static RatingItem GetRatingItemUnderMouse()
        {
            // Reads the global mouse state instead of event arguments, so any mouse handler can
            // call it. It returns null when nothing, or no RatingItem, is under the pointer.
            UIElement elementUnderMouse = Mouse.DirectlyOver as UIElement;
            RatingItem itemUnderMouse = elementUnderMouse != null ? elementUnderMouse.GetVisualParent<RatingItem>() : null;
            return itemUnderMouse;
        }

        private void RatingItem_Click(object sender, EventArgs e)
        {
            // The cast requires the sender to be a RatingItem; any other sender throws
            // InvalidCastException.
            RatingItem clickedItem = (RatingItem)sender;
            this.Rating = clickedItem.Value;
        }

        private void RatingItem_MouseEnter(object sender, EventArgs e)
        {
            RatingItem enteredItem = (RatingItem)sender;
            GoToPreviewState(enteredItem.Value);
        }

        private void GoToNormalState()
        {
            // A positive Rating wins. Otherwise the average is shown only when it is nonzero, so
            // with both at 0 every item becomes Unrated.
            if (Rating > 0 || (AverageRating == 0))
            {
                GoToCurrentState();
            }
            else
            {
                GoToAverageState();
            }
        }

        private void GoToAverageState()
        {
            var averageRating = this.AverageRating;
            // This is the ceiling of the average. For 3.4 it is 4, so items 1 to 4 become
            // AverageRated and item 5 Unrated.
            var ratingFloor = (int)Math.Ceiling(averageRating);
            // Items.Cast throws if any item is not a RatingItem, so this method and the other
            // state methods expect only RatingItem items.
            foreach (RatingItem ratingItem in Items.Cast<RatingItem>())
            {
                if (ratingItem.Value <= ratingFloor)
                {
                    ratingItem.State = RatingItem.RatingItemState.AverageRated;
                }
                else
                {
                    ratingItem.State = RatingItem.RatingItemState.Unrated;
                }

                // Calculate the remaining fraction of the partially rated model.
                if (ratingItem.Value > averageRating)
                {
                    // For 3.4, items 4 and 5 get 1 - (4 - 3.4) = 0.4, while items 1 to 3 get 1.
                    // For any finite average the result lies in (0, 1].
                    ratingItem.AverageRatingFraction = Math.Max(0, 1 - (ratingFloor - averageRating));
                }
                else
                {
                    ratingItem.AverageRatingFraction = 1;
                }
            }
        }

        private void GoToCurrentState()
        {
            int rating = this.Rating;
            foreach (RatingItem ratingItem in Items.Cast<RatingItem>())
            {
                // With Rating 3 of 5, items 1 to 3 are Rated and items 4 and 5 Unrated.
                if (ratingItem.Value <= rating)
                {
                    ratingItem.State = RatingItem.RatingItemState.Rated;
                }
                else
                {
                    ratingItem.State = RatingItem.RatingItemState.Unrated;
                }
            }
        }

        private void GoToPreviewState(int previewValue)
        {
            foreach (RatingItem ratingItem in Items.Cast<RatingItem>())
            {
                if (ratingItem.Value <= previewValue)
                {
                    ratingItem.State = RatingItem.RatingItemState.PreviewRated;
                }
                else
                {
                    ratingItem.State = RatingItem.RatingItemState.PreviewUnrated;
                }
            }
        }
    }
}
