using System;
using System.Globalization;
using GrapeCity.Spreadsheet;
using GrapeCity.Spreadsheet.Commands;

namespace GrapeCity.Wpf.SpreadSheet.Dialogs
{
    /// <summary>
    /// The validation rule set up in the Data Validation dialog, its values as they are typed there
    /// (dates and times in the current culture). <see cref="Check"/> tells whether the values can be
    /// bounds of the kind allowed; <see cref="Create"/> makes the command that puts the rule on
    /// cells, or takes their rules away when it allows any value and has no input message.
    /// </summary>
    internal class DataValidationRuleData
    {
        /// <summary>
        /// A rule allowing any value (a comparison would be Between), as Clear All leaves the dialog.
        /// </summary>
        internal DataValidationRuleData()
        {
            Type = DataValidationType.AnyValue;
            Operator = DataValidationOperator.Between;
            IgnoreBlank = InCellDropdown = ShowInput = ShowError = true;
        }

        /// <summary>
        /// The rule of a cell, its numbers shown as the kind it allows.
        /// </summary>
        internal DataValidationRuleData(BuiltInDataValidation validation)
        {
            Type = validation.Type;
            Operator = validation.Operator;
            Formula1 = ToText(validation.Formula1);
            Formula2 = ToText(validation.Formula2);
            IgnoreBlank = validation.IgnoreBlank;
            InCellDropdown = validation.InCellDropdown;
            ShowInput = validation.ShowInput;
            InputTitle = validation.InputTitle;
            InputMessage = validation.InputMessage;
            ShowError = validation.ShowError;
            AlertStyle = validation.AlertStyle;
            ErrorTitle = validation.ErrorTitle;
            ErrorMessage = validation.ErrorMessage;
        }

        internal DataValidationType Type { get; set; }

        internal DataValidationOperator Operator { get; set; }

        /// <summary>
        /// The value (the minimum of Between and NotBetween), the list source or the formula.
        /// </summary>
        internal string Formula1 { get; set; }

        /// <summary>
        /// The maximum of Between and NotBetween.
        /// </summary>
        internal string Formula2 { get; set; }

        internal bool IgnoreBlank { get; set; }

        internal bool InCellDropdown { get; set; }

        internal bool ShowInput { get; set; }

        internal string InputTitle { get; set; }

        internal string InputMessage { get; set; }

        internal bool ShowError { get; set; }

        internal DataValidationErrorStyle AlertStyle { get; set; }

        internal string ErrorTitle { get; set; }

        internal string ErrorMessage { get; set; }

        /// <summary>
        /// Whether the rule compares with two values.
        /// </summary>
        internal bool HasTwoValues
        {
            get { return Operator == DataValidationOperator.Between || Operator == DataValidationOperator.NotBetween; }
        }

        /// <summary>
        /// Whether the rule compares the value (rather than allowing any value, a list or a formula).
        /// </summary>
        internal bool IsComparison
        {
            get { return Type != DataValidationType.AnyValue && Type != DataValidationType.List && Type != DataValidationType.Custom; }
        }

        /// <summary>
        /// The key (in the dialog's resources) of the reason the values are refused: a missing
        /// value, a value that is not of the kind allowed, or a minimum above the maximum. Null when
        /// the rule can be set. A formula ("=...") is taken as it is.
        /// </summary>
        internal string Check()
        {
            if (Type == DataValidationType.AnyValue)
            {
                return null;
            }
            if (!IsComparison)
            {
                return string.IsNullOrWhiteSpace(Formula1) ? "EmptyValue" : null;
            }
            double? minimum = null, maximum = null;
            string error = CheckBound(Formula1, ref minimum) ?? (HasTwoValues ? CheckBound(Formula2, ref maximum) : null);
            if (error == null && minimum > maximum)
            {
                error = "MinimumAboveMaximum";
            }
            return error;
        }

        private string CheckBound(string text, ref double? value)
        {
            if (string.IsNullOrWhiteSpace(text))
            {
                return "EmptyValue";
            }
            if (IsFormula(text))
            {
                return null;
            }
            value = ToNumber(text);
            return value == null ? "InvalidValue" : null;
        }

        /// <summary>
        /// The command that puts the rule on the ranges of the sheet; for any value with no input
        /// message, the one that takes their rules away.
        /// </summary>
        internal Command Create(Worksheet worksheet, Reference[] ranges)
        {
            if (Type == DataValidationType.AnyValue && (!ShowInput || (string.IsNullOrEmpty(InputTitle) && string.IsNullOrEmpty(InputMessage))))
            {
                return new DataValidationCommand(worksheet, ranges, null);
            }
            var validation = new BuiltInDataValidation(Type)
            {
                Operator = Operator,
                IgnoreBlank = IgnoreBlank,
                InCellDropdown = InCellDropdown,
                ShowInput = ShowInput,
                InputTitle = InputTitle,
                InputMessage = InputMessage,
                ShowError = ShowError,
                AlertStyle = AlertStyle,
                ErrorTitle = ErrorTitle,
                ErrorMessage = ErrorMessage,
            };
            if (IsComparison)
            {
                validation.Formula1 = ToFormula(Formula1);
                validation.Formula2 = HasTwoValues ? ToFormula(Formula2) : null;
            }
            else if (Type != DataValidationType.AnyValue)
            {
                validation.Formula1 = Formula1.Trim();
            }
            return new DataValidationCommand(worksheet, ranges, validation);
        }

        private static bool IsFormula(string text)
        {
            return text.TrimStart().StartsWith("=", StringComparison.Ordinal);
        }

        /// <summary>
        /// A typed bound as the rule keeps it: a formula as it is, else its number.
        /// </summary>
        private string ToFormula(string text)
        {
            return IsFormula(text) ? text.Trim() : ToNumber(text).Value.ToString("R", CultureInfo.InvariantCulture);
        }

        /// <summary>
        /// A typed bound as a number of the kind allowed: a whole number, a decimal, a date (its
        /// serial number), a time (its part of a day) or a length (a whole number, not below 0);
        /// null when the text is none.
        /// </summary>
        private double? ToNumber(string text)
        {
            CultureInfo culture = CultureInfo.CurrentCulture;
            double number;
            DateTime date;
            bool isNumber = double.TryParse(text, NumberStyles.Float, culture, out number);
            switch (Type)
            {
                case DataValidationType.WholeNumber:
                    return isNumber && Math.Floor(number) == number ? number : (double?)null;
                case DataValidationType.TextLength:
                    return isNumber && Math.Floor(number) == number && number >= 0 ? number : (double?)null;
                case DataValidationType.Date:
                    return isNumber ? number : DateTime.TryParse(text, culture, DateTimeStyles.None, out date) ? date.ToOADate() : (double?)null;
                case DataValidationType.Time:
                    return isNumber ? number : DateTime.TryParse(text, culture, DateTimeStyles.NoCurrentDateDefault, out date) ? date.TimeOfDay.TotalDays : (double?)null;
                default:
                    return isNumber ? number : (double?)null;
            }
        }

        /// <summary>
        /// A kept value as it is typed: a number of a date or time rule as a date or a time, any
        /// other number in the current culture, anything else (a formula, a list, a number of a date or
        /// time rule outside the dates) as it is.
        /// </summary>
        private string ToText(string formula)
        {
            double number;
            if (!IsComparison || string.IsNullOrEmpty(formula) || !double.TryParse(formula, NumberStyles.Float, CultureInfo.InvariantCulture, out number)
                || ((Type == DataValidationType.Date || Type == DataValidationType.Time) && (number < -657435 || number > 2958465)))
            {
                return formula;
            }
            switch (Type)
            {
                case DataValidationType.Date:
                    return DateTime.FromOADate(number).ToString(Math.Floor(number) == number ? "d" : "g", CultureInfo.CurrentCulture);
                case DataValidationType.Time:
                    return DateTime.FromOADate(number).ToString("T", CultureInfo.CurrentCulture);
                default:
                    return number.ToString(CultureInfo.CurrentCulture);
            }
        }
    }
}
