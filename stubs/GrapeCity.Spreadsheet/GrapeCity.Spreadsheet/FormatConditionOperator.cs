// Stands in for the spreadsheet engine, which cannot be had: only what the parts call.
namespace GrapeCity.Spreadsheet
{
    /// <summary>How a cell-value rule compares the cell with its one or two values.</summary>
    public enum FormatConditionOperator
    {
        Between,
        EqualTo,
        GreaterThan,
        GreaterThanOrEqualTo,
        LessThan,
    }
}
