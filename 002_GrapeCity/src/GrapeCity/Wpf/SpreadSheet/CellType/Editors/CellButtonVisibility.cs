namespace GrapeCity.Wpf.SpreadSheet.CellType.Editors
{
    /// <summary>
    /// When a cell shows its button.
    /// </summary>
    public enum CellButtonVisibility
    {
        NotShow,
        Visible,
    }
}
