// Stands in for the spreadsheet engine, which can't be had: only the members the parts use.
using System;

namespace GrapeCity.Spreadsheet.UI
{
    /// <summary>What a change touched, and so what the view has to redraw; values combine.</summary>
    [Flags]
    public enum ActionCategory
    {
        None = 0,
        Unspecified = 1,
        Data = 2,
        Layout = 4,
        Selection = 8,
        ActiveCell = 16,
        Clipboard = 32,
        Theme = 64,
        CommandActions = 128,
        InvalidateRows = 256,
        InvalidateColumns = 512,
        InvalidateSelections = 1024,
        InvalidateFormula = 2048,
        InvalidateFormulaBar = 4096,
        InvalidateTabstrip = 8192,
        InvalidateLayout = 16384,
        InvalidRenderCellValues = 32768,
        InvalidateOnlyRenderValues = 65536,
        InvalidateAll = 131072
    }
}
