// Stands in for the spreadsheet engine, which cannot be had: only what the parts call.
using System;

namespace GrapeCity.Spreadsheet
{
    public enum ColorType
    {
        Auto,
        RGB,
        Indexed,
        Theme,
        ThemeColor = Theme,
        Known,
    }
}
