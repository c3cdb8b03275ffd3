/*
 * Supplies column-header cells so the last header row always shows a caption, and removes fills
 * that match the workbook's normal fill. The caption comes from the bound data column or, failing
 * that, from an automatic letter label. Fonts are enlarged or shrunk by the owning worksheet's
 * zoom. A weak table records which cell objects have already been scaled, so that repeated reads
 * of a cached cell do not scale its font again.
 */
using System.Runtime.CompilerServices;
using GrapeCity.CalcEngine;
using GrapeCity.Spreadsheet;
using GrapeCity.Wpf.SpreadSheet.UI;
using GrapeCity.Wpf.SpreadSheet.Views;

namespace GrapeCity.Wpf.SpreadSheet
{
    internal sealed class ColumnHeaderViewportData : ViewportData
    {
        /// <summary>
        /// Holds cell objects whose font has already been zoom-scaled; being a
        /// ConditionalWeakTable, it does not keep those cells alive once the row cache drops them.
        /// </summary>
        private readonly ConditionalWeakTable<CellData, object> _scaledCells = new ConditionalWeakTable<CellData, object>();
        /// <summary>
        /// Passing Reference.Empty makes the base constructor take the border-combining area from
        /// the whole header layout.
        /// </summary>
        public ColumnHeaderViewportData(Worksheet worksheet, BelnoRex spread) : base(worksheet, spread, Reference.Empty)
        {
        }

        /// <summary>
        /// Reads the header cell straight from model indexes, skipping the base class's neighbour
        /// border merging and selection highlighting.
        /// </summary>
        private protected override CellData CreateCellData(int modelRow, int modelColumn)
        {
            return LayoutData.CreateCellDataFromModelIndexes(_worksheet, modelRow, modelColumn, false);
        }

        /// <summary>
        /// Returns the cached or newly built cell, then applies header-specific fixes; row and
        /// column are view indexes.
        /// </summary>
        internal override CellData this[int row, int column]
        {
            get
            {
                CellData cellData = base[row, column];

                // Only the bottom header row (index Count - 1 of the column-header row layout)
                // gets an auto caption, and only when it has no cell or no value yet.
                if ((cellData == null || cellData.Value == null) && row == (LayoutData.GetRowLayoutModel(Views.Spreadsheet.ViewportType.ColumnHeader).Count - 1))
                {
                    SubWorksheet worksheetCorner = (SubWorksheet)Worksheet;
                    if (cellData == null)
                    {
                        // A missing cell starts from the normal style with its fill cleared, so
                        // the header draws without a background.
                        cellData = new CellData();
                        cellData.CellFormatInternal.Format = worksheetCorner.Workbook.Styles.NormalStyle;
                        cellData.CellFormatInternal.Format.Fill = Fill.Empty;
                    }
                    else
                    {
                        Fill fill = cellData.CellFormatInternal.Format.Fill;
                        if (!(fill.IsEmpty() || fill.IsNoFill()))
                        {
                            // A fill equal to the normal style's fill is dropped, so the header
                            // background is drawn instead of a sheet-style fill.
                            if (worksheetCorner.Workbook.Styles.IsSameAsNormalFill(ref fill))
                            {
                                cellData.CellFormatInternal.Format.Fill = Fill.Empty;
                            }
                        }
                    }

                    // Zoom and data binding belong to the owner worksheet, not to the header
                    // sub-sheet itself.
                    Worksheet base_Worksheet = (Worksheet)worksheetCorner.Owner;
                    int zoomScale = base_Worksheet.View.ZoomScale;
                    // For example, a zoom of 150 scales the font by 1.5; at 100 nothing changes.
                    if (zoomScale != 100)
                    {
                        cellData.CellFormatInternal.Format.ScaleFont(zoomScale / 100d);
                    }

                    // The header column follows the cell-area column layout, so the view column is
                    // mapped to a model column for the caption lookup.
                    int colIndex = LayoutData.GetColumnLayoutModel(Views.Spreadsheet.ViewportType.Cell).GetModelIndex(column);
                    // A data-column caption is used only while the owner worksheet is bound to
                    // data.
                    GrapeCity.Spreadsheet.Data.DataManager dataManager = base_Worksheet.IsBindingData() ? base_Worksheet.DataManager : null;
                    if (dataManager != null)
                    {
                        string text = dataManager.GetDataColumnCaption(colIndex);
                        if (!string.IsNullOrEmpty(text))
                        {
                            cellData.Value = text;
                        }
                    }

                    // Without a caption, the letter label is built from the one-based position
                    // plus ColumnHeaderAutoLabelIndex; for model column 0 and no UI data, 1 is
                    // passed to IndexToLetter.
                    if (cellData.Value == null)
                    {
                        WorksheetUIData uiData = WorksheetUIData.Get(null, base_Worksheet, false);
                        cellData.Value = HeaderText.IndexToLetter(colIndex + (uiData == null ? 1 : uiData.ColumnHeaderAutoLabelIndex + 1));
                    }

                    // Stores the finished cell so that later reads find it non-null with a value
                    // and take the other branch.
                    base[row, column] = cellData;
                    // Marks the cell as already scaled, so the branch below will not scale its
                    // font a second time at the same zoom.
                    _scaledCells.GetValue(cellData, _ => null);
                }
                else if (cellData != null)
                {
                    SubWorksheet worksheet = (SubWorksheet)Worksheet;
                    Fill fill = cellData.CellFormatInternal.Format.Fill;
                    if (!(fill.IsEmpty() || fill.IsNoFill()))
                    {
                        if (worksheet.Workbook.Styles.IsSameAsNormalFill(ref fill))
                        {
                            cellData.CellFormatInternal.Format.Fill = Fill.Empty;
                        }
                    }

                    int zoomScale = worksheet.Owner.View.ZoomScale;
                    // Cells without a caption are scaled once, on the first read at a non-100
                    // zoom, and then recorded in the weak table.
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
    }
}
