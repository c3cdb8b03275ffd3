// Stands in for the spreadsheet engine, which can't be had: only the members the parts use.
using System;

namespace GrapeCity.Spreadsheet.Printing
{
    /// <summary>Page orientation.</summary>
    public enum PageOrientation
    {
        Portrait = 1,
        Landscape = 2,
    }
}
