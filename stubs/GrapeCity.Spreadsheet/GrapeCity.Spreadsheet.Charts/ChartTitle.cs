// Stands in for the spreadsheet engine, which can't be had: only the members the parts use.
namespace GrapeCity.Spreadsheet.Charts
{
    /// <summary>The title of a chart.</summary>
    public partial class ChartTitle
    {
        /// <summary>True when the plot area makes room for the title; false lays it over the plot area.</summary>
        public bool IncludeInLayout { get; set; } = true;
    }
}
