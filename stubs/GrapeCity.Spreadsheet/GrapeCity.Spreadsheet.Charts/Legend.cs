// Stands in for the spreadsheet engine, which can't be had: only the members the parts use.
namespace GrapeCity.Spreadsheet.Charts
{
    /// <summary>The legend of a chart.</summary>
    public partial class Legend
    {
        public LegendPosition Position { get; set; }
    }
}
