/*
 * Lets the user pick a color from a list of ColorItem containers. A button click routed up from an
 * item writes that item's color into SelectedColor. The change callback then finds the matching
 * item, stores it in SelectedColorItem, and raises the bubbling SelectedColorChanged event.
 * SelectedColor binds two-way by default, so a click also updates a bound source. A value set from
 * outside is matched against the items the same way as a click.
 */
using System.ComponentModel;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Media;

namespace DevComponents.WpfEditors
{
    /// <summary>
    /// A list of ColorItems; the one clicked gives SelectedColor, and SelectedColorItem is the item
    /// whose color equals SelectedColor (null when none does, or when no color is selected).
    /// </summary>
    [DesignTimeVisible(false)]
    public class ColorItemSelector : ItemsControl
    {
        /// <summary>
        /// The default is null, so SelectedColorItem also starts as null. The callback runs only
        /// when the value really changes, so choosing the color that is already selected raises no
        /// event.
        /// </summary>
        public static readonly DependencyProperty SelectedColorProperty = DependencyProperty.Register(
            "SelectedColor", typeof(Color?), typeof(ColorItemSelector),
            new FrameworkPropertyMetadata(null, FrameworkPropertyMetadataOptions.BindsTwoWayByDefault, OnSelectedColorChanged));

        public static readonly DependencyProperty SelectedColorItemProperty = DependencyProperty.Register(
            "SelectedColorItem", typeof(ColorItem), typeof(ColorItemSelector), new FrameworkPropertyMetadata(null));

        public static readonly RoutedEvent SelectedColorChangedEvent = EventManager.RegisterRoutedEvent(
            "SelectedColorChanged", RoutingStrategy.Bubble, typeof(RoutedEventHandler), typeof(ColorItemSelector));

        public ColorItemSelector()
        {
            // Clicks from inside the items bubble up to this handler. Because it is registered
            // without handledEventsToo, a click already marked handled lower down is never seen
            // here.
            AddHandler(ButtonBase.ClickEvent, new RoutedEventHandler(OnItemClick));
        }

        /// <summary>
        /// Gets or sets the selected color; null means no color.
        /// </summary>
        [Category("Appearance")]
        public Color? SelectedColor
        {
            get { return (Color?)GetValue(SelectedColorProperty); }
            set { SetValue(SelectedColorProperty, value); }
        }

        /// <summary>
        /// Gets the item whose color is the selected one.
        /// </summary>
        public ColorItem SelectedColorItem
        {
            get { return (ColorItem)GetValue(SelectedColorItemProperty); }
            private set { SetValue(SelectedColorItemProperty, value); }
        }

        protected override bool IsItemItsOwnContainerOverride(object item)
        {
            // Items that are already ColorItems are used directly as their containers. Any other
            // item is wrapped in a new ColorItem, which FindItem reaches through the container
            // generator.
            return item is ColorItem;
        }

        protected override DependencyObject GetContainerForItemOverride()
        {
            return new ColorItem();
        }

        /// <summary>
        /// Raises SelectedColorChanged.
        /// </summary>
        protected virtual void OnSelectedColorChanged()
        {
            RaiseEvent(new RoutedEventArgs(SelectedColorChangedEvent));
        }

        private static void OnSelectedColorChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            ColorItemSelector selector = (ColorItemSelector)d;
            // SelectedColorItem is updated before the event is raised, so handlers already see the
            // matching item.
            selector.SelectedColorItem = selector.FindItem((Color?)e.NewValue);
            selector.OnSelectedColorChanged();
        }

        private ColorItem FindItem(Color? color)
        {
            if (!color.HasValue)
            {
                return null;
            }
            // This is a linear search and the first match wins: if two items share a color, the
            // earlier one becomes SelectedColorItem. An item without a generated container gives
            // null from ContainerFromItem and is skipped. So a color set before containers exist
            // leaves SelectedColorItem null until SelectedColor changes again.
            foreach (object item in Items)
            {
                ColorItem colorItem = item as ColorItem ?? ItemContainerGenerator.ContainerFromItem(item) as ColorItem;
                if (colorItem != null && colorItem.Color == color.Value)
                {
                    return colorItem;
                }
            }
            return null;
        }

        private void OnItemClick(object sender, RoutedEventArgs e)
        {
            // Only a click whose original source is a ColorItem itself changes the selection.
            // Other buttons nested inside an item are ignored.
            ColorItem item = e.OriginalSource as ColorItem;
            if (item != null)
            {
                SelectedColor = item.Color;
            }
        }
    }
}
