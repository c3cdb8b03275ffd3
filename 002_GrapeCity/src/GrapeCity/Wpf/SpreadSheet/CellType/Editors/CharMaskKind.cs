namespace GrapeCity.Wpf.SpreadSheet.CellType.Editors
{
    /// <summary>
    /// Which side of a character box a position resolves to.
    /// </summary>
    public enum CharMaskKind
    {
        Left,
        Right,
        _ib = Left,
        _ia = Right,
    }
}
