// Stands in for the spreadsheet engine, which can't be had: only the members the parts use.
using System;

namespace GrapeCity.Spreadsheet.Charts
{
    /// <summary>A side of a chart that an element (such as the legend) is put on.</summary>
    public enum Position
    {
        Right,
        Left,
        Top,
        Bottom
    }
}
