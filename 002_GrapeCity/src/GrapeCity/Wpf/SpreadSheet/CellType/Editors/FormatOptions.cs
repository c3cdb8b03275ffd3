namespace GrapeCity.Wpf.SpreadSheet.CellType.Editors
{
    /// <summary>
    /// Options for formatting a value.
    /// </summary>
    [System.Flags]
    public enum FormatOptions
    {
        None = 0,
        ForConvertToText = 0x01,
    }
}
