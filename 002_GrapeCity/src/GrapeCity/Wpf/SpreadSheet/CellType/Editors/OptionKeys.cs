namespace GrapeCity.Wpf.SpreadSheet.CellType.Editors
{
    /// <summary>
    /// Option change flags.
    /// </summary>
    [System.Flags]
    public enum OptionKeys
    {
        None = 0,
        UpdateFlag = 0x01,
    }
}
