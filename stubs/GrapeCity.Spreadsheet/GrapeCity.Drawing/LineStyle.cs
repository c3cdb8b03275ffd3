// Stands in for the spreadsheet engine, which can't be had: only the members the parts use.
using System;

namespace GrapeCity.Drawing
{
    /// <summary>How many strokes a line is drawn with, and their weights.</summary>
    public enum LineStyle
    {
        Solid,
        Double,
        ThickThin,
        ThinThick,
    }
}
