using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Media;
using GrapeCity.Spreadsheet;
using GrapeCity.Spreadsheet.Printing;
using GrapeCity.Wpf.SpreadSheet.Printing.Interactive;

namespace GrapeCity.Wpf.SpreadSheet.Printing
{
    /// <summary>
    /// Prints a sheet of a spread, or lays it out as a document: the cells of the print area
    /// (the settings', else the sheet's, else its used cells) are cut into pages that fit inside
    /// the page setup's margins, down then across, each page showing the cells' text and, when
    /// the page setup asks for them, gridlines.
    /// </summary>
    public class Printer
    {
        /// <summary>
        /// A Letter page in device-independent pixels (1/96 inch), used when no printer gives the
        /// page size.
        /// </summary>
        private static readonly Size LetterSize = new Size(8.5 * 96, 11 * 96);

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
        /// Prints the sheet (the active one when null) on the default printer, or on the one the
        /// user picks when <paramref name="showDialog"/> is set; cancelling prints nothing.
        /// </summary>
        public void Print(Worksheet sheet, PrintSettings settings, bool showDialog)
        {
            sheet = sheet ?? _spread.ActiveSheet;
            settings = settings ?? new PrintSettings();
            PrintDialog dialog;
            if (showDialog)
            {
                int pageCount = Paginate(sheet, settings, LetterSize).Count;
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
            var pageSize = new Size(dialog.PrintableAreaWidth, dialog.PrintableAreaHeight);
            FixedDocument document = CreateDocument(sheet, settings, pageSize);
            dialog.PrintDocument(document.DocumentPaginator, sheet.Name);
        }

        /// <summary>
        /// The pages the sheet (the active one when null) would print, as a document on Letter
        /// paper.
        /// </summary>
        public IDocumentPaginatorSource PrintToDocument(Worksheet sheet, PrintSettings settings)
        {
            sheet = sheet ?? _spread.ActiveSheet;
            return CreateDocument(sheet, settings ?? new PrintSettings(), LetterSize);
        }

        private FixedDocument CreateDocument(Worksheet sheet, PrintSettings settings, Size paperSize)
        {
            Size pageSize = Oriented(sheet.PageSetup, paperSize);
            var document = new FixedDocument();
            document.DocumentPaginator.PageSize = pageSize;
            IList<PrintPage> pages = Paginate(sheet, settings, paperSize);
            for (int i = 0; i < pages.Count; i++)
            {
                if (!settings.IncludesPage(i + 1))
                {
                    continue;
                }
                var fixedPage = new FixedPage { Width = pageSize.Width, Height = pageSize.Height };
                fixedPage.Children.Add(RenderPage(sheet, pages[i]));
                document.Pages.Add(new PageContent { Child = fixedPage });
            }
            return document;
        }

        /// <summary>
        /// Paper turned for landscape pages.
        /// </summary>
        private static Size Oriented(IPageSetup pageSetup, Size paperSize)
        {
            bool landscape = pageSetup.Orientation == PageOrientation.Landscape;
            bool isLandscape = paperSize.Width > paperSize.Height;
            return landscape == isLandscape ? paperSize : new Size(paperSize.Height, paperSize.Width);
        }

        /// <summary>
        /// One page: its cells, and where it sits on the paper.
        /// </summary>
        private sealed class PrintPage
        {
            public int Row;
            public int Row2;
            public int Column;
            public int Column2;
            public double Left;
            public double Top;
            public double[] RowHeights;
            public double[] ColumnWidths;
        }

        private IList<PrintPage> Paginate(Worksheet sheet, PrintSettings settings, Size paperSize)
        {
            IPageSetup pageSetup = sheet.PageSetup;
            Size pageSize = Oriented(pageSetup, paperSize);
            double left = pageSetup.LeftMargin * 96;
            double top = pageSetup.TopMargin * 96;
            double width = Math.Max(96, pageSize.Width - left - pageSetup.RightMargin * 96);
            double height = Math.Max(96, pageSize.Height - top - pageSetup.BottomMargin * 96);

            var pages = new List<PrintPage>();
            Reference area = GetPrintArea(sheet, settings);
            if (area.IsEmpty())
            {
                return pages;
            }
            var rowHeights = new List<double>();
            for (int row = area.Row; row <= area.Row2; row++)
            {
                rowHeights.Add(sheet.Rows[row].RowHeight);
            }
            var columnWidths = new List<double>();
            for (int column = area.Column; column <= area.Column2; column++)
            {
                columnWidths.Add(sheet.Columns[column].ColumnWidth);
            }
            // Pages go down first, then across.
            foreach (Tuple<int, int> columns in PrintPagination.Split(columnWidths, width))
            {
                foreach (Tuple<int, int> rows in PrintPagination.Split(rowHeights, height))
                {
                    pages.Add(new PrintPage
                    {
                        Row = area.Row + rows.Item1,
                        Row2 = area.Row + rows.Item2,
                        Column = area.Column + columns.Item1,
                        Column2 = area.Column + columns.Item2,
                        Left = left,
                        Top = top,
                        RowHeights = Slice(rowHeights, rows),
                        ColumnWidths = Slice(columnWidths, columns),
                    });
                }
            }
            return pages;
        }

        private static double[] Slice(List<double> sizes, Tuple<int, int> range)
        {
            return sizes.GetRange(range.Item1, range.Item2 - range.Item1 + 1).ToArray();
        }

        private static Reference GetPrintArea(Worksheet sheet, PrintSettings settings)
        {
            if (!settings.PrintArea.IsEmpty())
            {
                return settings.PrintArea;
            }
            IRange range = !sheet.PageSetup.PrintArea.IsEmpty() ? sheet.Range(sheet.PageSetup.PrintArea) : sheet.UsedRange;
            if (range == null)
            {
                return Reference.Empty;
            }
            return new Reference(range.Row, range.Column, range.Row2, range.Column2);
        }

        private static UIElement RenderPage(Worksheet sheet, PrintPage page)
        {
            bool gridlines = sheet.PageSetup.PrintGridlines;
            var canvas = new Canvas();
            Pen pen = new Pen(Brushes.LightGray, 0.5);
            double y = page.Top;
            for (int r = 0; r < page.RowHeights.Length; r++)
            {
                double x = page.Left;
                double rowHeight = page.RowHeights[r];
                for (int c = 0; c < page.ColumnWidths.Length; c++)
                {
                    double columnWidth = page.ColumnWidths[c];
                    if (rowHeight > 0 && columnWidth > 0)
                    {
                        string text = sheet.Cells[page.Row + r, page.Column + c].Text;
                        var cell = new System.Windows.Controls.Border
                        {
                            Width = columnWidth,
                            Height = rowHeight,
                            BorderBrush = gridlines ? pen.Brush : null,
                            BorderThickness = gridlines ? new Thickness(0.5) : new Thickness(0),
                            Child = new TextBlock { Text = text, Margin = new Thickness(2, 0, 2, 0), VerticalAlignment = System.Windows.VerticalAlignment.Bottom, TextTrimming = TextTrimming.None, ClipToBounds = true },
                            ClipToBounds = true,
                        };
                        Canvas.SetLeft(cell, x);
                        Canvas.SetTop(cell, y);
                        canvas.Children.Add(cell);
                    }
                    x += columnWidth;
                }
                y += rowHeight;
            }
            return canvas;
        }
    }
}
