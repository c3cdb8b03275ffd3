using System.Windows;
using System.Windows.Controls;
using GrapeCity.Spreadsheet;

namespace GrapeCity.Wpf.SpreadSheet
{
    /// <summary>
    /// Handles <see cref="BelnoRex.DataItemCreated"/>.
    /// </summary>
    public delegate void DataItemCreatedEventHandler(object sender, DataItemCreatedEventArgs e);

    /// <summary>
    /// Handles <see cref="BelnoRex.BeforeRightClick"/>.
    /// </summary>
    public delegate void BeforeRightClickEventHandler(object sender, BeforeRightClickEventArgs e);

    /// <summary>
    /// Raised when a bound sheet made a new data item for its new data row; a handler may replace
    /// the item.
    /// </summary>
    public class DataItemCreatedEventArgs : RoutedEventArgs
    {
        public DataItemCreatedEventArgs(object source, object dataItem)
            : base(BelnoRex.DataItemCreatedEvent, source)
        {
            DataItem = dataItem;
        }

        public object DataItem { get; set; }

        protected override void InvokeEventHandler(System.Delegate genericHandler, object genericTarget)
        {
            ((DataItemCreatedEventHandler)genericHandler)(genericTarget, this);
        }
    }

    /// <summary>
    /// Raised before the context menu opens on a right click; a handler may change or replace the
    /// menu, or cancel it.
    /// </summary>
    public class BeforeRightClickEventArgs : RoutedEventArgs
    {
        public BeforeRightClickEventArgs(object source, ContextMenu contextMenu)
            : base(BelnoRex.BeforeRightClickEvent, source)
        {
            ContextMenu = contextMenu;
        }

        public ContextMenu ContextMenu { get; set; }

        public bool Cancel { get; set; }

        protected override void InvokeEventHandler(System.Delegate genericHandler, object genericTarget)
        {
            ((BeforeRightClickEventHandler)genericHandler)(genericTarget, this);
        }
    }

    /// <summary>
    /// Raised when the active cell moved onto a cell.
    /// </summary>
    public class EnterCellEventArgs : RoutedEventArgs
    {
        public EnterCellEventArgs(object source, IWorksheet worksheet, int row, int column)
            : base(BelnoRex.EnterCellEvent, source)
        {
            Worksheet = worksheet;
            Row = row;
            Column = column;
        }

        public IWorksheet Worksheet { get; }

        public int Row { get; }

        public int Column { get; }

        protected override void InvokeEventHandler(System.Delegate genericHandler, object genericTarget)
        {
            ((System.EventHandler<EnterCellEventArgs>)genericHandler)(genericTarget, this);
        }
    }

    /// <summary>
    /// Raised before the active cell leaves a cell; a handler may cancel the move.
    /// </summary>
    public class LeaveCellEventArgs : RoutedEventArgs
    {
        public LeaveCellEventArgs(object source, IWorksheet worksheet, int row, int column, int newRow, int newColumn)
            : base(BelnoRex.LeaveCellEvent, source)
        {
            Worksheet = worksheet;
            Row = row;
            Column = column;
            NewRow = newRow;
            NewColumn = newColumn;
        }

        public IWorksheet Worksheet { get; }

        public int Row { get; }

        public int Column { get; }

        public int NewRow { get; }

        public int NewColumn { get; }

        public bool Cancel { get; set; }

        protected override void InvokeEventHandler(System.Delegate genericHandler, object genericTarget)
        {
            ((System.EventHandler<LeaveCellEventArgs>)genericHandler)(genericTarget, this);
        }
    }
}
