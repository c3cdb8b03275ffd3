using System;
using System.Collections.Generic;
using GrapeCity.Spreadsheet;
using GrapeCity.Spreadsheet.Printing;

namespace GrapeCity.Wpf.SpreadSheet.Printing
{
    /// <summary>
    /// Cuts the cells of a sheet into pages as its page setup lays them out: the paper of the page
    /// setup (turned for landscape) less the margins holds the cells at the page setup's scale,
    /// its zoom or, when fitting to pages, the largest scale (100% at most) that keeps the cells
    /// within the pages asked for; an automatic dimension takes as many pages as it needs. The
    /// sheet's page breaks start new pages, except when fitting to pages. Printed
    /// headings (the row and column headers) take their room on every page, half of it at most:
    /// the scale is lowered until they fit. Pages go down first,
    /// then across. Sizes are in device-independent pixels (1/96 inch).
    /// </summary>
    internal sealed class PrintPagination
    {
        internal PrintPagination(Worksheet sheet, Reference area)
        {
            IPageSetup pageSetup = sheet.PageSetup;
            PaperSize paper = pageSetup.PaperSize;
            bool landscape = pageSetup.Orientation == PageOrientation.Landscape;
            PageWidth = (landscape ? paper.Height : paper.Width) * 96 / 100d;
            PageHeight = (landscape ? paper.Width : paper.Height) * 96 / 100d;
            Left = pageSetup.LeftMargin * 96;
            Top = pageSetup.TopMargin * 96;
            double width = Math.Max(96, PageWidth - Left - pageSetup.RightMargin * 96);
            double height = Math.Max(96, PageHeight - Top - pageSetup.BottomMargin * 96);

            if (pageSetup.PrintHeadings)
            {
                for (int column = 0; column < sheet.RowHeader.ColumnCount; column++)
                {
                    HeadingWidth += sheet.RowHeader.LayoutManager.GetColumnWidth(column);
                }
                for (int row = 0; row < sheet.ColumnHeader.RowCount; row++)
                {
                    HeadingHeight += sheet.ColumnHeader.LayoutManager.GetRowHeight(row);
                }
            }

            Pages = new List<Reference>();
            Scale = 1;
            if (area.IsEmpty())
            {
                return;
            }
            var rowHeights = new List<double>();
            for (int row = area.Row; row <= area.Row2; row++)
            {
                rowHeights.Add(sheet.LayoutManager.GetRowHeight(row));
            }
            var columnWidths = new List<double>();
            for (int column = area.Column; column <= area.Column2; column++)
            {
                columnWidths.Add(sheet.LayoutManager.GetColumnWidth(column));
            }
            if (pageSetup.FitToPages)
            {
                Scale = Math.Min(FitScale(columnWidths, width, HeadingWidth, pageSetup.FitToPagesWide), FitScale(rowHeights, height, HeadingHeight, pageSetup.FitToPagesTall));
            }
            else
            {
                Scale = pageSetup.Zoom / 100d;
            }
            if (pageSetup.PrintHeadings)
            {
                Scale = Math.Min(Scale, Math.Min(width / (2 * HeadingWidth), height / (2 * HeadingHeight)));
            }
            var rowBreaks = new HashSet<int>();
            var columnBreaks = new HashSet<int>();
            if (!pageSetup.FitToPages)
            {
                foreach (int row in sheet.RowPageBreaks)
                {
                    rowBreaks.Add(row - area.Row);
                }
                foreach (int column in sheet.ColumnPageBreaks)
                {
                    columnBreaks.Add(column - area.Column);
                }
            }
            foreach (Tuple<int, int> columns in Split(columnWidths, width / Scale - HeadingWidth, columnBreaks))
            {
                foreach (Tuple<int, int> rows in Split(rowHeights, height / Scale - HeadingHeight, rowBreaks))
                {
                    Pages.Add(new Reference(area.Row + rows.Item1, area.Column + columns.Item1, area.Row + rows.Item2, area.Column + columns.Item2));
                }
            }
        }

        /// <summary>
        /// The size of the paper, turned for landscape.
        /// </summary>
        internal double PageWidth { get; }

        internal double PageHeight { get; }

        /// <summary>
        /// Where the cells start on the paper: the left and top margins.
        /// </summary>
        internal double Left { get; }

        internal double Top { get; }

        /// <summary>
        /// The room the printed row headers take across and the column headers take down, at
        /// 100%; 0 when headings are not printed.
        /// </summary>
        internal double HeadingWidth { get; }

        internal double HeadingHeight { get; }

        /// <summary>
        /// The factor the cells are printed at, 1 for 100%.
        /// </summary>
        internal double Scale { get; }

        /// <summary>
        /// The cells of each page (model indexes), in print order.
        /// </summary>
        internal IList<Reference> Pages { get; }

        /// <summary>
        /// The largest scale, 100% at most and 10% at least, at which the lines take no more than
        /// <paramref name="pages"/> pages, each also holding the heading; 100% for an automatic
        /// dimension (-4105).
        /// </summary>
        private static double FitScale(IList<double> sizes, double pageSize, double heading, int pages)
        {
            if (pages <= 0)
            {
                return 1;
            }
            double total = 0;
            foreach (double size in sizes)
            {
                total += Math.Max(0, size);
            }
            double scale = Math.Min(1, pages * pageSize / (total + pages * heading));
            while (scale > 0.1 && Split(sizes, pageSize / scale - heading).Count > pages)
            {
                scale = Math.Max(0.1, scale * 0.98);
            }
            return scale;
        }

        /// <summary>
        /// Splits rows (or columns) into pages: each page takes as many whole lines as fit, and a
        /// line longer than a page gets a page of its own. Hidden lines (size 0) go with the page
        /// they fall on; a line among <paramref name="breaks"/> starts a page. Gives the first and
        /// last index (into <paramref name="sizes"/>) of each page, in order.
        /// </summary>
        internal static IList<Tuple<int, int>> Split(IList<double> sizes, double pageSize, ICollection<int> breaks = null)
        {
            if (pageSize <= 0)
            {
                throw new ArgumentOutOfRangeException("pageSize");
            }
            var pages = new List<Tuple<int, int>>();
            int start = 0;
            double used = 0;
            for (int i = 0; i < sizes.Count; i++)
            {
                double size = Math.Max(0, sizes[i]);
                if (i > start && (used + size > pageSize || breaks != null && breaks.Contains(i)))
                {
                    pages.Add(Tuple.Create(start, i - 1));
                    start = i;
                    used = 0;
                }
                used += size;
            }
            if (start < sizes.Count)
            {
                pages.Add(Tuple.Create(start, sizes.Count - 1));
            }
            return pages;
        }
    }
}
