// Stands in for the spreadsheet engine, which can't be had: only the members the parts use.
using System;

namespace GrapeCity.Drawing
{
    /// <summary>The end of a line.</summary>
    public enum ArrowheadStyle
    {
        None,
        Arrow,
        Stealth,
        Diamond,
        Oval,
        Open
    }
}
