namespace GrapeCity.Wpf.SpreadSheet.CellType.Editors
{
    /// <summary>
    /// Insert or overwrite typing.
    /// </summary>
    public enum EditMode
    {
        Insert,
        Overwrite,
        FixedInsert,
        FixedOverwrite,
    }
}
