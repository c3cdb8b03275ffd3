using System.ComponentModel;
using System.Windows;

namespace DevComponents.WPF.Controls
{
    /// <summary>
    /// Asks handlers to sort by a column; a handler that sorts sets Handled, and the control then leaves
    /// the items view alone.
    /// </summary>
    public class SortByColumnRequestedEventArgs : RoutedEventArgs
    {
        public SortByColumnRequestedEventArgs(RoutedEvent routedEvent, ColumnDefinition column, string path, ListSortDirection direction, object source)
            : base(routedEvent, source)
        {
            Column = column;
            Path = path;
            Direction = direction;
        }

        public ColumnDefinition Column { get; private set; }

        /// <summary>
        /// Binding path of the column's value.
        /// </summary>
        public string Path { get; private set; }

        public ListSortDirection Direction { get; private set; }
    }

    public delegate void SortByColumnRequestedEventHandler(object sender, SortByColumnRequestedEventArgs e);
}
