// Stands in for the spreadsheet engine, which cannot be had: only what the parts call.
using System;

namespace GrapeCity.Spreadsheet.IO.OpenXml
{
    [Flags]
    public enum ExportOptions
    {
        KeepLastSelection = 1,
        FIT_CHARTS_SIZE = 2,
    }
}
