// Stands in for the spreadsheet engine, which can't be had: only the members the parts use.
namespace GrapeCity.Spreadsheet.Charts
{
    /// <summary>The charts of a worksheet, in the order they were added.</summary>
    public partial interface IChartObjects
    {
        ChartObject this[int index] { get; }
    }
}
