using GrapeCity.Wpf.SpreadSheet.CellType;
using Xunit;

namespace Spreadsheet.Tests.Part2
{
    public class CheckBoxCellTypeTests
    {
        [Fact]
        public void CellValuesReadAsCheckStates()
        {
            Assert.True(CheckBoxCellType.IsCheckedValue(true));
            Assert.True(CheckBoxCellType.IsCheckedValue(" true "));
            Assert.False(CheckBoxCellType.IsCheckedValue("FALSE"));
            Assert.True(CheckBoxCellType.IsCheckedValue(-2.5));
            Assert.False(CheckBoxCellType.IsCheckedValue(0));
            Assert.Null(CheckBoxCellType.IsCheckedValue("yes"));
            Assert.Null(CheckBoxCellType.IsCheckedValue(null));
        }
    }
}
