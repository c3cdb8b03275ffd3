// Stands in for the spreadsheet engine (GrapeCity.Spreadsheet), which cannot be had: only what the parts call.
using System;

namespace GrapeCity.Spreadsheet
{
    [Flags]
    public enum ManipulationOptions
    {
        None = 0,
        Values = 1,
        Formulas = 2,
        Formats = 4,
        All = Values | Formulas | Formats,
    }
}
