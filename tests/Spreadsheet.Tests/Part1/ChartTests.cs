using System.Globalization;
using System.IO;
using GrapeCity.Drawing;
using GrapeCity.Spreadsheet;
using GrapeCity.Spreadsheet.Charts;
using GrapeCity.Spreadsheet.Drawing;
using GrapeCity.Spreadsheet.IO;
using GrapeCity.Spreadsheet.IO.OpenXml;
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
            sheet.Cells["A1:B3"].Value = new object[,] { { "Month", "Sales" }, { "Jan", 4.0 }, { "Feb", 6.0 } };
            return sheet;
        }

        private static IChart Insert(WorkbookSet set, Worksheet sheet)
        {
            // As the designer's Insert tab adds a chart.
            var command = ChartCommand.AddChart(-1, ChartType.ColumnClustered, new Rectangle(0, 0, 300, 200));
            Assert.True(set.CommandManager.Execute(command, sheet.Workbook, true).Success);
            var drawing = (WorksheetDrawing)sheet.Shapes;
            return (IChart)((GraphicFrame)drawing[drawing.Count - 1]).GraphicObject;
        }

        [Fact]
        public void OneColumnSourceTakesItsTextHeadingAsTheSeriesName()
        {
            var sheet = Sheet(out var set);
            sheet.Cells["B1:B4"].Value = new object[,] { { "Sales" }, { 4.0 }, { 6.0 }, { 5.0 } };
            sheet.Cells["B1:B4"].Select();

            ISeries series = Insert(set, sheet).Series[0];

            Assert.Equal("Sales", series.Name);
            Assert.Equal(3, series.Points.Count);
        }

        [Fact]
        public void ChartIsKeptWhenTheWorkbookIsSavedAndOpenedAgain()
        {
            var sheet = Sheet(out var set);
            IChart chart = Insert(set, sheet);
            Assert.True(set.CommandManager.Execute(ChartCommand.AddChartElementLegend(chart, Position.Bottom), sheet.Workbook, true).Success);
            Assert.True(set.CommandManager.Execute(ChartCommand.ColorStyle(chart, 12), sheet.Workbook, true).Success);
            var path = Path.GetTempFileName();
            try
            {
                // As the designer saves an .xlsx and opens it again.
                using (var stream = File.Create(path))
                {
                    Assert.True(sheet.Workbook.SaveAs(stream, FileFormat.OpenXml, null, new ExportContext { Options = ExportOptions.KeepLastSelection }));
                }
                var reopened = (Worksheet)new WorkbookSet(null, CultureInfo.InvariantCulture).Workbooks.Open(path, new ImportContext { Options = ImportOptions.UseInfinityFormula }).ActiveSheet;

                var drawing = (WorksheetDrawing)reopened.Shapes;
                Assert.Equal(1, drawing.Count);
                var frame = (GraphicFrame)drawing[0];
                var copy = (IChart)frame.GraphicObject;
                Assert.Equal(new[] { 0.0, 0, 300, 200 }, new[] { frame.Left, frame.Top, frame.Width, frame.Height });
                Assert.Equal(ChartType.ColumnClustered, copy.ChartType);
                Assert.Equal(1, copy.Series.Count);
                Assert.Equal("Sales", copy.Series[0].Name);
                Assert.Equal(LegendPosition.Bottom, copy.Legend.Position);
                Assert.Equal(12, copy.ChartColor);
                Assert.True(copy.ChartTitle.IncludeInLayout);
            }
            finally
            {
                File.Delete(path);
            }
        }

        [Fact]
        public void StreamReopenedWhileItsWorkbookIsOpenHoldsEachChartOnce()
        {
            var sheet = Sheet(out var set);
            Insert(set, sheet);
            var stream = new MemoryStream();
            Assert.True(sheet.Workbook.SaveAs(stream, FileFormat.OpenXml));
            stream.Position = 0;

            // As the Insert Chart dialog opens its previews (BelnoRex.OpenExcel with a stream).
            var preview = (Worksheet)set.Workbooks.Open(stream, new ImportContext(), false).ActiveSheet;

            Assert.Equal(1, ((WorksheetDrawing)preview.Shapes).Count);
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
            Assert.False(WpfWorksheetDrawing.Select(drawing, (DrawingObject)drawing[0]));

            Assert.True(WpfWorksheetDrawing.Select(drawing, (DrawingObject)drawing[1]));
            Assert.Same(second, sheet.Workbook.ActiveChart);
            Assert.Equal(1, drawing.SelectedDrawingObjectCount);

            Assert.True(WpfWorksheetDrawing.Select(drawing, null));
            Assert.Null(sheet.Workbook.ActiveChart);
            Assert.False(drawing.ContainsSelectedDrawingObjects);
        }
    }
}
