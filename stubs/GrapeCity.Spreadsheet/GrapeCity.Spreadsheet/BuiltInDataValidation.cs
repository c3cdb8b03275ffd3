// Stands in for the spreadsheet engine, which cannot be had: only what the parts call.
using ClosedXML.Excel;

namespace GrapeCity.Spreadsheet
{
    /// <summary>
    /// A validation rule of the kinds a workbook file holds (numbers, dates, text length, lists, formulas).
    /// A rule read from a sheet holds what its cells' rule held then; a new rule holds what it is
    /// given until <see cref="Commands.DataValidationCommand"/> puts it on cells.
    /// </summary>
    public partial class BuiltInDataValidation : DataValidation
    {
        internal BuiltInDataValidation(Worksheet sheet, IXLDataValidation rule)
        {
            Worksheet = sheet;
            Rule = rule;
            Type = (DataValidationType)rule.AllowedValues;
            Operator = (DataValidationOperator)rule.Operator;
            // A list's own items are kept in quotes, and a formula without its "=", as the file holds them.
            Formula1 = rule.AllowedValues == XLAllowedValues.List ? ToFormula(rule.Value)?.Trim('"') : ToFormula(rule.MinValue);
            Formula2 = ToFormula(rule.MaxValue);
            IgnoreBlank = rule.IgnoreBlanks;
            InCellDropdown = rule.InCellDropdown;
            ShowInput = rule.ShowInputMessage;
            InputTitle = rule.InputTitle;
            InputMessage = rule.InputMessage;
            ShowError = rule.ShowErrorMessage;
            AlertStyle = (DataValidationErrorStyle)rule.ErrorStyle;
            ErrorTitle = rule.ErrorTitle;
            ErrorMessage = rule.ErrorMessage;
        }

        /// <summary>A new rule allowing <paramref name="type"/>.</summary>
        public BuiltInDataValidation(DataValidationType type)
        {
            Type = type;
        }

        internal Worksheet Worksheet { get; }

        internal IXLDataValidation Rule { get; }

        public DataValidationType Type { get; set; }

        public DataValidationOperator Operator { get; set; }

        /// <summary>The value compared with (the lower one of a range), a list's items or the cells it names, or a custom rule's formula; "=" starts a formula.</summary>
        public string Formula1 { get; set; }

        /// <summary>The upper value of Between and NotBetween.</summary>
        public string Formula2 { get; set; }

        /// <summary>An empty value passes.</summary>
        public bool IgnoreBlank { get; set; }

        /// <summary>A list rule offers its items in a drop-down beside the cell.</summary>
        public bool InCellDropdown { get; set; }

        /// <summary>The input message is shown while the cell is selected.</summary>
        public bool ShowInput { get; set; }

        public string InputTitle { get; set; }

        public string InputMessage { get; set; }

        /// <summary>A broken rule is reported.</summary>
        public bool ShowError { get; set; }

        public DataValidationErrorStyle AlertStyle { get; set; }

        public string ErrorTitle { get; set; }

        public string ErrorMessage { get; set; }

        /// <summary>The items a list rule offers: its comma-separated values, or those of the cells its formula names.</summary>
        public string[] GetListItems()
        {
            return Rule == null ? new string[0] : new DataValidator(this).ListItems(Rule.Value);
        }

        /// <summary>Formula1 as the file keeps it: a list's own items in quotes, a formula without its "=".</summary>
        internal string FileValue1
        {
            get { return Type == DataValidationType.List && Formula1 != null && !Formula1.StartsWith("=", System.StringComparison.Ordinal) ? "\"" + Formula1 + "\"" : ToFile(Formula1); }
        }

        /// <summary>A value as the file keeps it: a formula without its "=".</summary>
        internal static string ToFile(string formula)
        {
            return formula == null ? string.Empty : formula.StartsWith("=", System.StringComparison.Ordinal) ? formula.Substring(1) : formula;
        }

        /// <summary>
        /// A value of the file as the rule holds it: a number or a list's quoted items as they are,
        /// anything else a formula, which starts with "=".
        /// </summary>
        internal static string ToFormula(string value)
        {
            double number;
            return string.IsNullOrEmpty(value) || value.StartsWith("=", System.StringComparison.Ordinal) || value.StartsWith("\"", System.StringComparison.Ordinal)
                || double.TryParse(value, System.Globalization.NumberStyles.Float, System.Globalization.CultureInfo.InvariantCulture, out number) ? value : "=" + value;
        }

        /// <summary>Gives a ClosedXML rule what this rule holds.</summary>
        internal void CopyTo(IXLDataValidation rule)
        {
            rule.AllowedValues = (XLAllowedValues)Type;
            rule.Operator = (XLOperator)Operator;
            rule.MinValue = FileValue1;
            rule.MaxValue = ToFile(Formula2);
            rule.IgnoreBlanks = IgnoreBlank;
            rule.InCellDropdown = InCellDropdown;
            rule.ShowInputMessage = ShowInput;
            rule.InputTitle = InputTitle ?? string.Empty;
            rule.InputMessage = InputMessage ?? string.Empty;
            rule.ShowErrorMessage = ShowError;
            rule.ErrorStyle = (XLErrorStyle)AlertStyle;
            rule.ErrorTitle = ErrorTitle ?? string.Empty;
            rule.ErrorMessage = ErrorMessage ?? string.Empty;
        }
    }
}
