using System;
using GrapeCity.Spreadsheet;
using GrapeCity.Wpf.SpreadSheet.Views;

namespace GrapeCity.Wpf.SpreadSheet.Views.Spreadsheet.Adapters
{
    /// <summary>
    /// Selecting cells with the mouse: a press selects the cell (Ctrl adds a range, Shift extends
    /// the current one from the active cell), dragging stretches the range to the cell under the
    /// mouse. A merged cell is selected whole. While a formula is typed where a reference can go,
    /// the range is written into the formula instead. Started on a header, it selects whole rows
    /// or columns the same way.
    /// </summary>
    internal sealed class WorksheetSelectionAdapter : SelectionAdapterBase
    {
        private int _anchorRow;
        private int _anchorColumn;
        private bool _pickingReference;
        private readonly bool _wholeRows;
        private readonly bool _wholeColumns;

        internal WorksheetSelectionAdapter(BelnoRex spread, bool wholeRows = false, bool wholeColumns = false)
            : base(spread)
        {
            _wholeRows = wholeRows;
            _wholeColumns = wholeColumns;
        }

        /// <summary>
        /// Started on a row header: whole rows are selected.
        /// </summary>
        internal bool WholeRows => _wholeRows;

        /// <summary>
        /// Started on a column header: whole columns are selected.
        /// </summary>
        internal bool WholeColumns => _wholeColumns;

        protected override void OnAfterStartCellSelecting(ConsumerInfo info)
        {
            Worksheet sheet = Worksheet;
            int row = _startCellSelectingRow;
            int column = _startCellSelectingColumn;
            // On a header the active cell goes to the first cell of the row or column that the
            // pane shows, so the view stays where it is.
            if (sheet != null && _wholeColumns)
            {
                LayoutModel rows = _spread.LayoutData.GetRowLayoutModel(ViewportType.Cell);
                row = rows.Count == 0 ? -1 : rows.GetModelIndex(Math.Min(Math.Max(Viewport.Row, 0), rows.Count - 1));
            }
            if (sheet != null && _wholeRows)
            {
                LayoutModel columns = _spread.LayoutData.GetColumnLayoutModel(ViewportType.Cell);
                column = columns.Count == 0 ? -1 : columns.GetModelIndex(Math.Min(Math.Max(Viewport.Column, 0), columns.Count - 1));
            }
            if (sheet == null || row < 0 || column < 0)
            {
                _isCellSelecting = false;
                return;
            }
            BelnoRex spread = _spread;
            // A press on the bound sheet's new data row selects its cell there.
            if (row == Viewport.NewRowIndex)
            {
                _isCellSelecting = false;
                if (!spread.IsEditing)
                {
                    spread.SelectNewRow(column, column, column);
                }
                return;
            }
            _pickingReference = (spread.IsEditing || spread.IsModelessSelecting) && spread.FormulaSelectionFeauture.InputableRange;
            if (_pickingReference)
            {
                _anchorRow = row;
                _anchorColumn = column;
                PickReference(row, column);
                return;
            }
            if (spread.IsNewRowSelected)
            {
                spread.DeselectNewRow();
            }
            WorksheetView view = sheet.View;
            view.GetActiveCell(out int activeRow, out int activeColumn);
            if (_isShiftPress && view.SelectionCount > 0)
            {
                _anchorRow = activeRow;
                _anchorColumn = activeColumn;
                ReplaceLastSelection(view, row, column);
            }
            else
            {
                if (spread.OnLeaveCell(activeRow, activeColumn, row, column))
                {
                    _isCellSelecting = false;
                    return;
                }
                _anchorRow = row;
                _anchorColumn = column;
                if (!_isCtrlPress)
                {
                    view.ClearSelections(false);
                }
                Reference range = SelectedRange(sheet, row, column, row, column);
                view.AddSelection(range.Row, range.Column, range.Row2, range.Column2, false);
                view.SetActiveCell(row, column, !_wholeRows && !_wholeColumns, false);
                spread.OnEnterCell(row, column);
            }
            spread.OnSelectionChanged(sheet);
            spread.InvalidateSelections(false);
        }

        protected override void ProcessContinueCellSelecting(int modelRow, int modelColumn, int originalModelRow, int originalModelColumn, MousePositionOnCellPart mousePositionOnCell)
        {
            if (_wholeColumns)
            {
                modelRow = _anchorRow;
            }
            if (_wholeRows)
            {
                modelColumn = _anchorColumn;
            }
            if (modelRow < 0 || modelColumn < 0)
            {
                return;
            }
            if (_pickingReference)
            {
                PickReference(modelRow, modelColumn);
                return;
            }
            Worksheet sheet = Worksheet;
            ReplaceLastSelection(sheet.View, modelRow, modelColumn);
            _spread.OnSelectionChanged(sheet);
            _spread.InvalidateSelections(false);
        }

        protected override void ProcessStopCellSelecting(ConsumerInfo consumerInfo)
        {
            if (_pickingReference)
            {
                _spread.FormulaSelectionFeauture.FormulaEditorConnector.ConfirmAppendingParam();
                _spread.InvalidateFormulaSelectionLayer(true);
            }
        }

        /// <summary>
        /// The last selection becomes the range from the anchor to the given cell, widened over
        /// every merged cell it cuts.
        /// </summary>
        private void ReplaceLastSelection(WorksheetView view, int row, int column)
        {
            Reference range = SelectedRange(Worksheet, Math.Min(_anchorRow, row), Math.Min(_anchorColumn, column),
                Math.Max(_anchorRow, row), Math.Max(_anchorColumn, column));
            Reference[] selections = view.GetSelections(true);
            view.ClearSelections(false);
            for (int i = 0; i < selections.Length - 1; i++)
            {
                view.AddSelection(selections[i].Row, selections[i].Column, selections[i].Row2, selections[i].Column2, false);
            }
            view.AddSelection(range.Row, range.Column, range.Row2, range.Column2, false);
        }

        /// <summary>
        /// The range to select: from a header, the whole rows or columns it spans; else the range
        /// widened over its merged cells.
        /// </summary>
        private Reference SelectedRange(Worksheet sheet, int row, int column, int row2, int column2)
        {
            if (_wholeColumns)
            {
                return new Reference(0, column, sheet.RowCount - 1, column2);
            }
            if (_wholeRows)
            {
                return new Reference(row, 0, row2, sheet.ColumnCount - 1);
            }
            return GetMergedRange(sheet, row, column, row2, column2);
        }

        /// <summary>
        /// Widens a range until no merged cell sticks out of it.
        /// </summary>
        internal static Reference GetMergedRange(Worksheet sheet, int row, int column, int row2, int column2)
        {
            var layoutManager = sheet.LayoutManager;
            bool grown = true;
            while (grown && layoutManager.FindMergedCell(row, column, row2, column2, out Reference merged))
            {
                grown = false;
                if (merged.Row < row) { row = merged.Row; grown = true; }
                if (merged.Column < column) { column = merged.Column; grown = true; }
                if (merged.Row2 > row2) { row2 = merged.Row2; grown = true; }
                if (merged.Column2 > column2) { column2 = merged.Column2; grown = true; }
            }
            return new Reference(row, column, row2, column2);
        }

        /// <summary>
        /// Writes the range from the anchor to the given cell into the formula being edited.
        /// </summary>
        private void PickReference(int row, int column)
        {
            var reference = PickedReference(_anchorRow, _anchorColumn, row, column, _wholeRows, _wholeColumns);
            _spread.FormulaSelectionFeauture.FormulaEditorConnector.AppendReference(reference, Worksheet);
            _spread.FormulaChoosingRanges.Clear();
            _spread.FormulaChoosingRanges.Add(new Reference(reference.Row, reference.Column, reference.Row2, reference.Column2));
            _spread.InvalidateFormulaSelectionLayer(true);
        }

        /// <summary>
        /// The relative reference a pick from one cell to another writes into a formula; picked on
        /// a header, the whole columns (A:C) or rows (1:3) it spans (-1 on the other axis).
        /// </summary>
        internal static GrapeCity.CalcEngine.RangeReference PickedReference(int row, int column, int row2, int column2, bool wholeRows, bool wholeColumns)
        {
            return new GrapeCity.CalcEngine.RangeReference(
                wholeColumns ? -1 : Math.Min(row, row2), wholeRows ? -1 : Math.Min(column, column2), GrapeCity.CalcEngine.CellRelation.Both,
                wholeColumns ? -1 : Math.Max(row, row2), wholeRows ? -1 : Math.Max(column, column2), GrapeCity.CalcEngine.CellRelation.Both);
        }
    }
}
