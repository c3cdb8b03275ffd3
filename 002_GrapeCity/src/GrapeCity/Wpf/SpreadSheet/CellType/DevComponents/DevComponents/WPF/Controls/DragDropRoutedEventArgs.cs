using System.Windows;

namespace DevComponents.WPF.Controls
{
    /// <summary>
    /// Contains event arguments for drag-drop attached events, such as Dropping and Dropped.
    /// </summary>
    public class DragDropRoutedEventArgs : RoutedEventArgs
    {
        /// <summary>
        /// Carries the dragged data, the element receiving it and the pointer position to Dropping
        /// and Dropped handlers.
        /// </summary>
        public DragDropRoutedEventArgs(RoutedEvent routedEvent, object data, UIElement target, Point position) : base(routedEvent)
        {
            Data = data;
            Target = target;
            Position = position;
        }

        public object Data { get; private set; }
        public UIElement Target { get; private set; }
        public Point Position { get; private set; }
    }
}
