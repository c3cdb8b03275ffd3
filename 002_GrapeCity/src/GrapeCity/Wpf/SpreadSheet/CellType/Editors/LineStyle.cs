namespace GrapeCity.Wpf.SpreadSheet.CellType.Editors
{
    /// <summary>
    /// Style of a grid or border line.
    /// </summary>
    public enum LineStyle
    {
        None,
        Single,
        Thick,
        Double,
        Dotted,
        Dashed,
        DashDot,
        DashDotDot,
        Hair,
        Inset,
        Raised,
    }
}
