using System.ComponentModel;
using System.Windows;
using System.Windows.Controls;

namespace DevComponents.WPF.Controls
{
    /// <summary>
    /// The control whose column headers a ColumnsPresenter shows.
    /// </summary>
    public interface IColumnsOwner
    {
        /// <summary>
        /// The scroll viewer the header row scrolls with horizontally.
        /// </summary>
        ScrollViewer ScrollViewer { get; }

        bool IsKeyboardFocusWithin { get; }

        event DependencyPropertyChangedEventHandler IsKeyboardFocusWithinChanged;

        /// <summary>
        /// Whether selection is drawn as inactive while the owner does not have the keyboard focus.
        /// </summary>
        bool IsSelectionFocusAware { get; }

        /// <summary>
        /// Whether the header of the column of the selected cell is highlighted.
        /// </summary>
        bool HighlightSelectedCellColumnHeader { get; }

        void SortByColumn(ColumnDefinition column, ListSortDirection direction);
    }
}
