namespace GrapeCity.Wpf.SpreadSheet.CellType.Editors
{
    /// <summary>
    /// How a month is written.
    /// </summary>
    public enum MonthPattern
    {
        Number,
        AbbreviatedMonthName,
        MonthName,
    }
}
