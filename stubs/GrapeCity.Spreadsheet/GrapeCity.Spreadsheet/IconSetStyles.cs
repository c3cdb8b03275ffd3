// Stands in for the spreadsheet engine, which cannot be had: only what the parts call.
namespace GrapeCity.Spreadsheet
{
    /// <summary>Icon sets by their file-format names.</summary>
    public static partial class IconSetStyles
    {
    }
}
