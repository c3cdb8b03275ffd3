// Stands in for the spreadsheet engine, which can't be had: only the members the parts use.
using System;

namespace GrapeCity.Spreadsheet.Drawing
{
    /// <summary>
    /// What happened to a drawing object: selected or unselected (the sheet itself is unchanged),
    /// added, removed, resized, resized keeping its proportions, moved, or its content changed.
    /// </summary>
    public enum ShapeChangeType
    {
        Select,
        Insert,
        Delete,
        Resize,
        KeepRatio,
        Move,
        Change
    }
}
