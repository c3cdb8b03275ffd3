namespace GrapeCity.Wpf.SpreadSheet.CellType.Editors
{
    /// <summary>
    /// Display state of a character box.
    /// </summary>
    [System.Flags]
    public enum CharBoxState
    {
        Normal = 0,
        Selected = 0x01,
        _eyy = Selected,
    }
}
