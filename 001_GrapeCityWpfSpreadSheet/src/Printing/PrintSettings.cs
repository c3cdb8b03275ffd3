using GrapeCity.Spreadsheet;

namespace GrapeCity.Wpf.SpreadSheet.Printing
{
    /// <summary>
    /// What to print of a sheet: the cells (all used cells when no area is given) and the pages
    /// (1-based, inclusive; -1 for no limit).
    /// </summary>
    public class PrintSettings
    {
        public PrintSettings()
        {
            PrintArea = Reference.Empty;
            FromPage = -1;
            ToPage = -1;
        }

        /// <summary>
        /// The cells to print; an empty reference prints the sheet's print area, or its used
        /// cells when it has none.
        /// </summary>
        public Reference PrintArea { get; set; }

        public int FromPage { get; set; }

        public int ToPage { get; set; }

        /// <summary>
        /// Whether a page (1-based) is among those asked for.
        /// </summary>
        internal bool IncludesPage(int page)
        {
            return (FromPage <= 0 || page >= FromPage) && (ToPage <= 0 || page <= ToPage);
        }
    }
}
