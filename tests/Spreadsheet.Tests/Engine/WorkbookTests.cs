using System.IO;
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
    }
}
