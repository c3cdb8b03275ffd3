using System;
using System.Globalization;
using System.IO;
using ClosedXML.Excel;
using GrapeCity.Spreadsheet;
using GrapeCity.Spreadsheet.IO.OpenXml;
using GrapeCity.Spreadsheet.Printing;
using GrapeCity.Wpf.SpreadSheet.Printing;
using Xunit;

namespace Spreadsheet.Tests.Part1
{
    public class PrintingTests
    {
        /// <summary>
        /// A sheet saved on the given paper, its used cells A1:C30, opened through the engine.
        /// </summary>
        private static Worksheet Sheet(XLPaperSize paper = XLPaperSize.LetterPaper)
        {
            string path = Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString("N") + ".xlsx");
            using (var xl = new XLWorkbook())
            {
                IXLWorksheet xlSheet = xl.AddWorksheet("Sheet1");
                xlSheet.PageSetup.PaperSize = paper;
                xlSheet.Cell(1, 1).Value = 1;
                xlSheet.Cell(30, 3).Value = 2;
                xl.SaveAs(path);
            }
            var set = new WorkbookSet(null, CultureInfo.InvariantCulture);
            var sheet = (Worksheet)set.Workbooks.Open(path, new ImportContext { Options = ImportOptions.Default }).ActiveSheet;
            File.Delete(path);
            return sheet;
        }

        [Fact]
        public void ASelectionToTheSheetsLastRowPrintsToTheUsedRows()
        {
            // B5, then Ctrl+Shift+Down in an empty column, then Print Selection.
            Worksheet sheet = Sheet();
            var settings = new PrintSettings { PrintArea = new Reference(4, 1, Worksheet.MaxRowCount - 1, 1) };
            Reference area = Printer.GetPrintArea(sheet, settings);
            Assert.Equal(new Reference(4, 1, 29, 1), area);
            Assert.Single(new PrintPagination(sheet, area).Pages);

            // Starting below the used rows it keeps its first row: a page, as the print dialog needs one.
            settings.PrintArea = new Reference(49, 1, Worksheet.MaxRowCount - 1, 1);
            Assert.Equal(new Reference(49, 1, 49, 1), Printer.GetPrintArea(sheet, settings));
        }

        [Fact]
        public void WholeRowsAndColumnsAsPrintAreaReachAsFarAsTheUsedCells()
        {
            Worksheet sheet = Sheet();
            var none = new PrintSettings();
            sheet.PageSetup.PrintArea = new Reference(4, 0, 4, Worksheet.MaxColumnCount - 1);
            Assert.Equal(new Reference(4, 0, 4, 2), Printer.GetPrintArea(sheet, none));
            sheet.PageSetup.PrintArea = new Reference(0, 1, Worksheet.MaxRowCount - 1, 1);
            Assert.Equal(new Reference(0, 1, 29, 1), Printer.GetPrintArea(sheet, none));

            // A block that stops short of the sheet's end is printed as it is.
            var block = new PrintSettings { PrintArea = new Reference(0, 0, 99, 5) };
            Assert.Equal(new Reference(0, 0, 99, 5), Printer.GetPrintArea(sheet, block));
        }
    }
}
