namespace GrapeCity.Wpf.SpreadSheet.Views.Spreadsheet
{
    /// <summary>
    /// The cursors the spreadsheet shows; SpreadCursors maps each one to a cursor.
    /// </summary>
    internal enum SpreadCursorType
    {
        Default,
        ExcelSelection,
        Move,
        Moving,
        Duplicate,
        DuplicateRange,
        HResize,
        VResize,
        HShowResize,
        VShowResize,
        SelectColumn,
        SelectRow,
        HandGesture,
    }
}
