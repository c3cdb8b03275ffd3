using System;
using System.Globalization;
using GrapeCity.Spreadsheet;
using Xunit;

namespace Spreadsheet.Tests.Engine
{
    public class CellRangeTests
    {
        private static Worksheet NewSheet()
        {
            var set = new WorkbookSet(null, CultureInfo.InvariantCulture);
            return ((Workbook)set.Workbooks.Add()).ActiveSheet;
        }

        [Fact]
        public void CutAndPasteMovesTheBlockAndFormulasFollow()
        {
            var sheet = NewSheet();
            sheet.Cells["A1"].Value = 2.0;
            sheet.Cells["A2"].Value = 3.0;
            sheet.Cells["C1"].Formula = "=SUM(E1:E2)";

            sheet.Cells["A1:A2"].Cut();
            sheet.Cells["E1"].Paste();

            Assert.Null(sheet.Cells["A1"].Value);
            Assert.Equal(3.0, sheet.Cells["E2"].Value);
            Assert.Equal(5.0, sheet.Cells["C1"].Value);
        }

        [Fact]
        public void PasteIntoLockedCellsOfAProtectedSheetIsRefused()
        {
            var sheet = NewSheet();
            sheet.Cells["A1"].Value = 1.0;
            sheet.Cells["A1"].Copy();
            sheet.Protect(null);

            Assert.Throws<InvalidOperationException>(() => sheet.Cells["B1"].Paste());
            Assert.Throws<InvalidOperationException>(() => sheet.Cells["B1"].Font.Bold = true);
            Assert.Null(sheet.Cells["B1"].Value);
        }

        [Fact]
        public void SeveralBlocksAreFormattedTogether()
        {
            var sheet = NewSheet();
            var range = sheet.Range(new[] { new Reference(0, 0, 0, 0), new Reference(2, 2, 3, 3) });

            range.NumberFormat = "0.0%";

            Assert.Equal(2, range.Areas.Count);
            Assert.Equal("0.0%", sheet.Cells["D4"].NumberFormat);
            Assert.Equal("General", sheet.Cells["B2"].NumberFormat);
        }
    }
}
