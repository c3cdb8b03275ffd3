/*
 * Checks how PrintPagination splits the 100 by 20 cell area into pages. Each test builds a fresh
 * sheet with a chosen paper size through Sheet, changes its page setup, and reads Pages, Scale and
 * the heading sizes. The Reference values follow row, column, last row, last column order, as the
 * asserts on Column and Column2 show. Letter paper with half-inch margins leaves 720 by 960
 * pixels. At scale 1 that holds 7 columns of 96 and 48 rows of 20.
 */
using System;
using System.Globalization;
using System.IO;
using System.Linq;
using ClosedXML.Excel;
using GrapeCity.Spreadsheet;
using GrapeCity.Spreadsheet.IO.OpenXml;
using GrapeCity.Wpf.SpreadSheet.Printing;
using Xunit;

namespace Spreadsheet.Tests.Part1
{
    public class PrintPaginationTests
    {
        /// <summary>
        /// A sheet saved on the given paper and opened through the engine, with 20 columns of 96
        /// pixels, 100 rows of 20 and half-inch margins.
        /// </summary>
        private static Worksheet Sheet(XLPaperSize paper)
        {
            // A unique temporary name keeps parallel test runs from writing to the same file.
            string path = Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString("N") + ".xlsx");
            using (var xl = new XLWorkbook())
            {
                IXLWorksheet xlSheet = xl.AddWorksheet("Sheet1");
                xlSheet.PageSetup.PaperSize = paper;
                xlSheet.Cell(1, 1).Value = 1;
                xl.SaveAs(path);
            }
            // The sheet is opened through the engine rather than used in memory, so the paper size
            // comes from the saved page setup.
            var set = new WorkbookSet(null, CultureInfo.InvariantCulture);
            var sheet = (Worksheet)set.Workbooks.Open(path, new ImportContext { Options = ImportOptions.Default }).ActiveSheet;
            // The temporary file is removed as soon as the workbook has been opened.
            File.Delete(path);
            sheet.LayoutManager.SetColumnWidth(0, 19, 96);
            sheet.LayoutManager.SetRowHeight(0, 99, 20);
            var setup = sheet.PageSetup;
            setup.LeftMargin = setup.RightMargin = setup.TopMargin = setup.BottomMargin = 0.5;
            return sheet;
        }

        /// <summary>
        /// Covers every row and column that Sheet sizes, so page counts depend only on the setup
        /// under test.
        /// </summary>
        private static readonly Reference Area = new Reference(0, 0, 99, 19);

        [Fact]
        public void OrientationAndZoomSetThePage()
        {
            // Landscape turns the paper: an A4 page holds 10 columns and 34 rows.
            Worksheet sheet = Sheet(XLPaperSize.A4Paper);
            sheet.PageSetup.Orientation = GrapeCity.Spreadsheet.Printing.PageOrientation.Landscape;
            // A4 turned sideways leaves about 1026 by 698 pixels inside the margins. 1026 / 96
            // gives 10 whole columns, and 698 / 20 gives 34 rows.
            Assert.Equal(new Reference(0, 0, 33, 9), new PrintPagination(sheet, Area).Pages[0]);

            // Zoom scales the pages: at 50% a Letter page holds 15 columns and 96 rows.
            sheet = Sheet(XLPaperSize.LetterPaper);
            sheet.PageSetup.Zoom = 50;
            // At 50% the 720 by 960 pixels stand for 1440 by 1920. 1440 / 96 gives 15 columns, and
            // 1920 / 20 gives 96 rows.
            Assert.Equal(new Reference(0, 0, 95, 14), new PrintPagination(sheet, Area).Pages[0]);
        }

        [Fact]
        public void PrintedHeadingsTakeTheirRoomOnEveryPage()
        {
            Worksheet sheet = Sheet(XLPaperSize.LetterPaper);
            sheet.PageSetup.PrintHeadings = true;
            var pagination = new PrintPagination(sheet, Area);
            // The row header's 64 pixels leave 6 columns, the column header's 20 leave 47 rows.
            Assert.Equal((64.0, 20.0), (pagination.HeadingWidth, pagination.HeadingHeight));
            Assert.Equal(new Reference(0, 0, 46, 5), pagination.Pages[0]);
            // The second page starts at row 47, directly after the first page's 47 rows, and again
            // holds 47 rows.
            Assert.Equal(new Reference(47, 0, 93, 5), pagination.Pages[1]);

            // At 400% on an envelope the scale is lowered until the headings take half of the 275.52 pixels inside its margins.
            sheet = Sheet(XLPaperSize.MonarchEnvelope);
            sheet.PageSetup.PrintHeadings = true;
            sheet.PageSetup.Zoom = 400;
            pagination = new PrintPagination(sheet, Area);
            // At scale s the row header takes 64 × s pixels. Setting that to 275.52 / 2 gives s =
            // 275.52 / 128. The requested 400% would make the headings 256 pixels wide.
            Assert.Equal(275.52 / 128, pagination.Scale, 9);
            Assert.NotEmpty(pagination.Pages);
        }

        [Fact]
        public void PageBreaksStartPages_ExceptWhenFitting()
        {
            Worksheet sheet = Sheet(XLPaperSize.LetterPaper);
            // Breaks before row 10 and before column 3.
            sheet.AddPageBreak(10, 3);
            var pages = new PrintPagination(sheet, Area).Pages;
            // The column break cuts the first band to columns 0–2. The row break ends the first
            // page after row 9, and the second page then takes a full 48 rows, 10 to 57.
            Assert.Equal(new[] { new Reference(0, 0, 9, 2), new Reference(10, 0, 57, 2) }, pages.Take(2));
            // Pages run down before across. Rows 0–9, 10–57 and 58–99 make pages 0 to 2 for
            // columns 0–2. Page 3 starts the next band with 7 columns, 3 to 9.
            Assert.Equal(new Reference(0, 3, 9, 9), pages[3]);

            sheet.PageSetup.FitToPages = true;
            sheet.PageSetup.FitToPagesWide = sheet.PageSetup.FitToPagesTall = 5;
            // With fitting on, the breaks are ignored. The area needs only 3 pages each way at
            // scale 1, which is within 5, so the first page is the plain 48 by 7 block.
            Assert.Equal(new Reference(0, 0, 47, 6), new PrintPagination(sheet, Area).Pages[0]);
        }

        [Fact]
        public void FitToPagesShrinksToTheCountAskedFor_AutomaticTakesWhatItNeeds()
        {
            Worksheet sheet = Sheet(XLPaperSize.LetterPaper);
            var setup = sheet.PageSetup;
            setup.Zoom = 100;
            setup.FitToPages = true;
            setup.FitToPagesWide = 1;
            // The tall count here is -4105, so only the single-page width limits the scale.
            setup.FitToPagesTall = -4105;
            var wide = new PrintPagination(sheet, Area);
            // The 20 columns are 1920 pixels wide, and 720 / 1920 = 0.375 is the most that fits
            // one page wide. At that scale 960 / 0.375 / 20 = 128 rows fit, so all 100 rows land
            // on one page.
            Assert.True(wide.Scale <= 0.375 && wide.Scale > 0.3, wide.Scale.ToString(CultureInfo.InvariantCulture));
            Assert.All(wide.Pages, page => Assert.Equal((0, 19), (page.Column, page.Column2)));
            Assert.Equal(1, wide.Pages.Count);

            setup.FitToPagesWide = -4105;
            setup.FitToPagesTall = 1;
            var tall = new PrintPagination(sheet, Area);
            // One page tall needs 960 / 2000 = 0.48. At that scale 720 / 0.48 / 96 ≈ 15.6, so 15
            // columns fit and the 20 columns need two bands.
            Assert.Equal(1, tall.Pages.Select(page => page.Row).Distinct().Count());
            Assert.Equal(2, tall.Pages.Select(page => page.Column).Distinct().Count());

            // Fitting never enlarges.
            setup.FitToPagesWide = 5;
            setup.FitToPagesTall = 5;
            // The area already fits in 5 by 5 pages at 100%, so the scale stays at exactly 1.
            Assert.Equal(1, new PrintPagination(sheet, Area).Scale);
        }
    }
}
