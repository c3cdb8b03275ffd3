using System.Windows.Controls;
using GrapeCity.Spreadsheet;

namespace GrapeCity.Wpf.SpreadSheet.Views.Spreadsheet.Adapters
{
    /// <summary>
    /// Adapter for dragging the selection's fill handle: the selection and the cells dragged across
    /// beside it are framed, and on release one command repeats the selection over those cells.
    /// </summary>
    internal class DragFillAdapter : SelectionAdapterBase
    {
        private Reference _range;
        private Reference _fillRange = Reference.Empty;

        internal DragFillAdapter(BelnoRex spread)
            : base(spread)
        {
        }

        /// <summary>
        /// The cells a drag of the fill handle to the cell (row, column) fills: the rows below or
        /// above the source, or the columns right or left of it, up to that cell, on the side the
        /// mouse has gone furthest; empty while the mouse is within the source.
        /// </summary>
        internal static Reference FillRange(Reference source, int row, int column)
        {
            int rows = row > source.Row2 ? row - source.Row2 : row < source.Row ? source.Row - row : 0;
            int columns = column > source.Column2 ? column - source.Column2 : column < source.Column ? source.Column - column : 0;
            if (rows == 0 && columns == 0)
                return Reference.Empty;
            if (rows >= columns)
                return row > source.Row2
                    ? new Reference(source.Row2 + 1, source.Column, row, source.Column2)
                    : new Reference(row, source.Column, source.Row - 1, source.Column2);
            return column > source.Column2
                ? new Reference(source.Row, source.Column2 + 1, source.Row2, column)
                : new Reference(source.Row, column, source.Row2, source.Column - 1);
        }

        protected override void OnAfterStartCellSelecting(ConsumerInfo info)
        {
            var spread = _spread;
            // As for a move, a cell edit is committed first, so the fill repeats the committed values.
            spread.StopCellEditing(forceExitEditingMode: false, releaseFocus: false, isCanceled: false, addHistory: false);
            spread.ProcessingAction = ProcessingAction.Fill;
            var worksheet = Worksheet;
            var view = worksheet.View;
            view.GetActiveCell(out int row, out int column);
            _range = view.SelectionCount == 0 ? new Reference(row, column, row, column) : view.GetSelection(0);
            // Whole rows or columns fill as the cells they span; a block partly over merged cells
            // fills as the block widened to them, as the frame shows it.
            if (_range.Row == -1)
            {
                _range.Row = 0;
                _range.Row2 = worksheet.RowCount - 1;
            }
            if (_range.Column == -1)
            {
                _range.Column = 0;
                _range.Column2 = worksheet.ColumnCount - 1;
            }
            if (worksheet.LayoutManager.FindMergedCell(_range.Row, _range.Column, _range.Row2, _range.Column2, out var merged))
                _range = merged;
        }

        protected override void ProcessContinueCellSelecting(int modelRow, int modelColumn, int originalModelRow, int originalModelColumn, MousePositionOnCellPart mousePositionOnCell)
        {
            // Off the cells (or on the new data row) the last fill stays; the new data row fills nothing.
            var spread = _spread;
            if (spread.IsNewRowSelected || modelRow < 0 || modelColumn < 0 || modelRow >= Worksheet.RowCount)
                return;
            _fillRange = FillRange(_range, modelRow, modelColumn);
            if (_fillRange.IsEmpty())
            {
                spread.DraggingBorderInfo = null;
            }
            else
            {
                var area = new Reference(System.Math.Min(_range.Row, _fillRange.Row), System.Math.Min(_range.Column, _fillRange.Column),
                    System.Math.Max(_range.Row2, _fillRange.Row2), System.Math.Max(_range.Column2, _fillRange.Column2));
                spread.DraggingBorderInfo = new DraggingBorderInfo(sourceRange: _range, currentRange: area, tableSelection: TableSelection.None, mousePositionOnCell: mousePositionOnCell, startCellSelectingRow: modelRow, startCellSelectingColumn: modelColumn, consumerObject: Worksheet, tooltipDirection: ExpandDirection.Down, dragDropMode: DragDropMode.Range);
            }
            spread.InvalidateSelections(true);
        }

        protected override void ProcessStopCellSelecting(ConsumerInfo consumerInfo)
        {
            var spread = _spread;
            var worksheet = Worksheet;
            spread.DraggingBorderInfo = null;
            if (!_fillRange.IsEmpty())
            {
                // As a move does: the copy marquee stops, and a refusal (a protected sheet) says why.
                spread.StopClipboardCopyingWorksheet(true);
                var fillCommand = new GrapeCity.Spreadsheet.Commands.RangeActionsCommand(worksheet, _range, _fillRange);
                fillCommand.IsUIAction = true;
                var commandResult = worksheet.WorkbookSet.CommandManager.Execute(fillCommand, worksheet.Workbook);
                if (commandResult.Success)
                {
                    ((GrapeCity.Wpf.SpreadSheet.UI.WpfUIManager)worksheet.WorkbookSet.UIManager)?.OnSelectionChanged(worksheet);
                }
                else
                {
                    BuiltInCommands.ShowRefusal(commandResult.CustomData as string);
                }
            }
            spread.InvalidateSelections(false);
            spread.ProcessingAction = ProcessingAction.None;
            spread.UpdateStructureStatus(!spread.IsEditing, true);
            spread.HideDraggingTooltip();
        }
    }
}
