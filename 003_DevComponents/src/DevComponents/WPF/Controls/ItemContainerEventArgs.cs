using System.Windows;

namespace DevComponents.WPF.Controls
{
    /// <summary>
    /// Arguments of the ItemContainerManager routed events: the container, the item it shows and the
    /// manager (or host) raising the event.
    /// </summary>
    public class ItemContainerEventArgs : RoutedEventArgs
    {
        public ItemContainerEventArgs(RoutedEvent routedEvent, FrameworkElement container, object item, object source)
            : base(routedEvent, source)
        {
            Container = container;
            Item = item;
        }

        /// <summary>
        /// The generated, recycled or virtualizing container.
        /// </summary>
        public FrameworkElement Container { get; private set; }

        /// <summary>
        /// The item the container shows.
        /// </summary>
        public object Item { get; private set; }
    }

    public delegate void ItemContainerEventHandler(object sender, ItemContainerEventArgs e);
}
