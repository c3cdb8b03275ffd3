// Stands in for the spreadsheet engine, which can't be had: only the members the parts use.
using System;

namespace GrapeCity.Spreadsheet.Drawing
{
    /// <summary>Which way shape text runs.</summary>
    public enum TextOrientation
    {
        Horizontal,
        Vertical
    }
}
