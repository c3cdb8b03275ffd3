/*
 * Lets the user edit a range reference in a formula being typed by dragging its highlighted frame
 * on the sheet. The shared base keeps a FormulaSelectionInfo that names the selection item and the
 * grabbed handle. FormulaDragDropAdapter moves the frame and keeps its size, and
 * FormulaResizeAdapter stretches it from the corner opposite the grabbed handle. Both set up their
 * offset or anchor on press and clear the spread's FormulaChoosingRanges. Then, on each move, they
 * write a new RangeReference into the item and push it to the formula text through the
 * FormulaEditorConnector. On release they clear the item's mouse-over flag.
 */
using System.Windows.Input;
using GrapeCity.CalcEngine;
using GrapeCity.Spreadsheet;
using GrapeCity.Wpf.SpreadSheet.Views.Spreadsheet;

namespace GrapeCity.Wpf.SpreadSheet.Views.Spreadsheet.Adapters
{
    internal abstract class DragResizeAdapter : SelectionAdapterBase
    {
        /// <summary>
        /// Gives the index into FormulaSelectionItems and the grabbed handle position; it is set
        /// once by the constructor.
        /// </summary>
        protected FormulaSelectionInfo _selectionInfo;

        internal DragResizeAdapter(BelnoRex spread, FormulaSelectionInfo selectionInfo)
            : base(spread)
        {
            _selectionInfo = selectionInfo;
        }
    }

    /// <summary>
    /// Moves a formula reference frame and keeps its row and column span.
    /// </summary>
    internal class FormulaDragDropAdapter : DragResizeAdapter
    {
        /// <summary>
        /// Distance from the frame's top-left to the grabbed cell, kept fixed while moving so the
        /// frame follows the pointer from where it was grabbed.
        /// </summary>
        private int _rowOffset;
        private int _columnOffset;
        
        internal FormulaDragDropAdapter(BelnoRex spread, FormulaSelectionInfo selectionInfo)
            : base(spread, selectionInfo)
        {
        }

        protected override void OnAfterStartCellSelecting(ConsumerInfo info)
        {
            var worksheet = Worksheet;
            var formulaSelectionLayer = Viewport.FormulaSelectionLayer;
            var spread = _spread;
            var formulaSelectionFeauture = spread.FormulaSelectionFeauture;
            var formulaSelectionFrames = formulaSelectionLayer.FormulaSelectionFrames;
            spread.FormulaChoosingRanges.Clear();

            var selectionItem = formulaSelectionFeauture.FormulaSelectionItems[_selectionInfo.SelectionItemIndex];
            var range = selectionItem.AbsoluteRange;
            // A whole-row or whole-column reference stores -1; for the offset it is treated as
            // starting at 0 and spanning the full sheet.
            int anchorRow = range.Row == -1 ? 0 : range.Row;
            int anchorColumn = range.Column == -1 ? 0 : range.Column;

            int rowCount = range.Row == -1 ? worksheet.RowCount : range.Row2 - range.Row + 1;
            int columnCount = range.Column == -1 ? worksheet.ColumnCount : range.Column2 - range.Column + 1;

            // The offset is clamped to 0 through count - 1. Example: a frame over rows 3–7 grabbed
            // at row 5 gives an offset of 2.
            _rowOffset = System.Math.Max(0, System.Math.Min(_lastHitRow - anchorRow, rowCount - 1));
            _columnOffset = System.Math.Max(0, System.Math.Min(_lastHitColumn - anchorColumn, columnCount - 1));

            // Commits the parameter being appended in the formula editor before the frame starts
            // to change.
            formulaSelectionFeauture.FormulaEditorConnector.ConfirmAppendingParam();
        }

        protected override void ProcessContinueCellSelecting(int modelRow, int modelColumn, int originalModelRow, int originalModelColumn, MousePositionOnCellPart mousePositionOnCell)
        {
            var worksheet = Worksheet;
            var formulaSelectionLayer = Viewport.FormulaSelectionLayer;
            var spread = _spread;
            var formulaSelectionFeauture = spread.FormulaSelectionFeauture;
            var selectionItem = formulaSelectionFeauture.FormulaSelectionItems[_selectionInfo.SelectionItemIndex];
            formulaSelectionFeauture.Spread.InvalidateFormulaSelectionLayer(true);

            var range = selectionItem.AbsoluteRange;

            // The new top is the hit row minus the grab offset, and the span stays the same. With
            // the 3–7 frame and offset 2, a hit on row 1 gives -1, which is clamped to rows 0–4.
            int row = _lastHitRow - _rowOffset;
            int row2 = row + range.Row2 - range.Row;
            int rowCount = row2 - row + 1;
            // A whole-column reference keeps -1 in both row slots, so it stays whole as it moves
            // sideways.
            if (range.Row == -1)
            {
                row = -1;
                row2 = -1;
                rowCount = worksheet.RowCount;
            }
            else if (row < 0)
            {
                row = 0;
                row2 = range.Row2 - range.Row;
                rowCount = row2 - row + 1;
            }
            else if (row2 > worksheet.RowCount - 1)
            {
                row = worksheet.RowCount - 1 + range.Row - range.Row2;
                row2 = worksheet.RowCount - 1;
                rowCount = row2 - row + 1;
            }

            int column = _lastHitColumn - _columnOffset;
            int column2 = column + range.Column2 - range.Column;
            int columnCount = column2 - column + 1;
            // Columns are placed with the same offset and clamping as rows.
            if (range.Column == -1)
            {
                column = -1;
                column2 = -1;
                columnCount = worksheet.ColumnCount;
            }
            else if (column < 0)
            {
                column = 0;
                column2 = range.Column2 - range.Column;
                columnCount = column2 - column + 1;
            }
            else if (column2 > worksheet.ColumnCount - 1)
            {
                column = worksheet.ColumnCount - 1 + range.Column - range.Column2;
                column2 = worksheet.ColumnCount - 1;
                columnCount = column2 - column + 1;
            }
            //fix range
            if (rowCount == 1
                && columnCount == 1
                && worksheet.LayoutManager.FindMergedCell(row, column, row2, column2, out var mergedCell))
            {
                row = mergedCell.Row;
                column = mergedCell.Column;
                row2 = mergedCell.Row2;
                column2 = mergedCell.Column2;
                if (worksheet.LayoutManager.FindMergedCell(row, column, out var mergedCell2)
                    && mergedCell2.Equals(mergedCell))
                {
                    row2 = row = mergedCell2.Row;
                    column2 = column = mergedCell2.Column;
                }
            }

            var oldRange = selectionItem.Range;
            // Keeps the absolute or relative markers of both corners of the old reference and
            // changes only the positions.
            var newRange = new RangeReference(row, column, oldRange.TopLeft.Relation, row2, column2, oldRange.BottomRight.Relation);
            selectionItem.Range = newRange;
            formulaSelectionFeauture.FormulaEditorConnector.UpdateText(selectionItem);
        }

        /// <summary>
        /// Only the hover flag is cleared; the range was already written during the moves.
        /// </summary>
        protected override void ProcessStopCellSelecting(ConsumerInfo consumerInfo)
        {
            var spread = _spread;
            var formulaSelectionFeauture = spread.FormulaSelectionFeauture;
            var selectionItem = formulaSelectionFeauture.FormulaSelectionItems[_selectionInfo.SelectionItemIndex];
            selectionItem.IsMouseOvering = false;
        }

        internal override Cursor GetCursor()
        {
            return SpreadCursors.GetCursor(SpreadCursorType.Moving);
        }
    }

    /// <summary>
    /// Resizes a formula reference frame by dragging one of its four corner handles.
    /// </summary>
    internal class FormulaResizeAdapter : DragResizeAdapter
    {
        /// <summary>
        /// The corner opposite the grabbed handle, fixed for the whole resize. The new frame always
        /// spans from it to the hit cell.
        /// </summary>
        private int _resizingAnchorRow;
        private int _resizingAnchorColumn;

        internal override bool IsMiddleCellChangeMouseBehavior => true;

        internal FormulaResizeAdapter(BelnoRex spread, FormulaSelectionInfo selectionInfo)
            : base(spread, selectionInfo)
        {
        }

        protected override void OnAfterStartCellSelecting(ConsumerInfo info)
        {
            var worksheet = Worksheet;
            var formulaSelectionLayer = Viewport.FormulaSelectionLayer;
            var spread = _spread;
            // A press on the new-row placeholder is treated as a press on the last sheet row.
            if (_startCellSelectingRow == GrapeCity.Spreadsheet.Constants.NewRow)
                _startCellSelectingRow = _lastHitRow = worksheet.RowCount - 1;

            var formulaSelectionFeauture = spread.FormulaSelectionFeauture;
            var formulaSelectionItems = formulaSelectionFeauture.FormulaSelectionItems;
            spread.FormulaChoosingRanges.Clear();

            var selectionItem = formulaSelectionItems[_selectionInfo.SelectionItemIndex];
            var range = selectionItem.AbsoluteRange;

            int row = range.Row;
            int row2 = range.Row2;
            int column = range.Column;
            int column2 = range.Column2;
            // Whole-row or whole-column references (-1) are expanded to the full index span, so
            // the anchor gets a real index.
            if (row < 0)
            {
                row = 0;
                row2 = worksheet.RowCount - 1;
            }
            if (column < 0)
            {
                column = 0;
                column2 = worksheet.ColumnCount - 1;
            }

            var position = _selectionInfo.Position;
            // The anchor is the corner opposite the handle. Example: for frame rows 2–5 and
            // columns 1–3, grabbing RightBottom anchors at row 2, column 1.
            switch (position)
            {
                case PositionSelection.LeftTop:
                    _resizingAnchorColumn = column2;
                    _resizingAnchorRow = row2;
                    break;
                case PositionSelection.RightTop:
                    _resizingAnchorColumn = column;
                    _resizingAnchorRow = row2;
                    break;
                case PositionSelection.LeftBottom:
                    _resizingAnchorColumn = column2;
                    _resizingAnchorRow = row;
                    break;
                case PositionSelection.RightBottom:
                    _resizingAnchorColumn = column;
                    _resizingAnchorRow = row;
                    break;
            }

            formulaSelectionFeauture.FormulaEditorConnector.ConfirmAppendingParam();
        }

        protected override void ProcessContinueCellSelecting(int modelRow, int modelColumn, int originalModelRow, int originalModelColumn, MousePositionOnCellPart mousePositionOnCell)
        {
            // The new-row placeholder maps to the last row when the new row is at the bottom, and
            // to row 0 otherwise.
            if (modelRow == GrapeCity.Spreadsheet.Constants.NewRow)
            {
                if (Worksheet.DataManager.NewRowPosition == NewRowPosition.Bottom)
                    modelRow = Worksheet.RowCount - 1;
                else
                    modelRow = 0;
            }

            var worksheet = Worksheet;
            var formulaSelectionLayer = Viewport.FormulaSelectionLayer;
            var spread = _spread;
            var formulaSelectionFeauture = spread.FormulaSelectionFeauture;
            var formulaSelectionItems = formulaSelectionFeauture.FormulaSelectionItems;
            // Nothing is done when the formula no longer has any selection items.
            if (formulaSelectionItems.Count == 0)
                return;

            formulaSelectionFeauture.Spread.InvalidateFormulaSelectionLayer(true);
            int hitRow = _lastHitRow;
            if (hitRow == GrapeCity.Spreadsheet.Constants.NewRow)
            {
                if (Worksheet.DataManager.NewRowPosition == NewRowPosition.Bottom)
                    hitRow = Worksheet.RowCount - 1;
                else
                    hitRow = 0;
            }
            // Off the cells (-1) the hit is taken as the first shown row or column.
            else if (hitRow < 0)
                hitRow = spread.LayoutData.GetRowLayoutModel(ViewportType.Cell).GetModelIndex(0);
            if (_lastHitColumn < 0)
                _lastHitColumn = spread.LayoutData.GetColumnLayoutModel(ViewportType.Cell).GetModelIndex(0);

            var selectionItem = formulaSelectionItems[_selectionInfo.SelectionItemIndex];
            var range = selectionItem.Range;

            // The frame is the bounding box of the anchor and the hit cell, so dragging past the
            // anchor flips the frame without leaving it inverted. Example: anchor (2,2) and hit
            // (5,0) give rows 2–5 and columns 0–2.
            int column = System.Math.Min(_lastHitColumn, _resizingAnchorColumn);
            int row = System.Math.Min(hitRow, _resizingAnchorRow);
            int column2 = System.Math.Max(_lastHitColumn, _resizingAnchorColumn);
            int row2 = System.Math.Max(hitRow, _resizingAnchorRow);
            // Covering every column gives a whole-row reference with -1 columns and absolute
            // markers. Covering every row gives a whole-column reference with -1 rows and
            // indeterminate markers. Otherwise the old corner markers are kept.
            if (column == 0 && column2 == worksheet.ColumnCount - 1)
                range = new RangeReference(row, -1, CellRelation.Absolute, row2, -1, CellRelation.Absolute);
            else if (row == 0 && row2 == worksheet.RowCount - 1)
                range = new RangeReference(-1, column, CellRelation.Indeterminate, -1, column2, CellRelation.Indeterminate);
            else
            {
                //fix range
                if (worksheet.LayoutManager.FindMergedCell(row, column, row2, column2, out var mergedCell))
                {
                    row = mergedCell.Row;
                    column = mergedCell.Column;
                    row2 = mergedCell.Row2;
                    column2 = mergedCell.Column2;
                    if (worksheet.LayoutManager.FindMergedCell(row, column, out var mergedCell2)
                        && mergedCell2.Equals(mergedCell))
                    {
                        row2 = row = mergedCell2.Row;
                        column2 = column = mergedCell2.Column;
                    }
                }
                range = new RangeReference(row, column, range.TopLeft.Relation, row2, column2, range.BottomRight.Relation);
            }
            selectionItem.Range = range;
            formulaSelectionFeauture.FormulaEditorConnector.UpdateText(selectionItem);
        }

        protected override void ProcessStopCellSelecting(ConsumerInfo consumerInfo)
        {
            var spread = _spread;
            var formulaSelectionFeauture = spread.FormulaSelectionFeauture;
            var formulaSelectionItems = formulaSelectionFeauture.FormulaSelectionItems;
            if (formulaSelectionItems.Count == 0)
                return;

            var selectionItem = formulaSelectionItems[_selectionInfo.SelectionItemIndex];
            selectionItem.IsMouseOvering = false;
        }

        /// <summary>
        /// Diagonal resize cursors fit the handle: top-left and bottom-right share one, top-right
        /// and bottom-left the other. Any other position gets no cursor.
        /// </summary>
        internal override Cursor GetCursor()
        {
            switch (_selectionInfo.Position)
            {
                case PositionSelection.LeftTop:
                case PositionSelection.RightBottom:
                    return Cursors.SizeNWSE;
                case PositionSelection.RightTop:
                case PositionSelection.LeftBottom:
                    return Cursors.SizeNESW;
            }
            return null;
        }
    }
}
