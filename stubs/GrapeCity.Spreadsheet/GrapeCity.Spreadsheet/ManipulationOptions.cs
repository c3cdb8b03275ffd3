// Stands in for the spreadsheet engine, which cannot be had: only what the parts call.
using System;

namespace GrapeCity.Spreadsheet
{
    /// <summary>What a copy or paste carries.</summary>
    [Flags]
    public enum ManipulationOptions
    {
        None = 0,
        Value = 1,
        Formulas = 2,
        Formatting = 4,
        NumberFormat = 8,
        CellType = 16,
        All = Value | Formulas | Formatting | NumberFormat | CellType,
    }
}
