// Stands in for the spreadsheet engine, which can't be had: only the members the parts use.
namespace GrapeCity.Spreadsheet.Drawing
{
    /// <summary>A picture or other media stored in a workbook, as the bytes of its file.</summary>
    public partial interface IMedia
    {
        byte[] Data { get; }
    }
}
