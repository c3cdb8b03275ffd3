// Stands in for the spreadsheet engine, which can't be had: only the members the parts use.
using System;

namespace GrapeCity.Spreadsheet.Drawing
{
    /// <summary>Whether the user may drag a shape to another place; None and NoMove both forbid it.</summary>
    public enum Moving
    {
        None = 0,
        NoMove = None,
        Move = 1
    }
}
