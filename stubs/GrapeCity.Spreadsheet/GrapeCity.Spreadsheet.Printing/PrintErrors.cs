// Stands in for the spreadsheet engine, which can't be had: only the members the parts use.
using System;

namespace GrapeCity.Spreadsheet.Printing
{
    /// <summary>How error values are printed.</summary>
    public enum PrintErrors
    {
        Displayed,
        Blank,
        Dash,
        NA
    }
}
