// Stands in for the spreadsheet engine, which cannot be had: only what the parts call.
namespace GrapeCity.Spreadsheet
{
    /// <summary>A rule that fills cells with colours graded from the lowest to the highest value.</summary>
    public partial interface IColorScale : IFormatCondition
    {
        /// <summary>Two or three points, from the lowest value up.</summary>
        ColorScaleCriterion[] ColorScaleCriteria { get; }
    }
}
