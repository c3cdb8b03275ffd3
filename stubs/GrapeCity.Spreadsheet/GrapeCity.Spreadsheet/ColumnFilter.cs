// Stands in for the spreadsheet engine, which cannot be had: only what the parts call.
namespace GrapeCity.Spreadsheet
{
    /// <summary>The criterion a filter column applies: the values it shows.</summary>
    public partial class ColumnFilter
    {
        internal ColumnFilter(string[] values)
        {
            Values = values;
        }

        /// <summary>The values shown; rows with other values are hidden.</summary>
        public string[] Values { get; }
    }
}
