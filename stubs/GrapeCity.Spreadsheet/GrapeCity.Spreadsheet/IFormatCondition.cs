// Stands in for the spreadsheet engine, which cannot be had: only what the parts call.
namespace GrapeCity.Spreadsheet
{
    /// <summary>A conditional-format rule of a worksheet.</summary>
    public partial interface IFormatCondition
    {
        FormatConditionType Type { get; }

        /// <summary>The cells the rule is for.</summary>
        IRange AppliesTo { get; }

        /// <summary>The format the rule gives the cells it matches.</summary>
        StyleFormat Format { get; set; }

        /// <summary>The comparison of a cell value rule.</summary>
        FormatConditionOperator Operator { get; }

        /// <summary>The value, text or formula a rule tests with (a formula rule's formula).</summary>
        string Formula1 { get; }

        /// <summary>The upper value of a Between comparison.</summary>
        string Formula2 { get; }

        /// <summary>
        /// The rule's place among its sheet's rules, from 1, the first, which wins over those after
        /// it; setting it moves the rule there.
        /// </summary>
        int Priority { get; set; }

        /// <summary>Takes the rule off the sheet.</summary>
        void Delete();
    }
}
