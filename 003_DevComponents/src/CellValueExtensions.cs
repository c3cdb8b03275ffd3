/*
 * Converts between raw cell text and typed values. Text that parses as a date becomes a DateTime,
 * and a string written in the ="..." form is unwrapped. GetValueDescription produces that same
 * ="..." form.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using GrapeCity.Wpf.SpreadSheet;

internal static class CellValueExtensions
{
    internal static object ParseCellValue(this BelnoRex spread, string text)
    {
        DateTime date;
        if (DateTime.TryParse(text, out date))
        {
            return date;
        }
        // Example: ="abc" loses its first two characters and its trailing quotes, giving abc.
        // TrimEnd removes every trailing quote, not just one. The text must not be null, because
        // StartsWith is called on it.
        if (text.StartsWith("=\""))
        {
            return text.Substring(2).TrimEnd('"');
        }
        return text;
    }

    internal static string FormatForFormula(object value)
    {
        if (value == null)
        {
            return string.Empty;
        }
        if (value is string)
        {
            return "\"" + value.ToString() + "\"";
        }
        return value.ToString();
    }

    /// <summary>
    /// Inverse of the string branch in ParseCellValue: abc becomes ="abc", which ParseCellValue
    /// turns back into abc.
    /// </summary>
    internal static string GetValueDescription(object value)
    {
        if (value == null)
        {
            return string.Empty;
        }
        if (value is string)
        {
            return "=\"" + value.ToString() + "\"";
        }
        return value.ToString();
    }

    internal static object GetTextBoxValue(this TextBox textBox, ValueKinds kinds = ValueKinds.All)
    {
        BelnoRex spread = AppServices.Services.SpreadContext.GetValue<SpreadService>().Spread;
        if (textBox.Text == null)
        {
            return null;
        }
        return textBox.Text;
    }

    /// <summary>
    /// Bit flags meant to be combined; All is 31, the sum of the five single flags.
    /// </summary>
    [Flags]
    public enum ValueKinds
    {
        None = 0,
        Cell = 1,
        CellRange = 2,
        Formula = 4,
        Name = 8,
        Constant = 16,
        All = 31,
    }
}
