using System.Collections.Specialized;
using System.Windows;

namespace DevComponents.WPF.Controls
{
    /// <summary>
    /// Carries a collection change of a control's Items as a routed event.
    /// </summary>
    public class ItemsChangedRoutedEventArgs : RoutedEventArgs
    {
        public ItemsChangedRoutedEventArgs(RoutedEvent routedEvent, NotifyCollectionChangedEventArgs originalArgs, object source)
            : base(routedEvent, source)
        {
            OriginalArgs = originalArgs;
        }

        /// <summary>
        /// The change as the items collection reported it.
        /// </summary>
        public NotifyCollectionChangedEventArgs OriginalArgs { get; private set; }
    }

    public delegate void ItemsChangedRoutedEventHandler(object sender, ItemsChangedRoutedEventArgs e);
}
