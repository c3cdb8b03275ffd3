using GrapeCity.Spreadsheet;

namespace GrapeCity.Wpf.SpreadSheet.CellType
{
    /// <summary>
    /// Gives the number format code a file keeps for a cell whose cell type formats its values
    /// itself.
    /// </summary>
    internal static class FormatCodeBuilder
    {
        /// <summary>
        /// "General" for a formatter that shows values as General does; otherwise the text format
        /// "@", since such a cell type shows text it makes itself, which no number format code
        /// can describe.
        /// </summary>
        internal static string GetFormatCode(IFormatter formatter)
        {
            if (formatter.IsGeneral())
            {
                return "General";
            }
            return "@";
        }
    }
}
