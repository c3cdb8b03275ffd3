// Stands in for the spreadsheet engine, which cannot be had: only what the parts call.
namespace GrapeCity.Spreadsheet
{
    /// <summary>Behaviours a workbook switches on: automatic number formats from typed input, modern control rendering, automatic row heights.</summary>
    public partial class WorkbookFeatures
    {
        /// <summary>Typed input such as "10%" or "1/2/2024" also gives the cell a matching number format.</summary>
        public bool AutoFormatting { get; set; }

        public bool AutoRowHeight { get; set; }

        public bool IsModernControl { get; set; }
    }
}
