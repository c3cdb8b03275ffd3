namespace GrapeCity.Wpf.SpreadSheet.CellType.Editors
{
    /// <summary>
    /// When a mask shows its literal characters.
    /// </summary>
    public enum ShowLiterals
    {
        Always,
        None,
    }
}
