using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Media;
using GrapeCity.Spreadsheet;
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
                PrintPagination pagination = Paginate(sheet, settings);
                var pageSize = new Size(pagination.PageWidth, pagination.PageHeight);
                if (document.Pages.Count == 0)
                {
                    document.DocumentPaginator.PageSize = pageSize;
                }
                Reference area = GetPrintArea(sheet, settings);
                _spread.DrawForPrinting(sheet, () =>
                {
                    foreach (Reference page in pagination.Pages)
                    {
                        if (!settings.IncludesPage(++pageNumber))
                        {
                            continue;
                        }
                        var fixedPage = new FixedPage { Width = pageSize.Width, Height = pageSize.Height };
                        UIElement cells = RenderPage(sheet, area, page, pagination);
                        if (cells != null)
                        {
                            fixedPage.Children.Add(cells);
                        }
                        // Laid out now, while the control draws this sheet.
                        fixedPage.Measure(pageSize);
                        fixedPage.Arrange(new Rect(pageSize));
                        fixedPage.UpdateLayout();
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
        /// The settings' area (a whole row or column there reaches as far as the used cells),
        /// else the sheet's print area, else its used cells.
        /// </summary>
        private static Reference GetPrintArea(Worksheet sheet, PrintSettings settings)
        {
            IRange used = sheet.UsedRange;
            if (!settings.PrintArea.IsEmpty())
            {
                Reference area = settings.PrintArea;
                if (area.Row < 0 || area.Row2 < 0)
                {
                    area.Row = used.Row;
                    area.Row2 = used.Row2;
                }
                if (area.Column < 0 || area.Column2 < 0)
                {
                    area.Column = used.Column;
                    area.Column2 = used.Column2;
                }
                return area;
            }
            IRange range = !sheet.PageSetup.PrintArea.IsEmpty() ? sheet.Range(sheet.PageSetup.PrintArea) : used;
            if (range == null)
            {
                return Reference.Empty;
            }
            return new Reference(range.Row, range.Column, range.Row2, range.Column2);
        }

        /// <summary>
        /// One page: a viewport over the page's cells, placed at the margins and scaled from the
        /// sheet's zoom to the print scale. Null when every row or column of the page is hidden.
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
            var viewport = new PrintingViewport(_spread, sheet, viewArea, new Reference(row, column, row2, column2));
            if (sheet.PageSetup.PrintGridlines)
            {
                viewport.AddLayer(new GridLineLayer(viewport));
            }
            viewport.AddLayer(new CellsContentLayer(viewport));
            viewport.AddLayer(new MergedCellsContentLayer(viewport));
            viewport.AddLayer(new BorderLayer(viewport));
            viewport.AddLayer(new ShapesLayer(viewport));
            viewport.Width = columns.GetEndPostion(column2) - columns.GetStartPostion(column);
            viewport.Height = rows.GetEndPostion(row2) - rows.GetStartPostion(row);
            double scale = pagination.Scale / layoutData.Zoom;
            viewport.LayoutTransform = new ScaleTransform(scale, scale);
            viewport.Refresh();
            FixedPage.SetLeft(viewport, pagination.Left);
            FixedPage.SetTop(viewport, pagination.Top);
            return viewport;
        }

        /// <summary>
        /// A cell viewport that shows a fixed range of view cells, the cells of one page, whose
        /// data is refined for printing; borders combine only inside the print area.
        /// </summary>
        private sealed class PrintingViewport : Viewport
        {
            private readonly Reference _area;
            private readonly Reference _page;

            public PrintingViewport(BelnoRex spread, Worksheet worksheet, Reference area, Reference page)
                : base(spread, null, worksheet)
            {
                _area = area;
                _page = page;
                UpdateRowColumn(Size.Empty);
            }

            internal override ViewportData CreateViewportData()
            {
                return new PrintingViewportData(Worksheet, Spread, _area);
            }

            internal override bool UpdateRowColumn(Size size)
            {
                LayoutData layoutData = Spread.LayoutData;
                Row = _page.Row;
                Row2 = _page.Row2;
                Column = _page.Column;
                Column2 = _page.Column2;
                OffsetX = layoutData.GetColumnLayoutModel(ViewportType.Cell).GetStartPostion(Column);
                OffsetY = layoutData.GetRowLayoutModel(ViewportType.Cell).GetStartPostion(Row);
                UpdateMergedCells(Worksheet);
                return false;
            }
        }
    }
}
