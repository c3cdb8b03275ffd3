// Stands in for the spreadsheet engine, which can't be had: only the members the parts use.
using System;

namespace GrapeCity.Spreadsheet.Drawing
{
    /// <summary>Where a shape's text sits vertically.</summary>
    public enum VerticalAnchor
    {
        Top,
        Middle,
        Bottom
    }
}
