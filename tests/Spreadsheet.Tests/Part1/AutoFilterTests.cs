using System.Globalization;
using System.Linq;
using GrapeCity.Spreadsheet;
using Xunit;

namespace Spreadsheet.Tests.Part1
{
    public class AutoFilterTests
    {
        private static Worksheet Sheet(out WorkbookSet set)
        {
            set = new WorkbookSet(null, CultureInfo.InvariantCulture);
            var sheet = (Worksheet)set.Workbooks.Add().ActiveSheet;
            sheet.Cells["A1:A6"].Value = new object[,] { { "Item" }, { "apple" }, { 7.0 }, { "grape" }, { 2.0 }, { "avocado" } };
            sheet.Cells["A1:A6"].AutoFilter();
            return sheet;
        }

        [Fact]
        public void CriteriaFilterKeepsMatchingRowsAndUndoShowsThemAll()
        {
            var sheet = Sheet(out var set);
            var command = new RangeFilterCommand(sheet.AutoFilter, 0, false) { Operator = AutoFilterOperator.And, Criteria1 = "a*", Criteria2 = "<>apple" };
            Assert.True(set.CommandManager.Execute(command).Success);
            Assert.Equal(new[] { true, true, true, true, false }, new[] { 1, 2, 3, 4, 5 }.Select(r => sheet.LayoutManager.GetRowHeight(r) == 0));

            set.CommandManager.Undo();
            Assert.DoesNotContain(true, new[] { 1, 2, 3, 4, 5 }.Select(r => sheet.LayoutManager.GetRowHeight(r) == 0));
        }

        [Fact]
        public void SortPutsNumbersBeforeTextsAndUndoRestoresOrder()
        {
            var sheet = Sheet(out var set);
            Assert.True(set.CommandManager.Execute(new RangeFilterCommand(sheet.AutoFilter, 0, SortOrder.Ascending, false)).Success);
            Assert.Equal("2,7,apple,avocado,grape", string.Join(",", new[] { 1, 2, 3, 4, 5 }.Select(r => sheet.Cells[r, 0].Text)));
            Assert.Equal(SortOrder.Ascending, ((ISort)sheet.AutoFilter.Sort).SortFields[0].Order);

            set.CommandManager.Undo();
            Assert.Equal("apple", sheet.Cells[1, 0].Text);
            Assert.Null(sheet.AutoFilter.Sort);
        }
    }
}
