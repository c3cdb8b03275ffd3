// Stands in for the spreadsheet engine, which cannot be had: only what the parts call.
namespace GrapeCity.Spreadsheet
{
    /// <summary>One key of a sort: a column (zero-based, within the sheet) and its order.</summary>
    public partial class SortField
    {
        public SortField(int column, SortOrder order)
        {
            Column = column;
            Order = order;
        }

        public int Column { get; }

        public SortOrder Order { get; }
    }
}
