// Stands in for the spreadsheet engine, which can't be had: only the members the parts use.
using System;

namespace GrapeCity.Spreadsheet.Charts
{
    /// <summary>Whether a series or axis belongs to the main axes or the second set.</summary>
    public enum AxisGroup
    {
        Primary,
        Secondary
    }
}
