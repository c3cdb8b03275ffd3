// Stands in for the spreadsheet engine, which cannot be had: only what the parts call.
using System;

namespace GrapeCity.Spreadsheet
{
    [Flags]
    public enum CellRenderOptions
    {
        None = 0,
        IgnoreConditionalFormats = 1,
    }
}
