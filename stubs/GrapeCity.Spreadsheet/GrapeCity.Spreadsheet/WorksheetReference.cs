// Stands in for the spreadsheet engine, which cannot be had: only what the parts call.
namespace GrapeCity.Spreadsheet
{
    /// <summary>A block of cells of a given worksheet.</summary>
    public partial struct WorksheetReference
    {
        public WorksheetReference(IWorksheet worksheet, Reference reference)
        {
            Worksheet = worksheet;
            Reference = reference;
        }

        public IWorksheet Worksheet { get; }

        public Reference Reference { get; }

        public Reference Range
        {
            get { return Reference; }
        }
    }
}
