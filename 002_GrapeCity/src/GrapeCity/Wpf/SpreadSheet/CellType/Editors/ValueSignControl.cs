namespace GrapeCity.Wpf.SpreadSheet.CellType.Editors
{
    /// <summary>
    /// Which sign a number editor allows.
    /// </summary>
    public enum ValueSignControl
    {
        Default,
        Positive,
        Negative,
    }
}
