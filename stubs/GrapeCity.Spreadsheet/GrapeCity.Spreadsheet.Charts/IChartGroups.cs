// Stands in for the spreadsheet engine, which can't be had: only the members the parts use.
namespace GrapeCity.Spreadsheet.Charts
{
    /// <summary>The chart groups of a chart.</summary>
    public partial interface IChartGroups
    {
        int Count { get; }

        ChartGroup this[int index] { get; }
    }
}
