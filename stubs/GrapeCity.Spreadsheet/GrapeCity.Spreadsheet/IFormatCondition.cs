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

        /// <summary>Takes the rule off the sheet.</summary>
        void Delete();
    }
}
