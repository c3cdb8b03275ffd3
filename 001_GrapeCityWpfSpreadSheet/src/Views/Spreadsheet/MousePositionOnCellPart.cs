namespace GrapeCity.Wpf.SpreadSheet.Views.Spreadsheet
{
    /// <summary>
    /// The quarter of a cell the mouse is over; it decides which way a dragged range grows.
    /// </summary>
    internal enum MousePositionOnCellPart
    {
        TopLeft,
        TopRight,
        BottomLeft,
        BottomRight,
    }
}
