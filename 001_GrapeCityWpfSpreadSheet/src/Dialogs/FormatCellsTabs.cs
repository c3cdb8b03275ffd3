namespace GrapeCity.Wpf.SpreadSheet.Dialogs
{
    /// <summary>
    /// The tabs of the Format Cells dialog, valued by their position in it. The Number, Alignment,
    /// Font and Border tabs also go by a name ending in "Tab".
    /// </summary>
    public enum FormatCellsTabs
    {
        Number = 0,
        Alignment = 1,
        Font = 2,
        Border = 3,
        Fill = 4,
        Protection = 5,
        NumberTab = Number,
        AlignmentTab = Alignment,
        FontTab = Font,
        BorderTab = Border,
    }
}
