/*
 * Supplies the cells of a row header viewport. The indexer reads the base cell data and, in the
 * last header column, builds a row-number cell whenever no cell or value exists, then stores it
 * back. Every returned cell has a fill equal to the Normal fill cleared and its font scaled once
 * by the owner sheet's zoom. A weak table records which cell data objects were already scaled.
 */
using System.Runtime.CompilerServices;
using GrapeCity.Spreadsheet;
using GrapeCity.Wpf.SpreadSheet.UI;
using GrapeCity.Wpf.SpreadSheet.Views;

namespace GrapeCity.Wpf.SpreadSheet
{
    /// <summary>
    /// The cells of a row header: the last header column shows the row numbers (or the bound
    /// data's row captions), the other columns show their own cells.
    /// </summary>
    internal sealed class RowHeaderViewportData : ViewportData
    {
        /// <summary>
        /// Keyed weakly by cell data object, so an entry lasts only as long as its cell data;
        /// without it, each later read of the same object would scale its font again.
        /// </summary>
        private readonly ConditionalWeakTable<CellData, object> _scaledCells = new ConditionalWeakTable<CellData, object>();
        public RowHeaderViewportData(Worksheet worksheet, BelnoRex spread) : base(worksheet, spread, Reference.Empty)
        {
        }

        private protected override CellData CreateCellData(int modelRow, int modelColumn)
        {
            return LayoutData.CreateCellDataFromModelIndexes(_worksheet, modelRow, modelColumn, false);
        }

        internal override CellData this[int row, int column]
        {
            get
            {
                CellData cellData = base[row, column];
                SubWorksheet header = (SubWorksheet)Worksheet;
                Worksheet owner = (Worksheet)header.Owner;
                // The number column is the last column of the row-header layout; with a single
                // header column, that is column 0.
                bool isCaptionColumn = column == LayoutData.GetColumnLayoutModel(Views.Spreadsheet.ViewportType.RowHeader).Count - 1;
                if (isCaptionColumn && (cellData == null || cellData.Value == null))
                {
                    if (cellData == null)
                    {
                        // A missing cell takes the Normal style's format with its fill emptied, so
                        // the header background shows.
                        cellData = new CellData();
                        cellData.CellFormatInternal.Format = header.Workbook.Styles.NormalStyle;
                        cellData.CellFormatInternal.Format.Fill = Fill.Empty;
                    }
                    else
                    {
                        ClearNormalFill(header, cellData);
                    }

                    int zoomScale = owner.View.ZoomScale;
                    // For example, at ZoomScale 150 the font is scaled by 1.5; at 100 nothing is
                    // done.
                    if (zoomScale != 100 && !_scaledCells.TryGetValue(cellData, out _))
                    {
                        cellData.CellFormatInternal.Format.ScaleFont(zoomScale / 100d);
                        _scaledCells.Add(cellData, null);
                    }

                    // The new data row shows no number; other rows show their 1-based model row,
                    // shifted by the sheet's auto-label start.
                    if (row != int.MaxValue - 1)
                    {
                        // The row is a view index, so it is mapped to its model row first; model
                        // row 4 with an auto-label index of 0 shows "5".
                        int modelRow = LayoutData.GetRowLayoutModel(Views.Spreadsheet.ViewportType.Cell).GetModelIndex(row);
                        WorksheetUIData uiData = WorksheetUIData.Get(null, owner, false);
                        int number = modelRow + 1 + (uiData == null ? 0 : uiData.RowHeaderAutoLabelIndex);
                        cellData.Value = number.ToString(System.Globalization.CultureInfo.InvariantCulture);
                    }

                    // Written back into the base data, so the next read returns this cell with its
                    // number already set.
                    base[row, column] = cellData;
                }
                else if (cellData != null)
                {
                    // Cells that have a value, and cells outside the number column, keep their
                    // content but get the same fill clearing and zoom scaling.
                    ClearNormalFill(header, cellData);
                    int zoomScale = owner.View.ZoomScale;
                    if (zoomScale != 100 && !_scaledCells.TryGetValue(cellData, out _))
                    {
                        cellData.CellFormatInternal.Format.ScaleFont(zoomScale / 100d);
                        _scaledCells.Add(cellData, null);
                    }
                }
                return cellData;
            }

            private protected set
            {
                base[row, column] = value;
            }
        }

        /// <summary>
        /// A fill equal to the Normal fill is cleared so the header background shows through.
        /// </summary>
        private static void ClearNormalFill(SubWorksheet header, CellData cellData)
        {
            Fill fill = cellData.CellFormatInternal.Format.Fill;
            // Empty and no-fill fills are skipped without comparing them to the Normal fill.
            if (!(fill.IsEmpty() || fill.IsNoFill()) && header.Workbook.Styles.IsSameAsNormalFill(ref fill))
            {
                cellData.CellFormatInternal.Format.Fill = Fill.Empty;
            }
        }
    }
}
