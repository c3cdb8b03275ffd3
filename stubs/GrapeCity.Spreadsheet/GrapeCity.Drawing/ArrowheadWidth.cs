// Stands in for the spreadsheet engine, which can't be had: only the members the parts use.
using System;

namespace GrapeCity.Drawing
{
    /// <summary>How wide a line end is, against the line width.</summary>
    public enum ArrowheadWidth
    {
        Narrow,
        Medium,
        Wide
    }
}
