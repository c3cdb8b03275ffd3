// Stands in for the spreadsheet engine, which cannot be had: only what the parts call.
namespace GrapeCity.Spreadsheet
{
    /// <summary>A format that sets only some parts (a table style element's, a conditional format's).</summary>
    public partial class DifferentialFormat : StyleFormat
    {
    }
}
