namespace GrapeCity.Wpf.SpreadSheet.CellType.Editors
{
    /// <summary>
    /// Segment taking free text.
    /// </summary>
    internal interface ISegment2
    {
    }
}
