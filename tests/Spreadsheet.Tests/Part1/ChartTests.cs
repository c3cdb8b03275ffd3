/*
 * Adds charts as the Insert command does, through the set's CommandManager. It then drives
 * WpfWorksheetDrawing.Select the way pressing a chart or a cell does. The asserts show that Select
 * returns true only when the selection changes. They also show that the workbook's ActiveChart and
 * the drawing's selected objects follow the pressed chart together.
 */
using System.Globalization;
using GrapeCity.Drawing;
using GrapeCity.Spreadsheet;
using GrapeCity.Spreadsheet.Charts;
using GrapeCity.Spreadsheet.Drawing;
using GrapeCity.Wpf.SpreadSheet.UI;
using Xunit;

namespace Spreadsheet.Tests.Part1
{
    public class ChartTests
    {
        private static Worksheet Sheet(out WorkbookSet set)
        {
            set = new WorkbookSet(null, CultureInfo.InvariantCulture);
            var sheet = (Worksheet)set.Workbooks.Add().ActiveSheet;
            // A header row and two data rows give the chart a source to draw from.
            sheet.Cells["A1:B3"].Value = new object[,] { { "Month", "Sales" }, { "Jan", 4.0 }, { "Feb", 6.0 } };
            return sheet;
        }

        private static IChart Insert(WorkbookSet set, Worksheet sheet)
        {
            // As the designer's Insert tab adds a chart.
            var command = ChartCommand.AddChart(-1, ChartType.ColumnClustered, new Rectangle(0, 0, 300, 200));
            Assert.True(set.CommandManager.Execute(command, sheet.Workbook, true).Success);
            var drawing = (WorksheetDrawing)sheet.Shapes;
            // The newly added chart is the drawing's last shape. Its GraphicFrame holds the chart
            // object.
            return (IChart)((GraphicFrame)drawing[drawing.Count - 1]).GraphicObject;
        }

        [Fact]
        public void PressedChartAloneIsSelectedAndActiveUntilACellIsPressed()
        {
            var sheet = Sheet(out var set);
            IChart first = Insert(set, sheet);
            IChart second = Insert(set, sheet);
            var drawing = (WorksheetDrawing)sheet.Shapes;
            Assert.Null(sheet.Workbook.ActiveChart);

            Assert.True(WpfWorksheetDrawing.Select(drawing, (DrawingObject)drawing[0]));
            Assert.Same(first, sheet.Workbook.ActiveChart);
            // Pressing the already selected chart changes nothing, so Select returns false.
            Assert.False(WpfWorksheetDrawing.Select(drawing, (DrawingObject)drawing[0]));

            Assert.True(WpfWorksheetDrawing.Select(drawing, (DrawingObject)drawing[1]));
            Assert.Same(second, sheet.Workbook.ActiveChart);
            // Pressing the second chart replaces the first rather than adding to the selection, so
            // the count stays 1.
            Assert.Equal(1, drawing.SelectedDrawingObjectCount);

            // Passing null stands for pressing a cell. It clears both the active chart and every
            // selected drawing object.
            Assert.True(WpfWorksheetDrawing.Select(drawing, null));
            Assert.Null(sheet.Workbook.ActiveChart);
            Assert.False(drawing.ContainsSelectedDrawingObjects);
        }
    }
}
