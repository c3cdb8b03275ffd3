// Stands in for the spreadsheet engine, which cannot be had: only what the parts call.
using ClosedXML.Excel;

namespace GrapeCity.Spreadsheet
{
    /// <summary>How a validation rule compares a value with its one or two values (ClosedXML's values).</summary>
    public enum DataValidationOperator
    {
        Between = XLOperator.Between,
        NotBetween = XLOperator.NotBetween,
        EqualTo = XLOperator.EqualTo,
        NotEqualTo = XLOperator.NotEqualTo,
        GreaterThan = XLOperator.GreaterThan,
        LessThan = XLOperator.LessThan,
        GreaterThanOrEqualTo = XLOperator.EqualOrGreaterThan,
        LessThanOrEqualTo = XLOperator.EqualOrLessThan,
    }
}
