// Stands in for the spreadsheet engine, which cannot be had: only what the parts call.
namespace GrapeCity.Spreadsheet
{
    /// <summary>What every sheet has: its size.</summary>
    public abstract partial class WorksheetBase
    {
        public int RowCount { get; set; }

        public int ColumnCount { get; set; }
    }
}
