namespace GrapeCity.Wpf.SpreadSheet.CellType
{
    /// <summary>
    /// Who handles the arrow keys while a cell is edited.
    /// </summary>
    public enum ProcessNavigationKeys
    {
        None,
        Editor,
    }
}
