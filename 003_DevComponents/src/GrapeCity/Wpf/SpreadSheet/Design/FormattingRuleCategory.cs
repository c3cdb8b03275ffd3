namespace GrapeCity.Wpf.SpreadSheet.Design
{
    /// <summary>
    /// Identifies the categories of conditional formatting rules.
    /// </summary>
    internal enum FormattingRuleCategory
    {
        /// <summary>
        /// Values count from zero in declaration order; reordering members changes their numbers.
        /// </summary>
        BasedOnCellValue,
        CellValueContains,
        TopBottom,
        Average,
        Duplicate,
        Formula
    }
}
