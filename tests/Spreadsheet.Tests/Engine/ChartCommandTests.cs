using GrapeCity.Drawing;
using GrapeCity.Spreadsheet;
using GrapeCity.Spreadsheet.Charts;
using Xunit;

namespace Spreadsheet.Tests.Engine
{
    public class ChartCommandTests
    {
        [Fact]
        public void AddChangeAndUndoGoThroughTheCommandManager()
        {
            Workbook book = EngineFiles.Open(EngineFiles.EventBudgetPath);
            Worksheet sheet = book.ActiveSheet;
            var manager = book.WorkbookSet.CommandManager;

            Assert.True(manager.Execute(ChartCommand.AddChart(-1, ChartType.Pie, new Rectangle(0, 0, 300, 200)), book).Success);
            Assert.Equal(1, sheet.ChartObjects.Count);
            IChart chart = sheet.ChartObjects[0].Chart;
            Assert.Equal(ChartType.Pie, chart.ChartType);
            Assert.True(chart.Series.Count > 0);
            Assert.Equal(0, chart.Axes.Count);
            Assert.Null(book.ActiveChart);
            ((GrapeCity.Spreadsheet.Drawing.DrawingObject)sheet.Shapes[0]).Selected = true;
            Assert.Same(chart, book.ActiveChart);

            manager.Execute(ChartCommand.ChangeChartType(chart, ChartType.ColumnClustered), book);
            Assert.Equal(ChartType.ColumnClustered, chart.ChartType);
            Assert.NotNull(chart.Axes[AxisType.Value]);

            manager.Undo();
            Assert.Equal(ChartType.Pie, chart.ChartType);
            manager.Undo();
            Assert.Equal(0, sheet.ChartObjects.Count);
            manager.Redo();
            Assert.Equal(1, sheet.ChartObjects.Count);
        }

        [Fact]
        public void SecondarySeriesMakeACombo()
        {
            Workbook book = EngineFiles.Open(EngineFiles.EventBudgetPath);
            var manager = book.WorkbookSet.CommandManager;
            book.ActiveSheet.Cells["A4:B10"].Select();
            manager.Execute(ChartCommand.AddChart(-1, ChartType.ColumnClustered, new Rectangle(0, 0, 300, 200), RowCol.Row), book);
            IChart chart = book.ActiveSheet.ChartObjects[0].Chart;
            Assert.True(chart.Series.Count > 1);

            var data = new ChartCommand.SeriesChartTypeData { SeriesIndex = 1, Type = ChartType.Line, IsSecondaryAxis = true };
            manager.Execute(ChartCommand.ChangeChartType(chart, new[] { data }), book);

            Assert.Equal(ChartType.Combo, chart.ChartType);
            Assert.Equal(AxisGroup.Secondary, chart.Series[1].AxisGroup);
            Assert.NotNull(chart.Axes[AxisType.Value, AxisGroup.Secondary]);
            Assert.Equal(2, chart.ChartGroups.Count);

            chart.SetSourceData(book.ActiveSheet.Cells["A4:B6"], RowCol.Column);
            Assert.Equal(1, chart.Series.Count);
            Assert.Equal(3, chart.Series[0].Points.Count);
        }

        [Fact]
        public void LayoutShowsItsElementsAndHidesTheOthers()
        {
            Workbook book = EngineFiles.Open(EngineFiles.EventBudgetPath);
            var manager = book.WorkbookSet.CommandManager;
            manager.Execute(ChartCommand.AddChart(-1, ChartType.BarClustered, new Rectangle(0, 0, 300, 200)), book);
            IChart chart = book.ActiveSheet.ChartObjects[0].Chart;

            // Bar layout 6: title, the title of the horizontal (value) axis, labels on the last
            // category, value-axis major gridlines; no legend.
            manager.Execute(ChartCommand.ApplyLayout(chart, 6), book);
            Assert.NotNull(chart.ChartTitle);
            Assert.Null(chart.Legend);
            Assert.True(chart.Axes[AxisType.Value].HasTitle);
            Assert.False(chart.Axes[AxisType.Category].HasTitle);
            Assert.True(chart.Axes[AxisType.Value].HasMajorGridlines);
            Assert.False(chart.Series[0].ShowDataLabels);
            ISeries series = chart.Series[0];
            Assert.Equal(DataLabelPosition.OutsideEnd, series.DataLabels[series.Points.Count - 1].Position);

            manager.Undo();
            Assert.NotNull(chart.Legend);
            Assert.False(chart.Axes[AxisType.Value].HasTitle);
        }
    }
}
