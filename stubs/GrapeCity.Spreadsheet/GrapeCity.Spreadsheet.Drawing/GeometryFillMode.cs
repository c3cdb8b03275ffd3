// Stands in for the spreadsheet engine, which can't be had: only the members the parts use.
using System;

namespace GrapeCity.Spreadsheet.Drawing
{
    /// <summary>How a path of a shape's geometry is filled: as the shape fill (None), not at all, or darkened slightly.</summary>
    public enum GeometryFillMode
    {
        None,
        NoFill,
        Darkenslinghtly
    }
}
