// Stands in for the spreadsheet engine, which cannot be had: only what the parts call.
namespace GrapeCity.Spreadsheet
{
    /// <summary>The icon-set rule that gave a cell its icon.</summary>
    public partial class IconSetCfRule
    {
        public bool ShowIconOnly { get; set; }
    }
}
