using System.Text;
using GrapeCity.Spreadsheet;

namespace GrapeCity.Wpf.SpreadSheet
{
    /// <summary>
    /// Small text rules of the control's headers.
    /// </summary>
    internal static class SuperHelper
    {
        /// <summary>
        /// The column letters of a 1-based column number: 1 gives "A", 26 "Z", 27 "AA", 16384
        /// "XFD". Numbers below 1 give an empty string.
        /// </summary>
        internal static string IndexToLetter(int index)
        {
            var letters = new StringBuilder();
            while (index > 0)
            {
                int digit = (index - 1) % 26;
                letters.Insert(0, (char)('A' + digit));
                index = (index - 1) / 26;
            }
            return letters.ToString();
        }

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
