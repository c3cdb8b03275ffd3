/*
 * Checks a value from a binding as a number within an inclusive range. Strings are parsed in the
 * given culture, other IConvertible values are converted, and anything else fails. Null and the
 * empty string pass. With the default infinite bounds, any value that converts to a number passes.
 */
using System;
using System.Globalization;
using System.Windows.Controls;

namespace DevComponents.WPF.Controls
{
    /// <summary>
    /// Fails a value that is not a number or lies outside Minimum..Maximum (inclusive).
    /// </summary>
    public class NumericRangeValidationRule : ValidationRule
    {
        public NumericRangeValidationRule()
        {
            // Infinite bounds leave each side open until it is set.
            Minimum = double.NegativeInfinity;
            Maximum = double.PositiveInfinity;
        }

        public double Minimum { get; set; }

        public double Maximum { get; set; }

        public override ValidationResult Validate(object value, CultureInfo cultureInfo)
        {
            if (value == null)
                return ValidationResult.ValidResult;
            double number;
            string text = value as string;
            if (text != null)
            {
                if (text.Length == 0)
                    return ValidationResult.ValidResult;
                // Float with AllowThousands accepts signs, exponents and group separators, so in
                // en-US "1,234.5" parses to 1234.5.
                if (!double.TryParse(text, NumberStyles.Float | NumberStyles.AllowThousands, cultureInfo ?? CultureInfo.CurrentCulture, out number))
                    return new ValidationResult(false, string.Format("{0} is not a number.", text));
            }
            else if (value is IConvertible)
            {
                try
                {
                    number = Convert.ToDouble(value, cultureInfo ?? CultureInfo.CurrentCulture);
                }
                catch (Exception)
                {
                    return new ValidationResult(false, string.Format("{0} is not a number.", value));
                }
            }
            else
            {
                return new ValidationResult(false, string.Format("{0} is not a number.", value));
            }
            // Both ends are included: with Minimum 0 and Maximum 10, both 0 and 10 pass and 10.01
            // fails.
            if (number < Minimum || number > Maximum)
                return new ValidationResult(false, string.Format("Value must be between {0} and {1}.", Minimum, Maximum));
            return ValidationResult.ValidResult;
        }
    }
}
