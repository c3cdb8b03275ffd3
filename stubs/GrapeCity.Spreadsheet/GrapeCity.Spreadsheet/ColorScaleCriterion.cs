// Stands in for the spreadsheet engine, which cannot be had: only what the parts call.
namespace GrapeCity.Spreadsheet
{
    /// <summary>A point of a colour scale: the lowest, the midpoint or the highest value and its colour.</summary>
    public partial class ColorScaleCriterion
    {
        public CfValueType Type { get; set; }

        public FormatColor FormatColor { get; } = new FormatColor();

        /// <summary>The number, percent or percentile the point stands at, for those types (as written in the file).</summary>
        public string Value { get; set; }
    }
}
