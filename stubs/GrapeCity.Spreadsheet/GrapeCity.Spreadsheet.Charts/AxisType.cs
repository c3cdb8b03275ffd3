// Stands in for the spreadsheet engine, which can't be had: only the members the parts use.
using System;

namespace GrapeCity.Spreadsheet.Charts
{
    /// <summary>Which axis of a chart.</summary>
    public enum AxisType
    {
        Category,
        Value,
        Series,

        /// <summary>The depth axis of a 3-D chart, which is its series axis: the parts name it both ways.</summary>
        Depth = Series
    }
}
