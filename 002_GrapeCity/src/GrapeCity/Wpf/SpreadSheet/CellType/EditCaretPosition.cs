namespace GrapeCity.Wpf.SpreadSheet.CellType
{
    /// <summary>
    /// Where the caret goes when editing starts.
    /// </summary>
    public enum EditCaretPosition
    {
        Default,
        SelectAll,
        End,
        MouseLocation,
    }
}
