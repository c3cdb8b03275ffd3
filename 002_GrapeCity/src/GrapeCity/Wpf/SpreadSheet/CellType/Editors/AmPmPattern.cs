namespace GrapeCity.Wpf.SpreadSheet.CellType.Editors
{
    public enum AmPmPattern
    {
        /// <summary>
        /// The first character of the designator ("t").
        /// </summary>
        AbbreviatedAmPmDesignator,
        /// <summary>
        /// The whole designator ("tt").
        /// </summary>
        AmPmDesignator,
    }
}
