// Stands in for the spreadsheet engine, which cannot be had: only what the parts call.
namespace GrapeCity.Spreadsheet.IO.OpenXml
{
    /// <summary>Settings of writing one workbook package.</summary>
    public partial class ExportContext
    {
        public ExportContext()
        {
        }

        public ExportContext(Workbook workbook, string fileName)
        {
            Workbook = workbook;
            FileName = fileName;
        }

        public Workbook Workbook { get; set; }

        public string FileName { get; set; }

        public ExportOptions Options { get; set; }
    }
}
