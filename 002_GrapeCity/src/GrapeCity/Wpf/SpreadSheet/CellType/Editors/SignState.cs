namespace GrapeCity.Wpf.SpreadSheet.CellType.Editors
{
    /// <summary>
    /// Sign of a number value; None for zero or no value.
    /// </summary>
    public enum SignState
    {
        None,
        Positive,
        Negative,
    }
}
