namespace GrapeCity.Wpf.SpreadSheet.CellType.Editors
{
    /// <summary>
    /// How line breaks in pasted text are handled.
    /// </summary>
    public enum CrLfMode
    {
        NoControl,
        Filter,
        Cut,
    }
}
