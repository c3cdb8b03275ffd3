// Stands in for the spreadsheet engine, which can't be had: only the members the parts use.
namespace GrapeCity.Spreadsheet.Charts
{
    /// <summary>The series of a chart, or of one chart group, in plot order.</summary>
    public partial interface ISeriesCollection
    {
        int Count { get; }

        ISeries this[int index] { get; }
    }
}
