using System.Globalization;
using GrapeCity.Drawing;
using GrapeCity.Spreadsheet;
using GrapeCity.Spreadsheet.Charts;
using Xunit;

namespace Spreadsheet.Tests.Part1
{
    public class ChartTests
    {
        private static Worksheet Sheet(out WorkbookSet set)
        {
            set = new WorkbookSet(null, CultureInfo.InvariantCulture);
            var sheet = (Worksheet)set.Workbooks.Add().ActiveSheet;
            sheet.Cells["A1:B3"].Value = new object[,] { { "Month", "Sales" }, { "Jan", 4.0 }, { "Feb", 6.0 } };
            sheet.Cells["D10:F11"].Value = new object[,] { { 1.0, 2.0, 3.0 }, { 4.0, 5.0, 6.0 } };
            return sheet;
        }

        private static IChart Insert(WorkbookSet set, Worksheet sheet)
        {
            // As the designer's Insert tab adds a chart.
            var command = ChartCommand.AddChart(-1, ChartType.ColumnClustered, new Rectangle(0, 0, 300, 200));
            Assert.True(set.CommandManager.Execute(command, sheet.Workbook, true).Success);
            return sheet.ChartObjects[sheet.ChartObjects.Count - 1].Chart;
        }

        [Fact]
        public void ChartIsBuiltFromTheSelectionOrTheRegionAroundOneCell()
        {
            var sheet = Sheet(out var set);
            sheet.Cells["A1:B3"].Select();
            IChart chart = Insert(set, sheet);
            Assert.Equal(1, chart.Series.Count);
            Assert.Equal(2, chart.Series[0].Points.Count);

            sheet.Cells["E11"].Select();
            chart = Insert(set, sheet);
            Assert.Equal(2, chart.Series.Count);
            Assert.Equal(3, chart.Series[0].Points.Count);

            sheet.Cells["H20"].Select();
            Assert.Equal(0, Insert(set, sheet).Series.Count);
        }
    }
}
