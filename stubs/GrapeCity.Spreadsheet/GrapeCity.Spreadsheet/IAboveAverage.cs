// Stands in for the spreadsheet engine, which cannot be had: only what the parts call.
namespace GrapeCity.Spreadsheet
{
    /// <summary>A rule on the values above or below the average of the cells.</summary>
    public partial interface IAboveAverage : IFormatCondition
    {
        AboveBelow AboveBelow { get; set; }
    }
}
