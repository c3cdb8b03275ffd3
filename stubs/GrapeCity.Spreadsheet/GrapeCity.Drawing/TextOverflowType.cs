// Stands in for the spreadsheet engine, which can't be had: only the members the parts use.
using System;

namespace GrapeCity.Drawing
{
    /// <summary>Whether text that does not fit a shape's text box runs over it or is cut off.</summary>
    public enum TextOverflowType
    {
        Overflow,
        Clip
    }
}
