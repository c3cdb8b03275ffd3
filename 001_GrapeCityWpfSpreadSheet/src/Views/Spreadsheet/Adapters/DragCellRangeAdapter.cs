/*
 * Moves, copies or inserts a block of cells when the user drags the border of the current
 * selection with the mouse. When the press starts, OnAfterStartCellSelecting picks the source
 * range and the grab point. Each mouse move goes to ContinueCellSelecting, which maps the pointer
 * to model row and column indexes, works out a target range of the same size and publishes it
 * through the spread's DraggingBorderInfo for painting. On release, ProcessStopCellSelecting
 * clears that shared state and runs the RangeActionsCommand built by CreateActionCommand. It then
 * resets the spread's processing action and tooltip. The DragDropMode passed in decides whether
 * whole columns, whole rows or a plain range is dragged, and whether the target may lie past the
 * last column or row.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using GrapeCity.Spreadsheet;
using GrapeCity.Wpf.SpreadSheet.Views.Spreadsheet;

namespace GrapeCity.Wpf.SpreadSheet.Views.Spreadsheet.Adapters
{
    internal class DragCellRangeAdapter : SelectionAdapterBase
    {
        /// <summary>
        /// Pointer travel, in the units of MouseMovedDistance, that must be exceeded on either axis
        /// before a press counts as a drag and not a click.
        /// </summary>
        private const int DELTA = 5;
        /// <summary>
        /// Set once the pointer has moved past DELTA; until then ContinueCellSelecting does
        /// nothing, and ProcessStopCellSelecting runs no command.
        /// </summary>
        private bool _dragging;
        /// <summary>
        /// Top-left of the last target computed while dragging, in model indexes. Set to -1 at drag
        /// start, it is what ProcessStopCellSelecting uses as the drop position.
        /// </summary>
        private int _lastProcessedRow;
        private int _lastProcessedColumn;
        /// <summary>
        /// Model row and column under the pointer at the last move, before any offset from the grab
        /// point is applied; -1 until the first move past DELTA.
        /// </summary>
        private int _currentRow = -1;
        private int _currentCol = -1;
        /// <summary>
        /// Source range being dragged, in model indexes. It can be widened to a merged cell, or use
        /// the new-row placeholder index for both rows.
        /// </summary>
        internal Reference _range;
        /// <summary>
        /// Which side of the source the grab point lies on, chosen once at drag start and handed to
        /// DraggingBorderInfo for the tooltip.
        /// </summary>
        private ExpandDirection _tooltipDirection;
        private DragDropMode _dragDropMode;

        /// <summary>
        /// Range mode is the default, which gives a cut, or a copy with Ctrl, of an ordinary block
        /// of cells.
        /// </summary>
        public DragCellRangeAdapter(BelnoRex spread, DragDropMode dragDropMode = DragDropMode.Range)
            : base(spread)
        {
            _dragDropMode = dragDropMode;
        }

        //from TableSelectionAdapter
        internal DragCellRangeAdapter(TableSelectionAdapter adapter)
            : base(adapter._spread)
        {
            // Carries over the press state and modifier flags of the table selection, and uses its
            // table range as the source, so the drag continues from where that adapter stopped.
            _dragDropMode = DragDropMode.Range;
            _isCellSelecting = adapter.IsCellSelecting;
            _startCellSelectingRow = adapter._startCellSelectingRow;
            _startCellSelectingColumn = adapter._startCellSelectingColumn;
            _lastHitRow = adapter._lastHitRow;
            _lastHitColumn = adapter._lastHitColumn;
            _lastHistPositionOnCellPart = adapter._lastHistPositionOnCellPart;
            _isCtrlPress = adapter._isCtrlPress;
            _isShiftPress = adapter._isShiftPress;
            _range = adapter.TableRange;
        }

        /// <summary>
        /// The duplicate cursor with Ctrl matches CreateActionCommand, which turns a Range-mode
        /// drop into a copy when Ctrl is held at release.
        /// </summary>
        internal override Cursor GetCursor()
        {
            if ((Keyboard.Modifiers & ModifierKeys.Control) == ModifierKeys.Control)
                return SpreadCursors.GetCursor(SpreadCursorType.DuplicateRange);
            return Cursors.Arrow;
        }

        protected override void OnAfterStartCellSelecting(ConsumerInfo info)
        {
            var spread = _spread;
            // Ends any cell edit first without adding history, so the edited value is in the sheet
            // before it is moved. The spread is then marked as busy with a range drag.
            spread.StopCellEditing(forceExitEditingMode: false, releaseFocus: false, isCanceled: false, addHistory: false);
            spread.ProcessingAction = ProcessingAction.DragCellRange;

            // A press that has already moved past DELTA on either axis starts out as a drag.
            _dragging = info.MouseMovedDistance.X > DELTA || info.MouseMovedDistance.Y > DELTA;
            _lastProcessedRow = -1;
            var worksheet = Worksheet;
            var view = worksheet.View;
            var isNewRowSelected = spread.IsNewRowSelected;
            // The source is found in order: the new-row placeholder, else the active cell when
            // nothing is selected, else the first selection.
            if (isNewRowSelected)
            {
                //The new row is addressed by its placeholder row index.
                int i = 2147483646;
                var j = spread._newRowAnchorColumn;
                _range = new Reference(i, j, i, j);
            }
            else if (view.SelectionCount == 0)
            {
                //Get current cell
                view.GetActiveCell(out int row, out int col);
                // A lone active cell inside a merged area is widened to the whole merged range, so
                // the merge moves as one block.
                _range = new Reference(row, col, row, col);
                //fix _range
                if (worksheet.LayoutManager.FindMergedCell(_range.Row, _range.Column, _range.Row2, _range.Column2, out var value))
                    _range = value;
            }
            else
            {
                _range = view.GetSelection(0);
                // Entire-row or entire-column selections are marked by -1, or by spanning index 0
                // to the last index. These skip the merged-cell widening.
                var isFullRange = _range.Column == -1 || _range.Column == 0 && _range.Column2 == worksheet.ColumnCount - 1;
                var isFullColumn = _range.Row == -1 || _range.Row == 0 && _range.Row2 == worksheet.RowCount - 1;
                //fix range
                if (!isFullRange
                    && !isFullColumn
                    && worksheet.LayoutManager.FindMergedCell(_range.Row, _range.Column, _range.Row2, _range.Column2, out var resultRange))
                    _range = resultRange;
            }

            // If the grabbed cell is merged, the grab point is taken from the pointer's current
            // row and column instead, mapped from layout to model index.
            if (worksheet.LayoutManager.FindMergedCell(_lastHitRow, _lastHitColumn, out var mergedCell))
            {
                _lastHitRow = spread.LayoutData.GetRowLayoutModel(ViewportType.Cell).GetModelIndex(info.CurrentRow);
                _lastHitColumn = spread.LayoutData.GetColumnLayoutModel(ViewportType.Cell).GetModelIndex(info.CurrentColumn);
            }

            // Grabbing on or below the bottom edge gives a Down tooltip, and the grab row is
            // pulled back to the bottom row. Next come the top edge, then the right edge; anything
            // else gives Left.
            if (_lastHitRow >= _range.Row2)
            {
                _tooltipDirection = ExpandDirection.Down;
                _lastHitRow = _range.Row2;
            }
            else if (_lastHitRow <= _range.Row)
                _tooltipDirection = ExpandDirection.Up;
            else if (_lastHitColumn >= _range.Column2)
                _tooltipDirection = ExpandDirection.Right;
            else
                _tooltipDirection = ExpandDirection.Left;
            // The grab point is then clamped inside the source range. ContinueCellSelecting
            // subtracts it from the pointer position, so the offset between pointer and range
            // corner stays fixed while dragging.
            if (_lastHitRow <= _range.Row)
                _lastHitRow = _range.Row;
            if (_lastHitColumn > _range.Column2)
                _lastHitColumn = _range.Column2;
            else if (_lastHitColumn < _range.Column)
                _lastHitColumn = _range.Column;
            // In Column mode the active cell moves to the grabbed column in the first shown row;
            // in Row mode it moves to the grabbed row in the first shown column. Range mode leaves
            // the active cell alone.
            switch (_dragDropMode)
            {
                case DragDropMode.Column:
                    {
                        var rows = spread.LayoutData.GetRowLayoutModel(ViewportType.Cell);
                        if (rows.Count > 0)
                        {
                            var row = rows.GetModelIndex(0);
                            view.SetActiveCell(row, _lastHitColumn, true, false);
                        }

                        break;
                    }
           
                case DragDropMode.Row:
                    {
                        var columns = spread.LayoutData.GetColumnLayoutModel(ViewportType.Cell);
                        if (columns.Count > 0)
                        {
                            var col = columns.GetModelIndex(0);
                            view.SetActiveCell(_lastHitRow, col, true, false);
                        }

                        break;
                    }

            }
        }

        /// <summary>
        /// Called on each mouse move during the press; it turns the pointer position into a target
        /// range and repaints only when something visible changed.
        /// </summary>
        internal override void ContinueCellSelecting(ConsumerInfo info)
        {
            var spread = _spread;
            if (!_dragging)
            {
                // Movement here is measured both ways through Abs, so dragging up or left also
                // passes the DELTA threshold.
                if (System.Math.Abs(info.MouseMovedDistance.X) > DELTA ||
                    System.Math.Abs(info.MouseMovedDistance.Y) > DELTA)
                {
                    // if any commands is processing, will not change the start position of start cell selecting.
                    if (spread.IsProcessing && spread.ProcessingAction != ProcessingAction.DragCellRange)
                        return;
                    _dragging = true;
                }
                else
                    return;
            }

            var rowLayoutModel = spread.LayoutData.GetRowLayoutModel(ViewportType.Cell);
            var columnLayoutModel = spread.LayoutData.GetColumnLayoutModel(ViewportType.Cell);

            int currentModelRow;
            var layoutManager = spread.ActiveSheet.LayoutManager;

            // A negative layout row means the pointer is outside the cell area. It maps to the
            // last sheet row when below it, otherwise to row 0.
            if (info.CurrentRow < 0)
            {
                if (info.IsBottomSide)
                    currentModelRow = Worksheet.RowCount - 1;
                else
                    currentModelRow = 0;
            }
            else if (info.CurrentRow == GrapeCity.Spreadsheet.Constants.NewRow)
            {
                // The new-row placeholder maps to the first shown row when the new row sits on
                // top. At the bottom it maps to one past the last sheet row if allowed, else to
                // the last shown row.
                if (Worksheet.DataManager.NewRowPosition == NewRowPosition.Top)
                    currentModelRow = rowLayoutModel.GetModelIndex(0);
                else
                {
                    if (IsAllowAfterLastRow())
                        currentModelRow = Worksheet.RowCount;
                    else
                        currentModelRow = rowLayoutModel.GetModelIndex(rowLayoutModel.Count - 1);
                }
            }
            else if (info.CurrentRow == rowLayoutModel.Count)
            {
                if (IsAllowAfterLastRow())
                    currentModelRow = Worksheet.RowCount;
                else
                    currentModelRow = Worksheet.RowCount - 1;
            }
            else
                currentModelRow = rowLayoutModel.GetModelIndex(System.Math.Max(0, info.CurrentRow));

            int currentModelColumn;
            // Columns follow the same rules as rows, without a new-row case.
            if (info.CurrentColumn < 0)
            {
                if (info.IsRightSide)
                    currentModelColumn = Worksheet.ColumnCount - 1;
                else
                    currentModelColumn = 0;
            }
            else if (info.CurrentColumn == columnLayoutModel.Count)
            {
                if (IsAllowAfterLastColumn())
                    currentModelColumn = Worksheet.ColumnCount;
                else
                    currentModelColumn = Worksheet.ColumnCount - 1;
            }
            else
                currentModelColumn = columnLayoutModel.GetModelIndex(System.Math.Max(0, info.CurrentColumn));
            _currentRow = currentModelRow;
            _currentCol = currentModelColumn;
            var worksheet = Worksheet;
            // The target is recomputed only when there is no border yet, the cell or the part of
            // the cell under the pointer changed, or the border has not been painted.
            if (spread.DraggingBorderInfo == null ||
                _currentRow != spread.DraggingBorderInfo.CurrentModelRow ||
                _currentCol != spread.DraggingBorderInfo.CurrentModelColumn ||
                spread.DraggingBorderInfo.MousePositionOnCellPart != info.MousePositionOnCell ||
                Viewport.SelectionLayer.IsNotDraggingBorderPainted)
            {
                var range = _range;
                int row2;
                if (currentModelRow == Constants.NewRow)
                {
                    currentModelRow = row2 = Constants.NewRow;
                }
                else if (range.RowCount == worksheet.RowCount)
                {
                    // full range selected
                    currentModelRow = 0;
                    row2 = worksheet.RowCount - 1;
                }
                else
                {
                    // current row - last hit row + current selection row
                    currentModelRow = currentModelRow - _lastHitRow + range.Row;
                    if (currentModelRow < 0)
                        currentModelRow = 0;
                    // With frozen panes and auto scrolling in the second pane, a target above that
                    // viewport's first row is raised to the pane's first row, unless that row is
                    // the split row.
                    if (worksheet.View.FreezePanes)
                    {
                        var vcount = worksheet.LayoutManager.GetVerticalPaneCount() > 1 ? 1 : 0;
                        var hcount = worksheet.LayoutManager.GetHorizontalPaneCount() > 1 ? 1 : 0;
                        var viewport = ((SpreadsheetPane)spread.GetPane(vcount, hcount)).Viewport;
                        if (viewport.PaneRow == 1 && spread.AutoScrollManager.IsAutoScrolling)
                        {
                            var paneRow = viewport.Row == -2
                                ? layoutManager.GetPaneRow(viewport.PaneRow)
                                : spread.LayoutData.GetRowLayoutModel(ViewportType.Cell).GetModelIndex(viewport.Row);
                            if (paneRow != worksheet.View.SplitRow && currentModelRow < viewport.Row)
                                currentModelRow = paneRow;
                        }
                    }
                    row2 = currentModelRow + range.RowCount - 1;
                    // If allow after last row, row2 can greater than RowCount - 1.
                    if (!IsAllowAfterLastRow() && row2 >= worksheet.RowCount)
                    {
                        currentModelRow = worksheet.RowCount - range.RowCount;
                        row2 = worksheet.RowCount - 1;
                    }
                }

                int column2;
                // A source that spans all columns stays at 0 to the last column, so only rows
                // move.
                if (range.ColumnCount == worksheet.ColumnCount)
                {
                    // full range selected
                    currentModelColumn = 0;
                    column2 = worksheet.ColumnCount - 1;
                }
                else
                {
                    // current column - last hit column + current selection column
                    currentModelColumn = currentModelColumn - _lastHitColumn + range.Column;
                    if (currentModelColumn < 0)
                        currentModelColumn = 0;
                    if (worksheet.View.FreezePanes)
                    {
                        var vcount = worksheet.LayoutManager.GetVerticalPaneCount() > 1 ? 1 : 0;
                        var hcount = worksheet.LayoutManager.GetHorizontalPaneCount() > 1 ? 1 : 0;
                        var viewport = ((SpreadsheetPane)spread.GetPane(vcount, hcount)).Viewport;
                        if (viewport.PaneColumn == 1 && spread.AutoScrollManager.IsAutoScrolling)
                        {
                            var paneColumn = viewport.Row == -2
                                ? layoutManager.GetPaneColumn(viewport.PaneColumn)
                                : spread.LayoutData.GetColumnLayoutModel(ViewportType.Cell).GetModelIndex(viewport.Column);
                            if (paneColumn != worksheet.View.SplitColumn && currentModelColumn < viewport.Column)
                                currentModelColumn = paneColumn;
                        }
                    }
                    column2 = currentModelColumn + range.ColumnCount - 1;
                    // If allow after last column, column2 can greater than ColumnCount - 1.
                    if (!IsAllowAfterLastColumn() && column2 >= worksheet.ColumnCount)
                    {
                        currentModelColumn = worksheet.ColumnCount - range.ColumnCount;
                        column2 = worksheet.ColumnCount - 1;
                    }
                }
                // The target, the source and the mode are stored in the spread's shared
                // DraggingBorderInfo. The selection layer draws from it and
                // ProcessStopCellSelecting reads its Valid flag.
                _lastHistPositionOnCellPart = info.MousePositionOnCell;
                var currentRange = new Reference(currentModelRow, currentModelColumn, row2, column2);
                if (spread.DraggingBorderInfo == null)
                {
                    spread.DraggingBorderInfo = new DraggingBorderInfo(sourceRange: _range, currentRange: currentRange, tableSelection: TableSelection, mousePositionOnCell: _lastHistPositionOnCellPart, startCellSelectingRow: _currentRow, startCellSelectingColumn: _currentCol, consumerObject: ConsumerObject, tooltipDirection: _tooltipDirection, dragDropMode: _dragDropMode);
                }
                else
                {
                    spread.DraggingBorderInfo.SetData(sourceRange: _range, currentRange: currentRange, tableSelection: TableSelection, mousePositionOnCell: _lastHistPositionOnCellPart, startCellSelectingRow: _currentRow, startCellSelectingColumn: _currentCol, consumerObject: ConsumerObject, tooltipDirection: _tooltipDirection, dragDropMode: _dragDropMode);
                }
                // Column mode keeps the raw pointer column as the drop column, Row mode keeps the
                // raw pointer row, and Range mode keeps the offset top-left. Each mode repaints
                // its own indicator or selection.
                if (_dragDropMode == DragDropMode.Column)
                {
                    spread.InvalidateDragDropIndicator(true);
                    _lastProcessedRow = currentModelRow;
                    _lastProcessedColumn = _currentCol;
                }
                else if (_dragDropMode == DragDropMode.Row)
                {
                    spread.InvalidateDragDropIndicator(false);
                    _lastProcessedRow = _currentRow;
                    _lastProcessedColumn = currentModelColumn;
                }
                else
                {
                    spread.InvalidateSelections(true);
                    _lastProcessedRow = currentModelRow;
                    _lastProcessedColumn = currentModelColumn;
                }
            }
        }

        /// <summary>
        /// Passed into DraggingBorderInfo; the base adapter reports no table selection, and a
        /// subclass may override it.
        /// </summary>
        internal virtual TableSelection TableSelection => TableSelection.None;
        
        /// <summary>
        /// Runs on release. The active pane is read before and after the drop, because a pane
        /// change needs the data-validation layer rebuilt.
        /// </summary>
        protected override void ProcessStopCellSelecting(ConsumerInfo consumerInfo)
        {
            var spread = _spread;
            var worksheet = Worksheet;
            worksheet.LayoutManager.GetActivePane(out var endPaneIndexY, out var endPaneIndexX);
            var dragging = _dragging;
            if (dragging)
            {
                _dragging = false;
                // The shared border info is taken and cleared first, so painting stops showing the
                // dragged border whatever the command's outcome.
                var borderInfo = spread.DraggingBorderInfo;
                spread.DraggingBorderInfo = null;
                var range = _range;
                // No command runs when the source or the drop row is the new-row placeholder, or
                // when the drop top-left equals the source top-left.
                if (_range.Row != GrapeCity.Spreadsheet.Constants.NewRow && _lastProcessedRow != GrapeCity.Spreadsheet.Constants.NewRow)
                {
                    if (range.Row != _lastProcessedRow || range.Column != _lastProcessedColumn)
                    {
                        var viewport = Viewport;
                        if (worksheet.View.FreezePanes)
                        {
                            var vcount = worksheet.LayoutManager.GetVerticalPaneCount() > 1 ? 1 : 0;
                            var hcount = worksheet.LayoutManager.GetHorizontalPaneCount() > 1 ? 1 : 0;
                            viewport = ((SpreadsheetPane)spread.GetPane(vcount, hcount)).Viewport;
                            // The same frozen-pane correction as during the move is applied to the
                            // final drop position.
                            if (viewport.PaneRow == 1 && spread.AutoScrollManager.IsAutoScrolling)
                            {
                                var row = spread.LayoutData.GetRowLayoutModel(ViewportType.Cell).GetModelIndex(viewport.Row);
                                if (row != worksheet.View.SplitRow && _lastProcessedRow < viewport.Row)
                                    _lastProcessedRow = row;
                            }
                            if (viewport.PaneColumn == 1 && spread.AutoScrollManager.IsAutoScrolling)
                            {
                                var column = spread.LayoutData.GetColumnLayoutModel(ViewportType.Cell).GetModelIndex(viewport.Column);
                                if (column != worksheet.View.SplitColumn && _lastProcessedColumn < viewport.Column)
                                    _lastProcessedColumn = column;
                            }
                        }
                        // Any pending clipboard copy marquee on the worksheet is stopped before
                        // the cells change.
                        spread.StopClipboardCopyingWorksheet(true);
                        var processedColumn = _lastProcessedColumn;
                        var processedRow = _lastProcessedRow;
                        bool validOperation;
                        switch (_dragDropMode)
                        {
                            case DragDropMode.Column:
                                validOperation = borderInfo.Valid;
                                // A column drop to the right of the source, inside the sheet,
                                // targets one column further. Example: source columns 2–3 dropped
                                // on column 6 gives a target of 7. Row mode does the same for
                                // rows.
                                if (processedColumn > _range.Column2 && processedColumn < worksheet.ColumnCount)
                                    processedColumn++;
                                break;

                            case DragDropMode.Row:
                                validOperation = borderInfo.Valid;
                                if (processedRow > _range.Row2 && processedRow < worksheet.RowCount)
                                    processedRow++;
                                
                                break;

                            // Range mode has no validity check of its own, so a plain range drop
                            // always runs.
                            default:
                                validOperation = true;
                                break;
                        }
                       
                        if (validOperation)
                        {
                            var relocateCommand = CreateActionCommand(sourceRange: _range, currentRow: _currentRow, currentCol: _currentCol, targetRow: processedRow, targetColumn: processedColumn);
                            relocateCommand.IsUIAction = true;
                            // The command goes through the workbook set's CommandManager with
                            // IsUIAction set. On success the UI manager is told the selection
                            // changed; on failure a non-empty CustomData text is shown as a
                            // warning box.
                            var commandResult = worksheet.WorkbookSet.CommandManager.Execute(relocateCommand, worksheet.Workbook);
                            if (commandResult.Success)
                            {
                                ((GrapeCity.Wpf.SpreadSheet.UI.WpfUIManager)worksheet.WorkbookSet.UIManager)?.OnSelectionChanged(worksheet);
                            }
                            else if (commandResult.CustomData != null)
                            {
                                var message = commandResult.CustomData.ToString();
                                if (!string.IsNullOrEmpty(message))
                                {
                                    MessageBox.Show(message,GrapeCity.Wpf.SpreadSheet.UI.ResourceManagers.Constants.DefaultDialogTitle, MessageBoxButton.OK, MessageBoxImage.Warning);
                                }
                            }
                        }
                    }
                }
            }
            worksheet.LayoutManager.GetActivePane(out var endPaneIndexY2, out var endPaneIndexX2);
            if (endPaneIndexY != endPaneIndexY2 || endPaneIndexX != endPaneIndexX2)
                spread.RefreshDataValidationLayer(tooltipOnly: false);

            // Clean-up runs whether or not a drag happened. A plain click with the volatile-cells
            // flag set refreshes volatile cells in the pane that ends up active.
            spread.InvalidateSelections(false);
            if (dragging)
                spread.InvalidateDragDropIndicator(_dragDropMode == DragDropMode.Column);
            else if (consumerInfo.TriggerVolatileCellsAfterFinished)
                spread.RefreshVolatileCells(endPaneIndexY2, endPaneIndexX2);

            // Clears the busy flag that OnAfterStartCellSelecting set, so other actions may start
            // again.
            spread.ProcessingAction = ProcessingAction.None;
            spread.UpdateStructureStatus(!spread.IsEditing, true);
            spread.HideDraggingTooltip();
        }

        /// <summary>
        /// Builds the drop command on the same worksheet with all manipulation options and styles
        /// copied. The source gives the size, and the target gives the top-left. Subclasses may
        /// replace it.
        /// </summary>
        protected virtual GrapeCity.Spreadsheet.Commands.RangeActionsCommand CreateActionCommand(Reference sourceRange, int currentRow, int currentCol, int targetRow,
                                                                    int targetColumn)
        {
            // Column mode uses InsertSplitOverColumn and Row mode uses InsertSplitOverRow. Range
            // mode copies when Ctrl is held at release and cuts otherwise.
            var copyOption = GrapeCity.Spreadsheet.Commands.RangeActionsCommand.Actions.Cut;
            switch (_dragDropMode)
            {
                case DragDropMode.Column:
                    copyOption = GrapeCity.Spreadsheet.Commands.RangeActionsCommand.Actions.InsertSplitOverColumn;
                    break;

                case DragDropMode.Row:
                    copyOption = GrapeCity.Spreadsheet.Commands.RangeActionsCommand.Actions.InsertSplitOverRow;
                    break;

                default:
                    if ((Keyboard.Modifiers & ModifierKeys.Control) == ModifierKeys.Control)
                        copyOption = GrapeCity.Spreadsheet.Commands.RangeActionsCommand.Actions.Copy;
                    else
                        copyOption = GrapeCity.Spreadsheet.Commands.RangeActionsCommand.Actions.Cut;
                    break;
            }
            var worksheet = Worksheet;
            var relocateCommand =
                new GrapeCity.Spreadsheet.Commands.RangeActionsCommand(sourceWorksheet: worksheet, sourceRow: sourceRange.Row, sourceColumn: sourceRange.Column,
                                  rowCount: sourceRange.RowCount, columnCount: sourceRange.ColumnCount,
                                  targetWorksheet: worksheet,
                                  targetRow: targetRow, targetColumn: targetColumn, options: ManipulationOptions.All,
                                  actions: copyOption, copyStyle: true);

            return relocateCommand;
        }

        /// <summary>
        /// Handed to DraggingBorderInfo as the consumer; the base adapter uses its worksheet.
        /// </summary>
        internal virtual object ConsumerObject => Worksheet;

        /// <summary>
        /// Only Column mode may place the target past the last column, and only Row mode past the
        /// last row. These results drive the index mapping and clamping in ContinueCellSelecting.
        /// </summary>
        protected internal sealed override bool IsAllowAfterLastColumn()
        {
            return _dragDropMode == DragDropMode.Column;
        }

        protected internal sealed override bool IsAllowAfterLastRow()
        {
            return _dragDropMode == DragDropMode.Row;
        }
    }
}
