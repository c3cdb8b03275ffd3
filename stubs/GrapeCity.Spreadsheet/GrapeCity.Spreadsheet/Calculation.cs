// Stands in for the spreadsheet engine, which cannot be had: only what the parts call.
using System;

namespace GrapeCity.Spreadsheet
{
    public enum Calculation
    {
        Automatic,
        Manual,
    }
}
