using System;

namespace GrapeCity.Wpf.SpreadSheet.Views.Spreadsheet
{
    /// <summary>
    /// What a viewport shows. Cell and Top are the cell-area kinds (CellTypes masks both); Top is the
    /// cell viewport that can also show the new data row.
    /// </summary>
    [Flags]
    internal enum ViewportType
    {
        Cell = 1,
        Top = 2,
        CellTypes = Cell | Top,
        ColumnHeader = 4,
        RowHeader = 8,
    }
}
