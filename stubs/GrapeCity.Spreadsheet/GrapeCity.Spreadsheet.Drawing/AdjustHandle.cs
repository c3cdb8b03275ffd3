// Stands in for the spreadsheet engine, which can't be had: only the members the parts use.
namespace GrapeCity.Spreadsheet.Drawing
{
    /// <summary>A handle that changes one adjustment of a preset shape (such as the rounding of a rounded rectangle).</summary>
    public partial class AdjustHandle
    {
        public double Value { get; set; }
    }
}
