namespace GrapeCity.Wpf.SpreadSheet.CellType.Editors
{
    /// <summary>
    /// When an editor shows one of its buttons (spin, drop-down).
    /// </summary>
    public enum ButtonVisibility
    {
        NotShown,
        ShowAlways,
    }
}
