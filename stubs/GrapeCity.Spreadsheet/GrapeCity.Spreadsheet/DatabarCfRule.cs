// Stands in for the spreadsheet engine, which cannot be had: only what the parts call.
namespace GrapeCity.Spreadsheet
{
    /// <summary>The data-bar rule that gave a cell its bar.</summary>
    public partial class DatabarCfRule
    {
        /// <summary>False when the bar is drawn without the value.</summary>
        public bool ShowValue { get; set; }

        /// <summary>The bar's length as a part of the cell's width, from 0 to 1.</summary>
        public double Ratio { get; set; }

        public Color Color { get; set; }
    }
}
