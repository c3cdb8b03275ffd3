// Stands in for the spreadsheet engine, which can't be had: only the members the parts use.
namespace GrapeCity.Spreadsheet.Charts
{
    /// <summary>The data points of a series, one for each category.</summary>
    public partial class Points
    {
        internal Points(int count)
        {
            Count = count;
        }

        public int Count { get; }
    }
}
