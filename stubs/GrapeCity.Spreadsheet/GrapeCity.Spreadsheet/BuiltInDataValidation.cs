// Stands in for the spreadsheet engine, which cannot be had: only what the parts call.
using ClosedXML.Excel;

namespace GrapeCity.Spreadsheet
{
    /// <summary>A validation rule of the kinds a workbook file holds (numbers, dates, text length, lists, formulas).</summary>
    public partial class BuiltInDataValidation : DataValidation
    {
        internal BuiltInDataValidation(Worksheet sheet, IXLDataValidation rule)
        {
            Worksheet = sheet;
            Rule = rule;
        }

        internal Worksheet Worksheet { get; }

        internal IXLDataValidation Rule { get; }

        /// <summary>An empty value passes.</summary>
        public bool IgnoreBlank
        {
            get { return Rule.IgnoreBlanks; }
        }

        /// <summary>A broken rule is reported.</summary>
        public bool ShowError
        {
            get { return Rule.ShowErrorMessage; }
        }

        public DataValidationErrorStyle AlertStyle
        {
            get
            {
                switch (Rule.ErrorStyle)
                {
                    case XLErrorStyle.Warning: return DataValidationErrorStyle.Warning;
                    case XLErrorStyle.Information: return DataValidationErrorStyle.Information;
                    default: return DataValidationErrorStyle.Stop;
                }
            }
        }

        public string ErrorTitle
        {
            get { return Rule.ErrorTitle; }
        }

        public string ErrorMessage
        {
            get { return Rule.ErrorMessage; }
        }
    }
}
