// Stands in for the spreadsheet engine, which can't be had: only the members the parts use.
using System;

namespace GrapeCity.Spreadsheet.Drawing
{
    /// <summary>Which sides of a shape the user may drag to resize it.</summary>
    [Flags]
    public enum Sizing
    {
        None = 0,
        CanMoveWidth = 1,
        CanMoveHeight = 2
    }
}
