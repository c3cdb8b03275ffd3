using System;
using System.Globalization;
using GrapeCity.Spreadsheet;
using Xunit;

namespace Spreadsheet.Tests.Engine
{
    public class CellRangeTests
    {
        private sealed class AnyCellType : ICellType
        {
        }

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
            var cellType = new AnyCellType();
            sheet.Cells["A1"].CellType = cellType;

            sheet.Cells["A1:A2"].Cut();
            sheet.Cells["E1"].Paste();

            Assert.Null(sheet.Cells["A1"].Value);
            Assert.Equal(3.0, sheet.Cells["E2"].Value);
            Assert.Equal(5.0, sheet.Cells["C1"].Value);
            Assert.Same(cellType, sheet.Cells["E1"].CellType);
            Assert.Null(sheet.Cells["A1"].CellType);

            sheet.WorkbookSet.CommandManager.Undo();
            Assert.Equal(2.0, sheet.Cells["A1"].Value);
            Assert.Null(sheet.Cells["E1"].Value);
            Assert.Same(cellType, sheet.Cells["A1"].CellType);
            Assert.Null(sheet.Cells["E1"].CellType);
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
        public void SortingKeepsTheHeaderRowInPlace()
        {
            var sheet = NewSheet();
            sheet.Cells["A1:B4"].Value = new object[,] { { "Item", "Cost" }, { "Venue", 30.0 }, { "Food", 10.0 }, { "Band", 20.0 } };

            sheet.Cells["A1:B4"].Sort(new[] { new SortField(1, SortOrder.Descending) }, true, false);

            Assert.Equal("Item", sheet.Cells["A1"].Value);
            Assert.Equal(new object[] { "Venue", "Band", "Food" }, new[] { sheet.Cells["A2"].Value, sheet.Cells["A3"].Value, sheet.Cells["A4"].Value });
        }

        [Fact]
        public void FilterColumnGathersDistinctValuesAndTheirKind()
        {
            var sheet = NewSheet();
            sheet.Cells["A1:A5"].Value = new object[,] { { "Cost" }, { 3.0 }, { 1.0 }, { 3.0 }, { "n/a" } };
            sheet.Cells["A1:A5"].AutoFilter();

            var data = sheet.AutoFilter[0].GetFilterData(false, 100);

            Assert.Equal(FilterDataType.Number, data.Type);
            Assert.Equal(new[] { "1", "3", "n/a" }, data.Values);
            Assert.Null(sheet.AutoFilter[0].ActiveFilter);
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
