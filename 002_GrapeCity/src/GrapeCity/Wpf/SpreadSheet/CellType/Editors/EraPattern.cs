namespace GrapeCity.Wpf.SpreadSheet.CellType.Editors
{
    public enum EraPattern
    {
        /// <summary>
        /// The era's Latin letter ("g"), for example H.
        /// </summary>
        Symbol,
        /// <summary>
        /// The era's one-character name ("gg").
        /// </summary>
        AbbreviatedEraName,
        /// <summary>
        /// The era's full name ("ggg").
        /// </summary>
        EraName,
    }
}
