// Stands in for the spreadsheet engine, which cannot be had: only what the parts call.
namespace GrapeCity.Spreadsheet.IO.OpenXml
{
    /// <summary>Settings and outcome of reading one workbook package.</summary>
    public partial class ImportContext
    {
        public ImportOptions Options { get; set; }
    }
}
