// Stands in for the spreadsheet engine, which can't be had: only the members the parts use.
using System;

namespace GrapeCity.Spreadsheet.Charts
{
    /// <summary>Whether a chart takes its series from the rows or the columns of its source; Undefined lets the chart choose.</summary>
    public enum RowCol
    {
        Undefined,
        Row,
        Column
    }
}
