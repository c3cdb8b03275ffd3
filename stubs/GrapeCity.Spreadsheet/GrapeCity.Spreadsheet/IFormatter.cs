// Stands in for the spreadsheet engine, which cannot be had: only what the parts call.
using System;
using System.Globalization;

namespace GrapeCity.Spreadsheet
{
    /// <summary>Formats values by a number format and tells what the format holds.</summary>
    public partial interface IFormatter
    {
        string FormatCode { get; }

        CultureInfo Culture { get; }

        int SectionCount { get; }

        FormatResult Format(object value, FormatOptions options);

        FormatResult Format(double value, FormatOptions options);

        FormatResult Format(string value, FormatOptions options);

        FormatResult Format(bool value, FormatOptions options);

        FormatResult Format(DateTime value, FormatOptions options);

        FormatResult Format(TimeSpan value, FormatOptions options);

        bool Parse(string text, NumberFormatConvertMode mode);

        object ParseText(string text);

        bool IsGeneral();

        bool IsDateGeneral();

        bool IsExportCustomizable();

        bool IsFormattedAsNumeric(double value);

        bool IsFormattedAsText(double value);

        bool IsFormattedAsText(object value);

        bool IsFormattedColorForNegativeValues();

        bool IsFormattedWithParenthesesForPositiveValues();

        bool IsFormattedWithDBNum();

        bool ContainsCurrencyFormat(int sectionIndex);

        bool ContainsDateFormat();

        bool ContainsDateTimeFormat();

        bool ContainsTimeFormat();

        bool ContainsFraction();

        bool ContainsGroupSeparator(int sectionIndex);

        bool ContainsNumberFormat(int sectionIndex);

        bool ContainsPercentage(int sectionIndex);

        bool ContainsScientificFormat(int sectionIndex);

        int GetDecimalPartLength(int sectionIndex);
    }
}
