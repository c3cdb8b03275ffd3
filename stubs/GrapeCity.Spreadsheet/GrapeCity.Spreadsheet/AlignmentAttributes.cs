// Stands in for the spreadsheet engine, which cannot be had: only what the parts call.
using System;

namespace GrapeCity.Spreadsheet
{
    [Flags]
    public enum AlignmentAttributes
    {
        None = 0,
        HorizontalAlignment = 1,
        VerticalAlignment = 2,
        Orientation = 4,
        WrapText = 8,
        ShrinkToFit = 16,
        Indent = 32,
    }
}
