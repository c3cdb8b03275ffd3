using System;
using GrapeCity.Spreadsheet;
using GrapeCity.Spreadsheet.Commands;

namespace GrapeCity.Wpf.SpreadSheet.Views.Spreadsheet.Adapters
{
    /// <summary>
    /// Dragging a table's corner handle: the table keeps its first row and column, and its far
    /// corner follows the cell under the mouse, shown as the dashed frame of the
    /// <see cref="TableLayer"/>. The release gives the table that range through the command the
    /// Resize Table dialog runs, so it can be undone; Escape during the drag leaves the table
    /// as it was (the ModifyTable branch of the control's keys).
    /// </summary>
    internal sealed class TableResizeAdapter : SelectionAdapterBase
    {
        private readonly Table _table;

        internal TableResizeAdapter(BelnoRex spread, Table table)
            : base(spread)
        {
            _table = table;
        }

        protected override void OnAfterStartCellSelecting(ConsumerInfo info)
        {
            _spread.ProcessingAction = ProcessingAction.ModifyTable;
            _spread.ResizingTable = _table;
            _spread.TableResizingRange = _table.Range;
            _spread.InvalidateTableResizer();
        }

        protected override void ProcessContinueCellSelecting(int modelRow, int modelColumn, int originalModelRow, int originalModelColumn, MousePositionOnCellPart mousePositionOnCell)
        {
            // Escape ended the resize (with frozen panes it may cancel another pane's drag).
            if (_spread.ResizingTable != _table)
            {
                return;
            }
            Reference table = _table.Range;
            Reference range = _spread.TableResizingRange;
            // Outside the cells the frame stays; it keeps a row below the headers, as a table
            // without one can't be saved.
            int row2 = modelRow >= 0 && modelRow < Worksheet.RowCount ? Math.Max(modelRow, table.Row + (_table.ShowHeaders ? 1 : 0)) : range.Row2;
            int column2 = modelColumn >= 0 ? Math.Max(modelColumn, table.Column) : range.Column2;
            _spread.TableResizingRange = new Reference(table.Row, table.Column, row2, column2);
            _spread.InvalidateTableResizer();
        }

        protected override void ProcessStopCellSelecting(ConsumerInfo consumerInfo)
        {
            if (_spread.ResizingTable != _table)
            {
                return;
            }
            Reference range = _spread.TableResizingRange;
            _spread.ResetTableResizeState();
            if (range == _table.Range)
            {
                return;
            }
            Worksheet sheet = Worksheet;
            var command = new TableActionsCommand(_table, sheet.Range(range.Row, range.Column, range.Row2, range.Column2));
            CommandResult result = sheet.WorkbookSet.CommandManager.Execute(command, sheet.Workbook);
            if (!result.Success)
            {
                BuiltInCommands.ShowRefusal(result.CustomData?.ToString());
            }
        }
    }
}
