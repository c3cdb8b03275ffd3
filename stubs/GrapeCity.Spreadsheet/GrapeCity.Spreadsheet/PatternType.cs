// Stands in for the spreadsheet engine, which cannot be had: only what the parts call.
using System;

namespace GrapeCity.Spreadsheet
{
    public enum PatternType
    {
        None,
        Solid,
        Gray50,
        Gray75,
        Gray25,
        Gray125,
        Gray8,
    }
}
