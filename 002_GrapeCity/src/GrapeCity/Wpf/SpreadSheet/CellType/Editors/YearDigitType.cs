namespace GrapeCity.Wpf.SpreadSheet.CellType.Editors
{
    /// <summary>
    /// Number of digits a year field shows.
    /// </summary>
    public enum YearDigitType
    {
        FourDigitYear,
        TwoDigitYear,
    }
}
