namespace GrapeCity.Wpf.SpreadSheet.CellType.Editors
{
    /// <summary>
    /// The corner of the drop-down panel a resize grip sits at; it tells which way a drag grows
    /// the panel.
    /// </summary>
    internal enum GripLocation
    {
        BottomRight,
        BottomLeft,
        TopLeft,
        TopRight
    }
}
