// Stands in for the spreadsheet engine, which cannot be had: only what the parts call.

namespace GrapeCity.Spreadsheet
{
    /// <summary>
    /// One cell's place on a sheet, zero-based.
    /// </summary>
    public struct CellCoordinate
    {
    }
}
