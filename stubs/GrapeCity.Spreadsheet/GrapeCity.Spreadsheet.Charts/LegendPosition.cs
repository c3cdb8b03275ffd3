// Stands in for the spreadsheet engine, which can't be had: only the members the parts use.
using System;

namespace GrapeCity.Spreadsheet.Charts
{
    /// <summary>Where a chart's legend stands.</summary>
    public enum LegendPosition
    {
        Right,
        Left,
        Top,
        Bottom
    }
}
