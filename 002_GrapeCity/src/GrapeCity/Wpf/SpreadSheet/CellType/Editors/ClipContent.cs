namespace GrapeCity.Wpf.SpreadSheet.CellType.Editors
{
    /// <summary>
    /// What copying from a mask takes.
    /// </summary>
    public enum ClipContent
    {
        ExcludeLiterals,
        IncludeLiterals,
    }
}
