// Stands in for the spreadsheet engine, which can't be had: only the members the parts use.
using System;

namespace GrapeCity.Spreadsheet.Drawing
{
    /// <summary>A preset shape, such as the callout a data label can be drawn in.</summary>
    public enum AutoShapeType
    {
        None,
        RoundedRectangularCallout
    }
}
