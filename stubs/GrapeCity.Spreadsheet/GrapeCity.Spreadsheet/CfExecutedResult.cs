// Stands in for the spreadsheet engine, which cannot be had: only what the parts call.
namespace GrapeCity.Spreadsheet
{
    /// <summary>What conditional formats give a cell: the format to show it with and an icon.</summary>
    public partial struct CfExecutedResult
    {
        /// <summary>No icon, and a format of its own to fill in.</summary>
        public static CfExecutedResult Empty
        {
            get { return new CfExecutedResult { Icon = CfIcon.NoIcon, Format = StyleFormat.Empty }; }
        }

        /// <summary>A field, so that callers can pass it by reference.</summary>
        public StyleFormat Format;

        public CfIcon Icon;

        /// <summary>The icon-set rule that gave the icon, or null.</summary>
        public IconSetCfRule IconSetRule;

        /// <summary>The data-bar rule that gave a bar, or null.</summary>
        public DatabarCfRule DatabarRule;

        /// <summary>
        /// Drops the icon and the data bar, which are not printed in black and white; true when
        /// one of them showed without the value (so the value is not to be printed either).
        /// </summary>
        public bool ClearPrintingCFs()
        {
            bool valueHidden = (IconSetRule != null && IconSetRule.ShowIconOnly) || (DatabarRule != null && !DatabarRule.ShowValue);
            IconSetRule = null;
            DatabarRule = null;
            Icon = CfIcon.NoIcon;
            return valueHidden;
        }
    }
}
