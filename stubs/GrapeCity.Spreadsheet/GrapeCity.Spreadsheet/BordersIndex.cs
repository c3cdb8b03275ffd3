// Stands in for the spreadsheet engine, which cannot be had: only what the parts call.
using System;

namespace GrapeCity.Spreadsheet
{
    public enum BordersIndex
    {
        DiagonalDown = 5,
        DiagonalUp = 6,
        EdgeLeft = 7,
        EdgeTop = 8,
        EdgeBottom = 9,
        EdgeRight = 10,
        InsideVertical = 11,
        InsideHorizontal = 12,
    }
}
