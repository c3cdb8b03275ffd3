using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Media;
using GrapeCity.Spreadsheet;
using GrapeCity.Spreadsheet.Printing;
using GrapeCity.Wpf.SpreadSheet.Printing.Interactive;
using GrapeCity.Wpf.SpreadSheet.Views;
using GrapeCity.Wpf.SpreadSheet.Views.Spreadsheet;
using Size = System.Windows.Size;

namespace GrapeCity.Wpf.SpreadSheet.Printing
{
    /// <summary>
    /// Prints a sheet of a spread, or every sheet, or lays them out as a document: the cells of
    /// the print area (the settings', else the sheet's, else its used cells) are cut into pages
    /// as the sheet's page setup lays them out (see <see cref="PrintPagination"/>), and each page
    /// draws its cells through the control's own cell layers over a
    /// <see cref="PrintingViewportData"/>, with the sheet's pictures and charts.
    /// </summary>
    public class Printer
    {
        private readonly BelnoRex _spread;

        public Printer(BelnoRex spread)
        {
            if (spread == null)
            {
                throw new ArgumentNullException("spread");
            }
            _spread = spread;
        }

        /// <summary>
        /// Prints the sheet (every sheet when null) on the default printer, or on the one the
        /// user picks when <paramref name="showDialog"/> is set; cancelling prints nothing.
        /// </summary>
        public void Print(Worksheet sheet, PrintSettings settings, bool showDialog)
        {
            IList<Worksheet> sheets = GetSheets(sheet);
            settings = settings ?? new PrintSettings();
            PrintDialog dialog;
            if (showDialog)
            {
                int pageCount = 0;
                foreach (Worksheet each in sheets)
                {
                    pageCount += Paginate(each, settings).Pages.Count;
                }
                dialog = PrintDialogRunner.Show(settings, pageCount);
                if (dialog == null)
                {
                    return;
                }
            }
            else
            {
                dialog = new PrintDialog();
            }
            FixedDocument document = CreateDocument(sheets, settings);
            // The printer is told the paper and orientation the pages are laid out for, those of
            // the first sheet, whose page size the document takes.
            IPageSetup pageSetup = sheets[0].PageSetup;
            dialog.PrintTicket.PageMediaSize = new System.Printing.PageMediaSize(pageSetup.PaperSize.Width * 96 / 100d, pageSetup.PaperSize.Height * 96 / 100d);
            dialog.PrintTicket.PageOrientation = pageSetup.Orientation == PageOrientation.Landscape ? System.Printing.PageOrientation.Landscape : System.Printing.PageOrientation.Portrait;
            dialog.PrintDocument(document.DocumentPaginator, sheets.Count == 1 ? sheets[0].Name : _spread.WorkbookInternal.Name);
        }

        /// <summary>
        /// The pages the sheet (every sheet when null) would print, as a document.
        /// </summary>
        public IDocumentPaginatorSource PrintToDocument(Worksheet sheet, PrintSettings settings)
        {
            return CreateDocument(GetSheets(sheet), settings ?? new PrintSettings());
        }

        private IList<Worksheet> GetSheets(Worksheet sheet)
        {
            var sheets = new List<Worksheet>();
            if (sheet != null)
            {
                sheets.Add(sheet);
                return sheets;
            }
            Worksheets all = _spread.WorkbookInternal.Worksheets;
            for (int i = 0; i < all.Count; i++)
            {
                sheets.Add(all[i]);
            }
            return sheets;
        }

        /// <summary>
        /// The pages of the sheets one after the other; the settings' page range counts over all
        /// of them.
        /// </summary>
        private FixedDocument CreateDocument(IList<Worksheet> sheets, PrintSettings settings)
        {
            var document = new FixedDocument();
            int pageNumber = 0;
            foreach (Worksheet sheet in sheets)
            {
                Reference area = GetPrintArea(sheet, settings);
                var pagination = new PrintPagination(sheet, area);
                var pageSize = new Size(pagination.PageWidth, pagination.PageHeight);
                if (document.Pages.Count == 0)
                {
                    document.DocumentPaginator.PageSize = pageSize;
                }
                _spread.DrawForPrinting(sheet, () =>
                {
                    foreach (Reference page in pagination.Pages)
                    {
                        if (!settings.IncludesPage(++pageNumber))
                        {
                            continue;
                        }
                        // Inert, as the control is in print mode: a press on a previewed page
                        // reaches none of its shapes or charts.
                        var fixedPage = new FixedPage { Width = pageSize.Width, Height = pageSize.Height, IsHitTestVisible = false };
                        UIElement cells = RenderPage(sheet, area, page, pagination);
                        if (cells != null)
                        {
                            fixedPage.Children.Add(cells);
                        }
                        // Laid out now, while the control draws this sheet; the page alone, so
                        // that no layout of the control on screen runs meanwhile.
                        fixedPage.Measure(pageSize);
                        fixedPage.Arrange(new Rect(pageSize));
                        document.Pages.Add(new PageContent { Child = fixedPage });
                    }
                });
            }
            return document;
        }

        private static PrintPagination Paginate(Worksheet sheet, PrintSettings settings)
        {
            return new PrintPagination(sheet, GetPrintArea(sheet, settings));
        }

        /// <summary>
        /// The settings' area, else the sheet's print area, else its used cells. Whole rows or
        /// columns there (all the sheet's columns or rows, or -1 bounds) reach as far as the used
        /// cells, and an area running to the sheet's last row or column ends at the used cells' (at its
        /// own first row or column when it starts past them, so it prints a page).
        /// </summary>
        internal static Reference GetPrintArea(Worksheet sheet, PrintSettings settings)
        {
            IRange used = sheet.UsedRange;
            if (!settings.PrintArea.IsEmpty())
            {
                return ToUsedCells(sheet, settings.PrintArea, used);
            }
            IRange range = !sheet.PageSetup.PrintArea.IsEmpty() ? sheet.Range(sheet.PageSetup.PrintArea) : used;
            if (range == null)
            {
                return Reference.Empty;
            }
            return ToUsedCells(sheet, new Reference(range.Row, range.Column, range.Row2, range.Column2), used);
        }

        private static Reference ToUsedCells(Worksheet sheet, Reference area, IRange used)
        {
            if (area.Row < 0 || area.Row2 < 0 || area.Row2 >= sheet.RowCount - 1)
            {
                area.Row = area.Row <= 0 || area.Row2 < 0 ? used.Row : area.Row;
                area.Row2 = Math.Max(area.Row, used.Row2);
            }
            if (area.Column < 0 || area.Column2 < 0 || area.Column2 >= sheet.ColumnCount - 1)
            {
                area.Column = area.Column <= 0 || area.Column2 < 0 ? used.Column : area.Column;
                area.Column2 = Math.Max(area.Column, used.Column2);
            }
            return area;
        }

        /// <summary>
        /// One page: a viewport over the page's cells, with the headers of its rows and columns
        /// when the page setup prints headings, placed at the margins and scaled from the sheet's
        /// zoom to the print scale. Null when every row or column of the page is hidden.
        /// </summary>
        private UIElement RenderPage(Worksheet sheet, Reference area, Reference page, PrintPagination pagination)
        {
            LayoutData layoutData = _spread.LayoutData;
            LayoutModel rows = layoutData.GetRowLayoutModel(ViewportType.Cell);
            LayoutModel columns = layoutData.GetColumnLayoutModel(ViewportType.Cell);
            int row = page.Row, row2 = page.Row2, column = page.Column, column2 = page.Column2;
            if (!rows.GetViewIndexes(ref row, ref row2) || !columns.GetViewIndexes(ref column, ref column2))
            {
                return null;
            }
            Reference viewArea;
            layoutData.ConvertModelReferenceToViewReference(area, out viewArea);
            var cells = new PrintingViewport(_spread, sheet, ViewportType.Cell, viewArea, new Reference(row, column, row2, column2));
            if (sheet.PageSetup.PrintGridlines)
            {
                cells.AddLayer(new PrintingGridLineLayer(cells));
            }
            cells.AddLayer(new CellsContentLayer(cells));
            cells.AddLayer(new MergedCellsContentLayer(cells));
            cells.AddLayer(new BorderLayer(cells));
            cells.AddLayer(new ShapesLayer(cells));
            cells.Refresh();
            FrameworkElement content = cells;
            if (sheet.PageSetup.PrintHeadings)
            {
                LayoutModel headerRows = layoutData.GetRowLayoutModel(ViewportType.ColumnHeader);
                LayoutModel headerColumns = layoutData.GetColumnLayoutModel(ViewportType.RowHeader);
                var columnHeader = new PrintingViewport(_spread, sheet.ColumnHeader, ViewportType.ColumnHeader, Reference.Empty, new Reference(0, column, headerRows.Count - 1, column2));
                columnHeader.AddLayer(new ColumnHeaderCellsContentLayer(columnHeader));
                columnHeader.AddLayer(new MergedCellsContentLayer(columnHeader));
                columnHeader.AddLayer(new GridLineLayer(columnHeader));
                var rowHeader = new PrintingViewport(_spread, sheet.RowHeader, ViewportType.RowHeader, Reference.Empty, new Reference(row, 0, row2, headerColumns.Count - 1));
                rowHeader.AddLayer(new CellsContentLayer(rowHeader));
                rowHeader.AddLayer(new MergedCellsContentLayer(rowHeader));
                rowHeader.AddLayer(new GridLineLayer(rowHeader));
                columnHeader.Refresh();
                rowHeader.Refresh();
                var grid = new Grid();
                grid.ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Auto });
                grid.ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Auto });
                grid.RowDefinitions.Add(new RowDefinition { Height = GridLength.Auto });
                grid.RowDefinitions.Add(new RowDefinition { Height = GridLength.Auto });
                Grid.SetColumn(columnHeader, 1);
                Grid.SetRow(rowHeader, 1);
                Grid.SetRow(cells, 1);
                Grid.SetColumn(cells, 1);
                grid.Children.Add(columnHeader);
                grid.Children.Add(rowHeader);
                grid.Children.Add(cells);
                content = grid;
            }
            double scale = pagination.Scale / layoutData.Zoom;
            content.LayoutTransform = new ScaleTransform(scale, scale);
            FixedPage.SetLeft(content, pagination.Left);
            FixedPage.SetTop(content, pagination.Top);
            return content;
        }

        /// <summary>
        /// The grid lines of the cells, printed when the page setup asks for them whether or not
        /// the sheet shows them.
        /// </summary>
        private sealed class PrintingGridLineLayer : GridLineLayer
        {
            public PrintingGridLineLayer(Viewport viewport) : base(viewport)
            {
            }

            internal override bool Visible => true;
        }

        /// <summary>
        /// A viewport that shows a fixed range of view cells, the cells (or headers) of one page,
        /// at its own size, drawn once its layers are added (Refresh). The cells' data is refined
        /// for printing, their borders combining only inside the print area; the headers' data is
        /// theirs as on screen.
        /// </summary>
        private sealed class PrintingViewport : Viewport
        {
            private readonly ViewportType _type;
            private readonly Reference _area;
            private readonly Reference _range;

            public PrintingViewport(BelnoRex spread, Worksheet worksheet, ViewportType type, Reference area, Reference range)
                : base(spread, null, worksheet)
            {
                _type = type;
                _area = area;
                _range = range;
                UpdateRowColumn(Size.Empty);
                LayoutData layoutData = spread.LayoutData;
                Width = layoutData.GetColumnLayoutModel(type).GetEndPostion(range.Column2) - OffsetX;
                Height = layoutData.GetRowLayoutModel(type).GetEndPostion(range.Row2) - OffsetY;
            }

            internal override ViewportType ViewportType => _type;

            internal override ViewportData CreateViewportData()
            {
                switch (_type)
                {
                    case ViewportType.ColumnHeader:
                        return new ColumnHeaderViewportData(Worksheet, Spread);
                    case ViewportType.RowHeader:
                        return new RowHeaderViewportData(Worksheet, Spread);
                    default:
                        return new PrintingViewportData(Worksheet, Spread, _area);
                }
            }

            internal override bool UpdateRowColumn(Size size)
            {
                LayoutData layoutData = Spread.LayoutData;
                Row = _range.Row;
                Row2 = _range.Row2;
                Column = _range.Column;
                Column2 = _range.Column2;
                OffsetX = layoutData.GetColumnLayoutModel(_type).GetStartPostion(Column);
                OffsetY = layoutData.GetRowLayoutModel(_type).GetStartPostion(Row);
                UpdateMergedCells(GetMajorWorksheet());
                return false;
            }
        }
    }
}
