// Stands in for the spreadsheet engine, which cannot be had: only what the parts call.
using ClosedXML.Excel;

namespace GrapeCity.Spreadsheet
{
    /// <summary>What a validation rule allows in its cells (the values are ClosedXML's, which keeps the rules).</summary>
    public enum DataValidationType
    {
        AnyValue = XLAllowedValues.AnyValue,
        WholeNumber = XLAllowedValues.WholeNumber,
        Decimal = XLAllowedValues.Decimal,
        List = XLAllowedValues.List,
        Date = XLAllowedValues.Date,
        Time = XLAllowedValues.Time,
        TextLength = XLAllowedValues.TextLength,
        Custom = XLAllowedValues.Custom,
    }
}
