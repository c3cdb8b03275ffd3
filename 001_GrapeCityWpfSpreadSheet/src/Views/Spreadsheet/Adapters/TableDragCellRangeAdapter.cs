using System;
using System.Linq;
using System.Windows;
using GrapeCity.Spreadsheet;
using GrapeCity.Spreadsheet.Commands;

namespace GrapeCity.Wpf.SpreadSheet.Views.Spreadsheet.Adapters
{
    /// <summary>
    /// Handles dragging whole table rows or columns; a drop that does not land on the table's
    /// header line falls back to an ordinary range move.
    /// </summary>
    class TableDragCellRangeAdapter : DragCellRangeAdapter
    {
        private TableControl _tableControl;

        private bool _isRow;
        public TableDragCellRangeAdapter(BelnoRex spread, TableControl tableControl, bool isRow) 
            : base(spread, DragDropMode.Range)
        {
            _tableControl = tableControl;
            _isRow = isRow;
        }

        /// <summary>
        /// The drag of the table rows or columns selected from the table's edge, or of any one selection
        /// spanning whole rows (or columns) of the table, such as the block a move or its undo selects; the
        /// table's last edge selection tells rows from columns.
        /// </summary>
        internal TableDragCellRangeAdapter(TableControl tableControl, TableSelectionAdapter adapter)
            : base(adapter)
        {
            _tableControl = tableControl;
            _isRow = adapter.IsRowSelection;
        }

        internal override TableSelection TableSelection
        {
            get {
                return _isRow ? TableSelection.Row : TableSelection.Column;
            }
        }

        protected override RangeActionsCommand CreateActionCommand(Reference sourceRange, int currentRow, int currentCol, int targetRow, int targetColumn)
        {
            var tableControl = _tableControl;
            var table = tableControl.Source;
            var tableRange = table.Range;
            var sp = _spread;

            //判断拖动行是否在表格中
            if (tableRange.Contains(currentRow, currentCol))
            {
                int fromIndex, toIndex, count;
                var isRow = this.TableSelection == TableSelection.Row;
                if (isRow)
                {
                    // A row move is valid only when the target column is the table's first column
                    // and the row lies within the table.
                    if (currentRow < tableRange.Row || currentRow > tableRange.Row2 || targetColumn != tableRange.Column)
                    {
                        return base.CreateActionCommand(sourceRange, currentRow, currentCol, targetRow, targetColumn);
                    }
                    fromIndex = sourceRange.Row;
                    // A drop on the lower half of a cell inserts after it. The next visible row is
                    // looked up through view indexes so hidden rows are skipped; after the last shown
                    // row, the row below it.
                    if (_lastHistPositionOnCellPart == MousePositionOnCellPart.BottomLeft || _lastHistPositionOnCellPart == MousePositionOnCellPart.BottomRight)
                    {
                        var rowModel = sp.LayoutData.GetRowLayoutModel(ViewportType.Cell);
                        var viewIndex = rowModel.GetViewIndex(currentRow);
                        toIndex = viewIndex + 1 < rowModel.Count ? rowModel.GetModelIndex(viewIndex + 1) : currentRow + 1;
                    }
                    else
                    {
                        toIndex = currentRow;
                    }
                    count = sourceRange.RowCount;
                }
                else
                {
                    if (currentCol < tableRange.Column || currentCol > tableRange.Column2 || targetRow != tableRange.Row)
                    {
                        return base.CreateActionCommand(sourceRange, currentRow, currentCol, targetRow, targetColumn);
                    }
                    fromIndex = sourceRange.Column;
                    // For columns, the right half of a cell means after it, again skipping hidden
                    // columns; after the last shown column, the column right of it.
                    if (_lastHistPositionOnCellPart == MousePositionOnCellPart.BottomRight || _lastHistPositionOnCellPart == MousePositionOnCellPart.TopRight)
                    {
                        var colModel = sp.LayoutData.GetColumnLayoutModel(ViewportType.Cell);
                        var viewIndex = colModel.GetViewIndex(currentCol);
                        toIndex = viewIndex + 1 < colModel.Count ? colModel.GetModelIndex(viewIndex + 1) : currentCol + 1;
                    }
                    else
                    {
                        toIndex = currentCol;
                    }
                    count = sourceRange.ColumnCount;
                }

                // Indexes are sheet rows or columns, not table-relative; the move is marked as a
                // UI action.
                var command = new TableActionsCommand(tableControl.Source, fromIndex, toIndex, count, isRow, ManipulationOptions.All, RangeActionsCommand.Actions.Move);
                command.IsUIAction = true;
                return command;
            }
            else
            {
                return base.CreateActionCommand(sourceRange, currentRow, currentCol, targetRow, targetColumn);
            }
        }

        internal override object ConsumerObject
        {
            get { return _tableControl; }
        }
    }
}
