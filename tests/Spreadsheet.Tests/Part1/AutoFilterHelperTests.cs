using System;
using System.Globalization;
using System.Linq;
using System.Reflection;
using GrapeCity.Spreadsheet;
using GrapeCity.Wpf.SpreadSheet.Controls;
using Xunit;

namespace Spreadsheet.Tests.Part1
{
    public class AutoFilterHelperTests
    {
        /// <summary>
        /// Calls one of the helper's own steps that its menu items run when clicked (the items
        /// themselves are WPF controls the test host can't make).
        /// </summary>
        private static object Call(string method, params object[] args)
        {
            return typeof(AutoFilterHelper).GetMethod(method, BindingFlags.NonPublic | BindingFlags.Static).Invoke(null, args);
        }

        [Fact]
        public void DatePeriodShowsOnlyItsDaysAndUndoShowsAllAgain()
        {
            var set = new WorkbookSet(null, CultureInfo.InvariantCulture);
            var sheet = (Worksheet)set.Workbooks.Add().ActiveSheet;
            sheet.Cells["A1"].Value = "Date";
            for (int i = 0; i < 5; i++)
            {
                sheet.Cells[i + 1, 0].Value = new DateTime(2024, 1, 30).AddDays(i);
            }
            sheet.Cells["A1:A6"].AutoFilter();
            bool[] Hidden() => Enumerable.Range(1, 5).Select(r => sheet.LayoutManager.GetRowHeight(r) == 0).ToArray();

            // Date Filters > Between 31 January and 1 February: the days from the first up to the
            // day after the last.
            object command = Call("Period", sheet.AutoFilter, 0, new DateTime(2024, 1, 31), new DateTime(2024, 2, 2));
            Call("Run", sheet, command);
            Assert.Equal(new[] { true, false, false, true, true }, Hidden());

            set.CommandManager.Undo();
            Assert.DoesNotContain(true, Hidden());
        }
    }
}
