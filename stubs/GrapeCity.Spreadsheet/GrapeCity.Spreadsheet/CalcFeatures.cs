// Stands in for the spreadsheet engine, which cannot be had: only what the parts call.
using System;

namespace GrapeCity.Spreadsheet
{
    [Flags]
    public enum CalcFeatures
    {
        None = 0,
        IterativeCalculation = 1,
        DynamicArray = 2,
    }
}
