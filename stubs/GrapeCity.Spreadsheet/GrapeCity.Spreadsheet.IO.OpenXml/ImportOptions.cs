// Stands in for the spreadsheet engine, which cannot be had: only what the parts call.
using System;

namespace GrapeCity.Spreadsheet.IO.OpenXml
{
    [Flags]
    public enum ImportOptions
    {
        None = 0,
        Default = None,
        UseInfinityFormula = 1,
    }
}
