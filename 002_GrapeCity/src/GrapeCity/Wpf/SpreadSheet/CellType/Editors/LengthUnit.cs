namespace GrapeCity.Wpf.SpreadSheet.CellType.Editors
{
    /// <summary>
    /// How a text length is counted: in characters, or in bytes where a full-width character
    /// counts two.
    /// </summary>
    public enum LengthUnit
    {
        Char,
        Byte,
    }
}
