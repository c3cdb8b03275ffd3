// Stands in for the spreadsheet engine, which cannot be had: only what the parts call.
namespace GrapeCity.Spreadsheet
{
    /// <summary>An icon of an icon-set rule and the value it starts at.</summary>
    public partial class IconCriterion
    {
        public CfIcon Icon { get; set; }

        public CfValueType Type { get; set; }

        public string Value { get; set; }

        /// <summary>GreaterThanOrEqualTo or GreaterThan the value.</summary>
        public FormatConditionOperator Operator { get; set; }
    }
}
