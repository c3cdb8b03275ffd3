using System.Globalization;
using System.Text;

namespace GrapeCity.Wpf.SpreadSheet.CellType.Editors
{
    /// <summary>
    /// The general number formats a display field can show a value in.
    /// </summary>
    public enum DecimalGeneralFormat
    {
        /// <summary>
        /// The general format with each digit written as a kanji numeral (〇一二三四五六七八九).
        /// </summary>
        DBNum1_G,
    }

    /// <summary>
    /// Writes a number in a general format.
    /// </summary>
    internal static class DecimalFormatter
    {
        private const string KanjiDigits = "〇一二三四五六七八九";

        /// <summary>
        /// The value in general form (no trailing fraction zeros) with the culture's minus sign
        /// and the given decimal separator, its digits written as the format says.
        /// </summary>
        public static string Format(decimal value, DecimalGeneralFormat format, CultureInfo culture, string decimalSeparator)
        {
            string general = (value / 1.0000000000000000000000000000m).ToString(CultureInfo.InvariantCulture);
            StringBuilder builder = new StringBuilder(general.Length);
            foreach (char c in general)
            {
                if (c >= '0' && c <= '9')
                {
                    builder.Append(KanjiDigits[c - '0']);
                }
                else if (c == '.')
                {
                    builder.Append(decimalSeparator);
                }
                else if (c == '-')
                {
                    builder.Append(culture.NumberFormat.NegativeSign);
                }
                else
                {
                    builder.Append(c);
                }
            }
            return builder.ToString();
        }
    }
}
