/*
 * Keeps a sparse, lazily filled cache of per-row cell data for a worksheet viewport, addressed by
 * view indexes. A display instance owns a second, non-display instance that caches raw
 * model-derived cells. When display cells are built, each one's borders are combined with the
 * facing borders of its four raw neighbours, so that shared edges agree. Selection and active-cell
 * backgrounds are added while cells are created, and a separate row cache serves the new-row line.
 * UpdateMergedCellsData refreshes the merge anchors in both caches after merges change, and
 * subclasses change how cells are created or refined.
 */
using GrapeCity.CalcEngine;
using GrapeCity.Spreadsheet;
using GrapeCity.Wpf.SpreadSheet.Views;
using GrapeCity.Wpf.SpreadSheet.Views.Spreadsheet;
using System;
using Worksheet = GrapeCity.Spreadsheet.Worksheet;
using WorksheetData = GrapeCity.Wpf.SpreadSheet.UI.WorksheetUIData;

namespace GrapeCity.Wpf.SpreadSheet
{
    //--------------------------------------------------------------------------------
    // Viewport Data
    //--------------------------------------------------------------------------------
    /// <summary>
    /// Represents a view of the spreadsheet data.
    /// </summary>
    internal class ViewportData : RowDataCollection
    {
        //--------------------------------------------------------------------------------
        // ctor
        //--------------------------------------------------------------------------------
        public ViewportData(Worksheet worksheet, BelnoRex spread, Reference limitedBorderArea)
            : this(worksheet, spread.LayoutData, spread.SharedObjects.BorderLineLayoutEngine, true, limitedBorderArea)
        {
        }

        //--------------------------------------------------------------------------------
        // ctor
        //--------------------------------------------------------------------------------
        private ViewportData(Worksheet worksheet, LayoutData layoutData, BorderLineLayoutEngine borderEngine, bool isDisplayViewportData, Reference limitedBorderArea)
            : base(worksheet.RowCount)
        {
            // Header sub-sheets mix layouts: a column-header sheet takes its rows from the header
            // layout and its columns from the cell layout, and a row-header sheet does the
            // opposite.
            WorksheetType sheetType = worksheet.Type;
            if (sheetType == WorksheetType.SubWorksheet)
            {
                switch (worksheet.SubType)
                {
                    case WorksheetSubType.ColumnHeader:
                        _rowViewportType = ViewportType.ColumnHeader;
                        _columnViewportType = ViewportType.Cell;
                        break;
                    case WorksheetSubType.RowHeader:
                        _rowViewportType = ViewportType.Cell;
                        _columnViewportType = ViewportType.RowHeader;
                        break;
                    default:
                        _rowViewportType = ViewportType.Cell;
                        _columnViewportType = ViewportType.Cell;
                        break;
                }
            }
            else
            {
                _rowViewportType = ViewportType.Cell;
                _columnViewportType = ViewportType.Cell;
            }

            // An empty area means borders combine across the whole layout; for example, 10 layout
            // rows give rows 0 through 9.
            if (limitedBorderArea.IsEmpty())
            {
                _minCompositeBorderRow = _minCompositeBorderColumn = 0;
                _maxCompositeBorderRow = layoutData.GetRowLayoutModel(_rowViewportType).Count - 1;
                _maxCompositeBorderColumn = layoutData.GetColumnLayoutModel(_columnViewportType).Count - 1;
            }
            else
            {
                _minCompositeBorderRow = limitedBorderArea.Row;
                _maxCompositeBorderRow = limitedBorderArea.Row2;
                _minCompositeBorderColumn = limitedBorderArea.Column;
                _maxCompositeBorderColumn = limitedBorderArea.Column2;
            }

            // The assignment inside the if both stores the flag and tests it; only a display
            // instance builds the inner raw instance, which gets the same border rectangle.
            if (_isDisplayViewportData = isDisplayViewportData)
            {
                _originalViewData = new ViewportData(worksheet, layoutData, borderEngine, false,
                    new Reference(_minCompositeBorderRow, _minCompositeBorderColumn, _maxCompositeBorderRow, _maxCompositeBorderColumn));
            }

            // These fields are set after the inner instance is built; the inner instance sets its
            // own copies through the same constructor.
            _borderEngine = borderEngine;
            _worksheet = worksheet;
            _spread = ((UI.WpfWorkbook)worksheet.Workbook).Spread;
            LayoutData = layoutData;
        }

        //--------------------------------------------------------------------------------
        // ctor
        //--------------------------------------------------------------------------------
        private protected ViewportData(Worksheet worksheet) : base(worksheet.RowCount)
        {
            // Used by subclasses that set up their own state; none of the layout, border or
            // inner-instance fields are set here.
            _isDisplayViewportData = true;
        }

        internal Worksheet Worksheet => _worksheet;

        /// <summary>
        /// Creates the column data on first request and caches it for later calls.
        /// </summary>
        internal ColumnData GetColumnData(int columnIndex)
        {
            ColumnData columnData = _columns[columnIndex];
            if (columnData == null)
            {
                _columns[columnIndex] = columnData = LayoutData.CreateColumnData(columnIndex);
            }

            return columnData;
        }

        /// <summary>
        /// Creates and caches the row on first request, so the call never returns null.
        /// </summary>
        internal RowData GetRowData(int rowIndex)
        {
            RowData rowData = this[rowIndex];
            if (rowData == null)
            {
                this[rowIndex] = rowData = LayoutData.CreateRowData(_worksheet, rowIndex);
            }

            return rowData;
        }

        /// <summary>
        /// Takes model indexes. A display instance maps them to view indexes and combines borders,
        /// keeping the new-row marker as it is. A raw instance reads the model directly and passes
        /// -1 for the new row. Both results then get the selection background.
        /// </summary>
        private protected virtual CellData CreateCellData(int modelRow, int modelColumn)
        {
            Worksheet worksheet = _worksheet;

            CellData cellData;

            if (_isDisplayViewportData)
            {
                cellData = GetProcessedBordersCellData(
                    modelRow == NewRowModelIndex ? NewRowModelIndex : LayoutData.GetRowLayoutModel(_rowViewportType).GetViewIndex(modelRow),
                    LayoutData.GetColumnLayoutModel(_columnViewportType).GetViewIndex(modelColumn), false);
            }
            else
            {
                cellData = LayoutData.CreateCellDataFromModelIndexes(worksheet, modelRow == NewRowModelIndex ? -1 : modelRow, modelColumn, false);
            }

            return OverridesBackground(cellData, modelRow, modelColumn);
        }

        /// <summary>
        /// Sets OverrideBackground on the given cell itself when the cell is in a visible colour
        /// selection. For an empty cell it returns the shared selection cell data instead, because
        /// CellData.Empty must not be changed.
        /// </summary>
        internal CellData OverridesBackground(CellData cellData, int modelRow, int modelColumn, bool includeMergedCell = true)
        {
            Worksheet worksheet = _worksheet;
            BelnoRex spread = _spread;
            // Highlights cells only on the worksheet being worked on, or on any worksheet when
            // none is set.
            if (spread.WorkingWorksheet == null || worksheet == spread.WorkingWorksheet)
            {
                SelectionStyle selectionStyle = spread._selectionStyle;
                if (selectionStyle == SelectionStyle.Color || selectionStyle == SelectionStyle.Both)
                {
                    WorksheetView view = worksheet.View;
                    if (spread.IsDisplaySelection && view.IsBelongToSelection(modelRow, modelColumn))
                    {
                        bool isAnchor;
                        view.GetActiveCell(out int activeCellRow, out int activeCellColumn);
                        // When the active cell lies in a merge, every cell in that merged range
                        // counts as the anchor; callers that pass false compare only the exact
                        // active cell.
                        if (includeMergedCell && worksheet.LayoutManager.FindMergedCell(activeCellRow, activeCellColumn, out Reference mergedCell))
                        {
                            isAnchor = mergedCell.Contains(modelRow, modelColumn);
                        }
                        else
                        {
                            isAnchor = modelRow == activeCellRow && modelColumn == activeCellColumn;
                        }

                        if (cellData == CellData.Empty)
                        {
                            if (spread.GetSelectionData(isAnchor) is CellData emptyCellData)
                            {
                                return emptyCellData;
                            }
                        }
                        else
                        {
                            cellData.OverrideBackground = isAnchor ? spread.ActiveCellBackground : spread.SelectionBackground;
                        }
                    }
                }
            }

            return cellData;
        }

        /// <summary>
        /// Looks in the row cache first and builds and caches the cell only on a miss.
        /// </summary>
        private protected virtual CellData GetOrCreateCellData(RowData rowData, int row, int column)
        {
            CellData cellData = rowData[column];
            return cellData ?? CreateCellData(rowData, row, column, false);
        }

        /// <summary>
        /// Takes view indexes. A display instance combines borders directly, while a raw instance
        /// converts to model indexes and reads the model. The result is stored under the view
        /// column when rowData is given.
        /// </summary>
        private protected CellData CreateCellData(RowData rowData, int row, int column, bool skipBoundaries)
        {
            CellData cellData;

            if (_isDisplayViewportData)
            {
                cellData = GetProcessedBordersCellData(row, column, skipBoundaries);
            }
            else
            {
                LayoutData layoutData = LayoutData;
                row = layoutData.ConvertViewIndexToModelIndex(_rowViewportType, row, true);
                int modelColumn = layoutData.ConvertViewIndexToModelIndex(_columnViewportType, column, false);

                // This calls the virtual model-index overload, so subclass overrides such as the
                // column header's take effect here.
                cellData = CreateCellData(row, modelColumn);
            }

            if (rowData != null)
            {
                rowData[column] = cellData;
            }

            return cellData;
        }

        /// <summary>
        /// Reads the cell at a view position, or in the new row when row equals NewRowModelIndex.
        /// CellData.Empty is returned as null, so callers can test for a missing cell with a null
        /// check.
        /// </summary>
        internal virtual CellData this[int row, int column]
        {
            get
            {

                RowData rowData;
                CellData cellData;

                if (row == NewRowModelIndex)
                {
                    rowData = _newRowData;
                    if (rowData == null)
                    {
                        _newRowData = rowData = LayoutData.CreateNewRowData(_worksheet);
                    }

                    // The new-row cache is keyed by model column, unlike ordinary rows, which are
                    // keyed by view column.
                    int modelColumn = LayoutData.GetColumnLayoutModel(ViewportType.Cell).GetModelIndex(column);
                    cellData = rowData[modelColumn];
                    if (cellData == null)
                    {
                        BelnoRex spread = this._spread;
                        // The spread's own new-row cell takes priority; the model is read only
                        // when the spread has none.
                        cellData = spread.GetNewRowCellData(modelColumn, false);
                        if (cellData == null)
                        {
                            cellData = CreateCellData(row, modelColumn);
                        }

                        Worksheet worksheet = _worksheet;
                        if (spread.WorkingWorksheet == null || worksheet == spread.WorkingWorksheet)
                        {
                            SelectionStyle selectionStyle = spread._selectionStyle;
                            if (selectionStyle == SelectionStyle.Color || selectionStyle == SelectionStyle.Both)
                            {
                                if (spread.IsNewRowSelected)
                                {
                                    // Selected drawing objects turn off new-row highlighting.
                                    // Otherwise only columns inside the new-row selection are
                                    // coloured, with the anchor column getting the active-cell
                                    // background.
                                    if (spread.ActiveSheet.Drawing.ContainsSelectedDrawingObjects)
                                    {
                                        cellData.OverrideBackground = null;
                                    }
                                    else if (spread._newRowSelection.Column <= modelColumn && modelColumn <= spread._newRowSelection.Column2)
                                    {
                                        bool isAnchor = modelColumn == spread._newRowAnchorColumn;
                                        if (cellData == CellData.Empty)
                                        {
                                            if (spread.GetSelectionData(isAnchor) is CellData emptyCellData)
                                            {
                                                return emptyCellData;
                                            }
                                        }
                                        else
                                        {
                                            cellData.OverrideBackground = isAnchor ? spread.ActiveCellBackground : spread.SelectionBackground;
                                        }
                                    }
                                    else
                                    {
                                        cellData.OverrideBackground = null;
                                    }
                                }
                                else
                                {
                                    cellData.OverrideBackground = null;
                                }
                            }
                        }

                        rowData[modelColumn] = cellData;
                    }
                }
                else
                {
                    rowData = this[row];
                    if (rowData == null)
                    {
                        this[row] = rowData = LayoutData.CreateRowData(_worksheet, row);
                    }

                    cellData = GetOrCreateCellData(rowData, row, column);
                }

                // Converts the Empty marker to null.
                return cellData != CellData.Empty ? cellData : null;
            }
            // Writes into the row cache, creating the row on first use; the new-row marker is not
            // treated specially here.
            private protected set
            {
                RowData rowData = this[row];
                if (rowData == null)
                {
                    this[row] = rowData = LayoutData.CreateRowData(_worksheet, row);
                }

                rowData[column] = value;
            }
        }

        /// <summary>
        /// Scans from column + 1 to maxColumn inclusive and returns the first cell that is not
        /// Empty. For example, column 2 with maxColumn 5 checks 3, 4 and 5. It gives -1 and null
        /// when nothing is found or when column is not below maxColumn.
        /// </summary>
        public CellData NextNonEmptyColumnInRow(int row, int column, int maxColumn, out int foundColumn)
        {
            if (column < maxColumn)
            {
                RowData rowData = this[row];
                if (rowData == null)
                {
                    this[row] = rowData = LayoutData.CreateRowData(_worksheet, row);
                }

                ++column;

                // Each scanned position is created and cached along the way, so a scan fills the
                // row cache as a side effect.
                CellData cellData = GetOrCreateCellData(rowData, row, column);
                while (cellData == CellData.Empty && column < maxColumn)
                {
                    cellData = GetOrCreateCellData(rowData, row, ++column);
                }

                if (cellData != CellData.Empty)
                {
                    foundColumn = column;
                    return cellData;
                }
            }

            foundColumn = -1;
            return null;
        }

        /// <summary>
        /// mergedCells holds view ranges and modelMergedCells holds the matching model ranges at
        /// the same indexes. Both caches must be refreshed here before merged anchors are drawn,
        /// and raw instances ignore the call.
        /// </summary>
        internal void UpdateMergedCellsData(Reference[] mergedCells, Reference[] modelMergedCells)
        {
            if (!_isDisplayViewportData)
            {
                return;
            }

            LayoutData layoutData = LayoutData;
            if (mergedCells == null || layoutData == null)
            {
                return;
            }

            Worksheet worksheet = _worksheet;
            LayoutModel columnLayoutModel = layoutData.GetColumnLayoutModel(_columnViewportType), rowLayoutModel = layoutData.GetRowLayoutModel(_rowViewportType);
            ViewportData originalViewData = _originalViewData;

            // First pass: where the model cell at a merge's top-left view position is not the
            // merge's model anchor, the raw cache at that view position gets the anchor's content.
            for (int i = 0; i < mergedCells.Length; i++)
            {
                int firstViewRow = mergedCells[i].Row, firstViewColumn = mergedCells[i].Column,
                    lastViewRow = mergedCells[i].Row2,
                    firstModelRow = rowLayoutModel.GetModelIndex(firstViewRow), firstModelColumn = columnLayoutModel.GetModelIndex(firstViewColumn);

                // This happens, for example, when the anchor's row or column has been moved or has
                // no view position.
                if (firstModelRow != modelMergedCells[i].Row || firstModelColumn != modelMergedCells[i].Column)
                {
                    RowData rowData = originalViewData.GetRowData(firstViewRow);
                    CellData originalCellData = rowData[firstViewColumn];
                    if (originalCellData == null)
                    {
                        int endModelRow = modelMergedCells[i].Row, endModelColumn = modelMergedCells[i].Column;
                        CellData mergedCellData = LayoutData.CreateCellDataFromModelIndexes(worksheet, endModelRow, endModelColumn);
                        // The border is taken from the model cell that actually sits at the view
                        // top-left, with its diagonals cleared, so the anchor's content is drawn
                        // with borders that fit its visible position.
                        originalCellData = LayoutData.CreateCellDataFromModelIndexes(worksheet, firstModelRow, firstModelColumn);

                        if (originalCellData != CellData.Empty)
                        {
                            Border orithinalCellBorder = originalCellData.CellFormatInternal.Format.Border;
                            orithinalCellBorder.DiagonalDown = orithinalCellBorder.DiagonalUp = false;
                            mergedCellData.CellFormatInternal.Format.Border = orithinalCellBorder;
                        }

                        // The merged range is not consulted for the anchor test, since this cell
                        // already stands for the whole merge.
                        rowData[firstViewColumn] = OverridesBackground(mergedCellData, endModelRow, endModelColumn, false);
                    }
                }
            }

            // Second pass: makes sure a raw cell exists at each merge's top-left view position,
            // then rebuilds the display cell there with combined borders.
            for (int i = 0; i < mergedCells.Length; i++)
            {
                int firstViewRow = mergedCells[i].Row;
                RowData rowData = this[firstViewRow];
                if (rowData == null)
                {
                    this[firstViewRow] = rowData = layoutData.CreateRowData(worksheet, firstViewRow);
                }

                RowData originalViewDataRowData = originalViewData.GetRowData(firstViewRow);
                CellData cellData = originalViewDataRowData[mergedCells[i].Column];
                if (cellData == null)
                {
                    cellData = originalViewData.CreateCellData(modelMergedCells[i].Row, modelMergedCells[i].Column);
                    bool borderChanged = false;

                    Border cellBorder = cellData.CellFormat.Format.Border;
                    // A left border set on a model anchor column that has no view position is
                    // removed. The negative index is complemented to a view position, and the
                    // model column there is looked up.
                    if (!BorderLineLayoutEngine.IsEmptyOrNoLine(cellBorder.Left.Style))
                    {
                        int viewColumn = columnLayoutModel.GetViewIndex(modelMergedCells[i].Column);
                        if (viewColumn < 0)
                        {
                            cellBorder.Left = BorderLine.NoLine;
                            borderChanged = true;
                            viewColumn = columnLayoutModel.GetModelIndex(~viewColumn);
                            // If that visible column is the merge's last model column, the merged
                            // cell takes that column's right border.
                            if (viewColumn == modelMergedCells[i].Column2)
                            {
                                CellData rightBorderCellData = originalViewData.CreateCellData(modelMergedCells[i].Row, viewColumn);
                                cellBorder.Right = rightBorderCellData.CellFormatInternal.Format.Border.Right;
                            }
                        }
                    }

                    // Rows get the same treatment: a hidden anchor row loses its top border and
                    // may take the bottom border of the merge's last row.
                    if (!BorderLineLayoutEngine.IsEmptyOrNoLine(cellBorder.Top.Style))
                    {
                        int viewRow = rowLayoutModel.GetViewIndex(modelMergedCells[i].Row);
                        if (viewRow < 0)
                        {
                            cellBorder.Top = BorderLine.NoLine;
                            borderChanged = true;
                            viewRow = rowLayoutModel.GetModelIndex(~viewRow);
                            if (viewRow == modelMergedCells[i].Row2)
                            {
                                CellData bottomBorderCellData = originalViewData.CreateCellData(viewRow, modelMergedCells[i].Column);
                                cellBorder.Bottom = bottomBorderCellData.CellFormatInternal.Format.Border.Bottom;
                            }
                        }
                    }

                    if (borderChanged)
                    {
                        cellData.CellFormatInternal.Format.Border = cellBorder;
                    }

                    originalViewDataRowData[mergedCells[i].Column] = cellData;
                }

                // Calls the virtual overload, so a subclass decides whether combining reaches past
                // the composite area.
                rowData[mergedCells[i].Column] = GetProcessedBordersCellData(firstViewRow, mergedCells[i].Column);
            }
        }

        /// <summary>
        /// By default, neighbours anywhere in the layout are consulted, not only those inside the
        /// composite area.
        /// </summary>
        private protected virtual CellData GetProcessedBordersCellData(int row, int column) => GetProcessedBordersCellData(row, column, true);
        /// <summary>
        /// Starts from the raw cell's border, or the normal style's border when the cell is
        /// missing. Each facing side of the four raw neighbours is considered, and
        /// CompareBorderLine decides whether the neighbour's line replaces the current side. A new
        /// cell is returned only if a side changed.
        /// </summary>
        private protected CellData GetProcessedBordersCellData(int row, int column, bool skipBoundaries)
        {
            CellData processedCentralCellData;
            Border borderAccumulator;

            // The raw instance's indexer builds and caches neighbours by view index on demand, and
            // returns null for empty cells.
            CellData centralCellData = _originalViewData[row, column];
            if (centralCellData != null)
            {
                borderAccumulator = centralCellData.CellFormatInternal.Format.Border;
            }
            else
            {
                borderAccumulator = Worksheet.Workbook.Styles.NormalStyle.Border;
            }
            ViewportData originalViewData = _originalViewData;
            BorderLineLayoutEngine borderEngine = _borderEngine;
            bool centralCellWasUpdated = false;
            LayoutModel layoutModelRows = LayoutData.GetRowLayoutModel(_rowViewportType), layoutModelColumns = LayoutData.GetColumnLayoutModel(_columnViewportType);

            // The new row has no vertical neighbours, so only its left and right sides are
            // combined.
            if (row != NewRowModelIndex)
            {
                // At the first row of the composite area the top neighbour is ignored, unless
                // skipBoundaries allows any row above 0.
                if (row > _minCompositeBorderRow || skipBoundaries && row > 0)
                {
                    if (originalViewData[row - 1, column] is CellData topCellData)
                    {
                        BorderLine bottomBorderLine = topCellData.CellFormatInternal.Format.Border.Bottom;
                        if (bottomBorderLine.Style != BorderLineStyle.None && borderEngine.CompareBorderLine(borderAccumulator.Top, bottomBorderLine))
                        {
                            borderAccumulator.Top = bottomBorderLine;
                            centralCellWasUpdated = true;
                        }
                    }
                }
            }

            if (column > _minCompositeBorderColumn || skipBoundaries && column > 0)
            {
                if (originalViewData[row, column - 1] is CellData leftCellData)
                {
                    BorderLine rightBorderLine = leftCellData.CellFormatInternal.Format.Border.Right;
                    if (rightBorderLine.Style != BorderLineStyle.None && borderEngine.CompareBorderLine(borderAccumulator.Left, rightBorderLine))
                    {
                        borderAccumulator.Left = rightBorderLine;
                        centralCellWasUpdated = true;
                    }
                }
            }

            // The right neighbour counts while inside the area, or, with skipBoundaries, while
            // column + 1 stays within the column layout.
            if (column < _maxCompositeBorderColumn || skipBoundaries && column + 1 < layoutModelColumns.Count)
            {
                if (originalViewData[row, column + 1] is CellData rightCellData)
                {
                    BorderLine leftBorderLine = rightCellData.CellFormatInternal.Format.Border.Left;
                    if (leftBorderLine.Style != BorderLineStyle.None && borderEngine.CompareBorderLine(borderAccumulator.Right, leftBorderLine))
                    {
                        borderAccumulator.Right = leftBorderLine;
                        centralCellWasUpdated = true;
                    }
                }
            }

            if (row != NewRowModelIndex)
            {
                if (row < _maxCompositeBorderRow || skipBoundaries && row + 1 < layoutModelRows.Count)
                {
                    if (originalViewData[row + 1, column] is CellData bottomCellData)
                    {
                        BorderLine topBorderLine = bottomCellData.CellFormatInternal.Format.Border.Top;
                        if (topBorderLine.Style != BorderLineStyle.None && borderEngine.CompareBorderLine(borderAccumulator.Bottom, topBorderLine))
                        {
                            borderAccumulator.Bottom = topBorderLine;
                            centralCellWasUpdated = true;
                        }
                    }
                }
            }

            // Builds a separate cell so the updated border is attached to a new CellData object;
            // with no raw cell, the normal style is used with the combined border.
            if (centralCellWasUpdated)
            {
                processedCentralCellData = new CellData();
                processedCentralCellData.CellFormatInternal.Format.Fill = Fill.Empty;
                if (centralCellData != null)
                {
                    processedCentralCellData.Value = centralCellData.Value;
                    processedCentralCellData.Formula = centralCellData.Formula;
                    processedCentralCellData.CellFormatInternal = centralCellData.CellFormatInternal;
                    processedCentralCellData.OverrideBackground = centralCellData.OverrideBackground;
                }
                else
                {
                    processedCentralCellData.CellFormatInternal.Format = Worksheet.Workbook.Styles.NormalStyle;
                }

                processedCentralCellData.CellFormatInternal.Format.Border = borderAccumulator;
                return processedCentralCellData;
            }

            // With no border change, the raw cell is returned as it is, and a missing one becomes
            // CellData.Empty.
            return centralCellData != null ? centralCellData : CellData.Empty; 
        }

        #region fields
        /// <summary>
        /// Marker for the new-row line, chosen so that it cannot be an ordinary row index.
        /// </summary>
        private const int NewRowModelIndex = int.MaxValue - 1;

        private SparseArray<ColumnData> _columns;

        // Viewport back reference.
        internal Worksheet _worksheet;

        private BelnoRex _spread;

        protected LayoutData LayoutData;
        private bool _isDisplayViewportData;
        /// <summary>
        /// Raw, model-derived cell cache used as the source for border combining; set only on
        /// display instances built by the main constructor.
        /// </summary>
        private ViewportData _originalViewData;
        private BorderLineLayoutEngine _borderEngine;

        private protected ViewportType _rowViewportType, _columnViewportType;

        private protected RowData _newRowData;

        /// <summary>
        /// Inclusive view-index rectangle within which neighbour borders combine and, for printing,
        /// borders are kept.
        /// </summary>
        private protected int _minCompositeBorderRow, _maxCompositeBorderRow, _minCompositeBorderColumn, _maxCompositeBorderColumn;
        #endregion
    }
}
