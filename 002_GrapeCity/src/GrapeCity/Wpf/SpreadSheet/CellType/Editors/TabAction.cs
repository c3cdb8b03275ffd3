namespace GrapeCity.Wpf.SpreadSheet.CellType.Editors
{
    /// <summary>
    /// Where the Tab key moves the caret in a mask: to the next control, or to the next field
    /// first (and to the next control after the last field).
    /// </summary>
    public enum TabAction
    {
        Control,
        Field,
    }
}
