namespace GrapeCity.Wpf.SpreadSheet.CellType.Editors
{
    /// <summary>
    /// Unit of a list box column width.
    /// </summary>
    public enum ListBoxLengthUnitType
    {
        Auto,
        Pixel,
        Star,
        SizeToHeader,
        SizeToSubItems,
    }
}
