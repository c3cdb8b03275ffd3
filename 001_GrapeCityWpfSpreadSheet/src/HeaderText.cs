using System.Text;

namespace GrapeCity.Wpf.SpreadSheet
{
    /// <summary>
    /// Small text rules of the control's headers.
    /// </summary>
    internal static partial class HeaderText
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
    }
}
