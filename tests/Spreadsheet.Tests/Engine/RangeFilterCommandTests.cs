using System.Globalization;
using GrapeCity.Spreadsheet;
using GrapeCity.Spreadsheet.Commands;
using Xunit;

namespace Spreadsheet.Tests.Engine
{
    public class RangeFilterCommandTests
    {
        [Fact]
        public void FilterShowsOnlyTheChosenValuesAndUndoShowsAllAgain()
        {
            var set = new WorkbookSet(null, CultureInfo.InvariantCulture);
            var sheet = (Worksheet)set.Workbooks.Add().ActiveSheet;
            sheet.Cells["A1:A5"].Value = new object[,] { { "Cost" }, { 3.0 }, { 1.0 }, { 3.0 }, { "n/a" } };
            sheet.Cells["A1:A5"].AutoFilter();

            var command = new RangeFilterCommand(sheet.AutoFilter, 0, false) { Values = new[] { "3" } };
            CommandResult result = set.CommandManager.Execute(command);
            Assert.True(result.Success);
            Assert.Equal(0, result.SelectionLength); // the user's selection stays
            Assert.Equal(new[] { "3" }, sheet.AutoFilter[0].ActiveFilter.Values);

            set.CommandManager.Undo();
            Assert.Null(sheet.AutoFilter[0].ActiveFilter);
        }
    }
}
