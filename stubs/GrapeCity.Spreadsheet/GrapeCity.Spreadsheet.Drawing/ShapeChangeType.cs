// Stands in for the spreadsheet engine, which can't be had: only the members the parts use.
using System;

namespace GrapeCity.Spreadsheet.Drawing
{
    /// <summary>What happened to a drawing object: added, removed, resized, or resized keeping its proportions.</summary>
    public enum ShapeChangeType
    {
        Insert,
        Delete,
        Resize,
        KeepRatio
    }
}
