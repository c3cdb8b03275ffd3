using GrapeCity.Spreadsheet;

namespace GrapeCity.Wpf.SpreadSheet
{
    internal static partial class HeaderText
    {
        /// <summary>
        /// The title of a filtered column in the filter menu: the text of its header cell, or
        /// "Column " and its letters when the header shows nothing.
        /// </summary>
        internal static string GetColumnFilterTitle(Worksheet worksheet, int column, CellData headerCellData)
        {
            string text = headerCellData?.Value?.ToString();
            if (!string.IsNullOrEmpty(text))
            {
                return text;
            }
            return "Column " + IndexToLetter(column + 1);
        }
    }
}
