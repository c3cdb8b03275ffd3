// Stands in for the spreadsheet engine, which cannot be had: only what the parts call.
namespace GrapeCity.Spreadsheet
{
    /// <summary>A rule that draws a bar in each cell, as long as its value is high among the cells.</summary>
    public partial interface IDatabar : IFormatCondition
    {
        FormatColor BarColor { get; }

        DataBarFillType BarFillType { get; set; }
    }
}
