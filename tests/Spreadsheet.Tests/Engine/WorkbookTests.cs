using System;
using System.IO;
using ClosedXML.Excel;
using GrapeCity.Spreadsheet;
using GrapeCity.Spreadsheet.IO;
using Xunit;

namespace Spreadsheet.Tests.Engine
{
    public class WorkbookTests
    {
        [Fact]
        public void SavedWorkbookReopensWithValuesFormulasStylesMergesAndProtection()
        {
            var workbook = EngineFiles.Open(EngineFiles.EventBudgetPath);
            var sheet = workbook.ActiveSheet;
            sheet.Cells["B4:B10"].Locked = false;
            sheet.Protect(null);
            sheet.Cells["B5"].Value = 2000.0;
            var path = Path.Combine(Path.GetTempPath(), Path.GetRandomFileName() + ".xlsx");
            try
            {
                Assert.True(workbook.SaveAs(path, FileFormat.OpenXml));
                var reopened = EngineFiles.Open(path).ActiveSheet;

                Assert.Equal("Budget", reopened.Name);
                Assert.Equal("=SUM(B4:B10)", reopened.Cells["B12"].Formula);
                Assert.Equal(sheet.Cells["B12"].Value, reopened.Cells["B12"].Value);
                Assert.Equal("#,##0.00", reopened.Cells["B5"].NumberFormat);
                Assert.Equal(true, reopened.Cells["A1:B1"].MergeCells);
                Assert.True(reopened.ProtectContents);
                Assert.Equal(false, reopened.Cells["B4:B10"].Locked);
                Assert.Equal(true, reopened.Cells["A4"].Locked);
            }
            finally
            {
                File.Delete(path);
            }
        }

        [Fact]
        public void AlignmentsAndBordersOfAFileMadeElsewhereReadAsWritten()
        {
            string path = Path.Combine(Path.GetTempPath(), Guid.NewGuid() + ".xlsx");
            using (var book = new XLWorkbook())
            {
                var cell = book.AddWorksheet("Sheet1").Cell("B2");
                cell.Style.Alignment.Horizontal = XLAlignmentHorizontalValues.Left;
                cell.Style.Alignment.Vertical = XLAlignmentVerticalValues.Top;
                cell.Style.Border.BottomBorder = XLBorderStyleValues.Thin;
                book.SaveAs(path);
            }
            var sheet = EngineFiles.Open(path).ActiveSheet;
            File.Delete(path);

            Assert.Equal(HorizontalAlignment.Left, sheet.Cells["B2"].HorizontalAlignment);
            Assert.Equal(VerticalAlignment.Top, sheet.Cells["B2"].VerticalAlignment);
            Assert.Equal(BorderLineStyle.Thin, sheet.Cells["B2"].Borders[BordersIndex.EdgeBottom].LineStyle);
            Assert.Equal(BorderLineStyle.None, sheet.Cells["B2"].Borders[BordersIndex.EdgeTop].LineStyle);
            Assert.Equal(HorizontalAlignment.General, sheet.Cells["C3"].HorizontalAlignment);
        }
    }
}
