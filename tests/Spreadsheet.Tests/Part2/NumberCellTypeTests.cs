using GrapeCity.Wpf.SpreadSheet.CellType;
using Xunit;

namespace Spreadsheet.Tests.Part2
{
    public class NumberCellTypeTests
    {
        [Fact]
        public void CellValuesReadAsEditorNumbers()
        {
            Assert.Equal(12.5m, NumberCellType.ToNumber(12.5d));
            Assert.Equal(1m, NumberCellType.ToNumber(true));
            Assert.Null(NumberCellType.ToNumber(double.NaN));
            Assert.Null(NumberCellType.ToNumber(1e300));
            Assert.Null(NumberCellType.ToNumber("abc"));
        }
    }
}
