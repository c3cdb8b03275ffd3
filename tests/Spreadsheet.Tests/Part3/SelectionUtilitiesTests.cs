using Xunit;

namespace Spreadsheet.Tests.Part3
{
    public class SelectionUtilitiesTests
    {
        [Fact]
        public void AddressNamesColumnsInBase26WithoutZero()
        {
            Assert.Equal("A1:C2", SelectionUtilities.FormatRangeAddress(new CellRange(0, 0, 2, 3)));
            Assert.Equal("Z5:AA5", SelectionUtilities.FormatRangeAddress(new CellRange(4, 25, 1, 2)));
            Assert.Equal("ZZ1:AAA1", SelectionUtilities.FormatRangeAddress(new CellRange(0, 701, 1, 2)));
            Assert.Equal("AB3", SelectionUtilities.FormatRangeAddress(new CellRange(2, 27, 1, 1)));
            Assert.Equal("", SelectionUtilities.FormatRangeAddress(null));
        }

        [Fact]
        public void WholeRowsAndColumnsTakeTheSheetsCountOnTheirOpenAxis()
        {
            CellRange columns = SelectionUtilities.NormalizeRange(new CellRange(-1, 2, -1, 3), 100, 50);
            Assert.Equal((0, 2, 100, 3), (columns.Row, columns.Column, columns.RowCount, columns.ColumnCount));

            CellRange rows = SelectionUtilities.NormalizeRange(new CellRange(4, -1, 2, -1), 100, 50);
            Assert.Equal((4, 0, 2, 50), (rows.Row, rows.Column, rows.RowCount, rows.ColumnCount));

            CellRange sheet = SelectionUtilities.NormalizeRange(new CellRange(-1, -1, -1, -1), 100, 50);
            Assert.True(SelectionUtilities.IsWholeSheet(new CellRange(-1, -1, -1, -1)));
            Assert.Equal((0, 0, 100, 50), (sheet.Row, sheet.Column, sheet.RowCount, sheet.ColumnCount));
        }
    }
}
