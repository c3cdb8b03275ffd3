// Stands in for the spreadsheet engine, which cannot be had: only what the parts call.
namespace GrapeCity.Spreadsheet
{
    /// <summary>The 56 indexed colors of a workbook.</summary>
    public partial interface IColorPalette
    {
        int Count { get; }

        Color this[int index] { get; set; }
    }
}
