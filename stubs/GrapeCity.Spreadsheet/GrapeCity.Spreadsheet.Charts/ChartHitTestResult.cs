// Stands in for the spreadsheet engine, which can't be had: only the members the parts use.
namespace GrapeCity.Spreadsheet.Charts
{
    /// <summary>The element of a chart the user picked: a series, or one point of it, or another element (no series).</summary>
    public partial class ChartHitTestResult
    {
        private readonly ChartObject _chart;

        public ISeries Series { get; }

        /// <summary>The point picked, or -1 for the whole series.</summary>
        public int DataPointIndex { get; }

        /// <summary>The type of the picked series; for any other element, the chart's type.</summary>
        public ChartType GetSelectedChartType()
        {
            return Series != null ? Series.ChartType : _chart.ChartType;
        }
    }
}
