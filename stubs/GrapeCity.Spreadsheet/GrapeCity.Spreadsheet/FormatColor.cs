// Stands in for the spreadsheet engine, which cannot be had: only what the parts call.
namespace GrapeCity.Spreadsheet
{
    /// <summary>A colour a colour scale or data bar uses.</summary>
    public partial class FormatColor
    {
        public Color Color { get; set; }
    }
}
