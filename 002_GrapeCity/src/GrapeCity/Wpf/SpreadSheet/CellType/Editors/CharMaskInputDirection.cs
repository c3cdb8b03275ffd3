namespace GrapeCity.Wpf.SpreadSheet.CellType.Editors
{
    /// <summary>
    /// Direction characters are filled into a character mask.
    /// </summary>
    public enum CharMaskInputDirection
    {
        Default,
        LeftToRight,
        RightToLeft,
    }
}
