using System;

namespace GrapeCity.Wpf.SpreadSheet.Views.Spreadsheet
{
    /// <summary>
    /// What a viewport shows. Cell, the sheet's cells, is the default (0). The headers are
    /// sub-sheets of their own cells; CellTypes masks both header kinds. Top is the cell viewport
    /// that can also show the new data row.
    /// </summary>
    [Flags]
    internal enum ViewportType
    {
        Cell = 0,
        ColumnHeader = 1,
        RowHeader = 2,
        CellTypes = ColumnHeader | RowHeader,
        Top = 4,
    }
}
