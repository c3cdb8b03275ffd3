// Stands in for the spreadsheet engine, which can't be had: only the members the parts use.
using System;

namespace GrapeCity.Spreadsheet.Commands
{
    /// <summary>A table option a table command shows or hides.</summary>
    public enum TableActions
    {
        ToggleHeaderRow,
        ToggleTotalRow,
        ToggleBandedRows,
        ToggleBandedColumns,
        ToggleFirstColumn,
        ToggleLastColumn,
        ToggleFilterButton
    }
}
