// Stands in for the spreadsheet engine, which cannot be had: only what the parts call.
namespace GrapeCity.Spreadsheet
{
    public enum WorksheetSubType
    {
        None,
        RowHeader,
        ColumnHeader,
        ColumnFooter,
    }
}
