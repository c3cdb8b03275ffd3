// Stands in for the spreadsheet engine, which cannot be had: only what the parts call.
namespace GrapeCity.Spreadsheet
{
    /// <summary>The sort state of a filter: its keys in order.</summary>
    public partial class Sort : ISort
    {
        private readonly SortField[] _fields;

        internal Sort(SortField[] fields)
        {
            _fields = fields;
        }

        System.Collections.Generic.IReadOnlyList<SortField> ISort.SortFields
        {
            get { return _fields; }
        }
    }
}
