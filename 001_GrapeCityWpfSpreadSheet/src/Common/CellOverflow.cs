namespace GrapeCity.Wpf.SpreadSheet.Common
{
    /// <summary>
    /// How cell text that is wider than its cell is shown.
    /// </summary>
    internal enum CellOverflow
    {
        /// <summary>Cut at the cell's edges.</summary>
        Clip,
        /// <summary>Runs into the empty neighbouring cells, cut at the end of that span.</summary>
        Overflow,
        /// <summary>Not cut at all.</summary>
        TopMost,
    }
}
