namespace GrapeCity.Wpf.SpreadSheet.CellType.Editors
{
    /// <summary>
    /// What is selected when the editor gets the focus.
    /// </summary>
    public enum HighlightText
    {
        None,
        Field,
        All,
    }
}
