namespace GrapeCity.Wpf.SpreadSheet.Views.Spreadsheet
{
    /// <summary>
    /// What part of a table a drag moves: nothing table-specific, table rows, or table columns.
    /// </summary>
    internal enum TableSelection
    {
        None,
        Row,
        Column,
    }
}
