/*
 * Prepares cell data for printing by applying the page setup's print-errors, black-and-white and
 * draft options on top of the normal display pipeline. The constructor copies those options out of
 * the page setup once. The two overrides send every newly built cell through RefineCellData, which
 * changes the cell in place. RefineCellData also removes borders from cells that lie outside the
 * printed border area.
 */
using GrapeCity.CalcEngine;
using GrapeCity.Spreadsheet;
using GrapeCity.Spreadsheet.Printing;

namespace GrapeCity.Wpf.SpreadSheet
{
    internal sealed class PrintingViewportData : ViewportData
    {
        /// <summary>
        /// limitedBorderArea limits both the neighbour border merging in the base class and the
        /// borders that are kept when printing.
        /// </summary>
        public PrintingViewportData(GrapeCity.Spreadsheet.Worksheet worksheet, BelnoRex spread, GrapeCity.Spreadsheet.Reference limitedBorderArea)
            : base(worksheet, spread, limitedBorderArea)
        {
            IPageSetup pageSetupInfo;
            // A sub-worksheet has no page setup of its own, so the options come from its owner
            // worksheet.
            if (worksheet is SubWorksheet subWorksheet)
            {
                pageSetupInfo = subWorksheet.Owner.PageSetup;
            }
            else
            {
                pageSetupInfo = worksheet.PageSetup;
            }

            _blackAndWhite = pageSetupInfo.BlackAndWhite;
            _draft = pageSetupInfo.Draft;
            _printErrors = pageSetupInfo.PrintErrors;
            // Set when either gridlines or headings are to be printed.
            _printOutline = pageSetupInfo.PrintGridlines || pageSetupInfo.PrintHeadings;
        }

        internal static BorderLine BORDER_THIN_BLACK;
        internal static BorderLine BORDER_HAIR_BLACK;
        /// <summary>
        /// Fills the shared static colour and the hair border line; BLACK is also the colour used
        /// to recolour fonts in black-and-white mode.
        /// </summary>
        static PrintingViewportData()
        {
            BLACK = Color.FromArgb(unchecked((int)0xff000000));
            BORDER_HAIR_BLACK = new BorderLine(BorderLineStyle.Hair, BLACK);
        }

        /// <summary>
        /// Changes the given cell in place and returns that same instance; the shared
        /// CellData.Empty is returned untouched.
        /// </summary>
        internal static CellData RefineCellData(CellData cellData, int row, int column, PrintingViewportData printingViewportData)
        {
            if (cellData != CellData.Empty)
            {
                // Refine errors.
                bool errorReplaced = false;
                // Only error values are replaced: Blank clears them, Dash shows "--" and NA shows
                // the not-available error. Other settings leave errors as they are, and a formula
                // cell is left alone while _showFormulas is set.
                switch (printingViewportData._printErrors)
                {
                    case PrintErrors.Blank:
                        if (!(cellData.Value is CalcError) || printingViewportData._showFormulas && cellData.Formula != null) break;
                        cellData.Value = null;
                        errorReplaced = true;
                        break;
                    case PrintErrors.Dash:
                        if (!(cellData.Value is CalcError) || printingViewportData._showFormulas && cellData.Formula != null) break;
                        cellData.Value = "--";
                        errorReplaced = true;
                        break;
                    case PrintErrors.NA:
                        if (!(cellData.Value is CalcError) || printingViewportData._showFormulas && cellData.Formula != null) break;
                        cellData.Value = CalcError.NotAvailable;
                        errorReplaced = true;
                        break;
                }

                // A replaced error in a General-formatted cell with General alignment is centred;
                // a cell with an explicit number format or alignment keeps its layout.
                if (errorReplaced && cellData.CellFormatInternal.Format.NumberFormat.CellType == null) // Default general.
                {
                    Alignment alignment = cellData.CellFormatInternal.Format.Alignment;
                    if (alignment.HAlignment == HorizontalAlignment.General)
                    {
                        alignment.HAlignment = HorizontalAlignment.Center;
                        cellData.CellFormatInternal.Format.Alignment = alignment;
                    }
                }

                // Both black-and-white and draft printing drop fills. If ClearPrintingCFs reports
                // true, the cell's value is cleared as well.
                if (printingViewportData._blackAndWhite || printingViewportData._draft)
                {
                    cellData.CellFormatInternal.Format.Fill = Fill.Empty;
                    if (cellData.CellFormatInternal.ClearPrintingCFs())
                    {
                        cellData.Value = null;
                    }
                }

                // Font colours that are defined are forced to BLACK; a font with no defined colour
                // keeps its default.
                if (printingViewportData._blackAndWhite)
                {
                    Font cellFont = cellData.CellFormatInternal.Format.Font;
                    if (!cellFont.Color.IsNoDefinedColor())
                    {
                        cellFont.Color = BLACK;
                        cellData.CellFormatInternal.Format.Font = cellFont;
                    }
                }

                // Cells outside the composite border rectangle lose all four side borders, so only
                // borders inside the printed area appear.
                if (column < printingViewportData._minCompositeBorderColumn || column > printingViewportData._maxCompositeBorderColumn
                    || row < printingViewportData._minCompositeBorderRow || row > printingViewportData._maxCompositeBorderRow)
                {
                    Border cellBorder = cellData.CellFormatInternal.Format.Border;
                    cellBorder.Top = BorderLine.NoLine;
                    cellBorder.Left = BorderLine.NoLine;
                    cellBorder.Bottom = BorderLine.NoLine;
                    cellBorder.Right = BorderLine.NoLine;
                    cellData.CellFormatInternal.Format.Border = cellBorder;
                }
            }
            return cellData;
        }

        /// <summary>
        /// Combines neighbour borders within the limited area only (skipBoundaries false), then
        /// applies the print refinements.
        /// </summary>
        private protected override CellData GetProcessedBordersCellData(int row, int column)
        {
            CellData cellData = GetProcessedBordersCellData(row, column, false);
            return RefineCellData(cellData, row, column, this);
        }

        /// <summary>
        /// CreateCellData already stores the new cell in rowData, so the in-place refinement is
        /// what later reads of the cache see.
        /// </summary>
        private protected override CellData GetOrCreateCellData(RowData rowData, int row, int column)
        {
            CellData cellData = rowData[column];
            if (cellData == null)
            {
                cellData = CreateCellData(rowData, row, column, false);
                CellData cellData1 = RefineCellData(cellData, row, column, this);
                if (cellData != cellData1)
                {
                    rowData[column] = cellData1;
                    return cellData1;
                }
            }

            return cellData;
        }

        #region fields

        private static Color BLACK;

        /// <summary>
        /// Print options copied from the page setup in the constructor.
        /// </summary>
        private bool _blackAndWhite, _draft, _showFormulas, _printOutline;
        private PrintErrors _printErrors;
        #endregion
    }
}
