// Stands in for the spreadsheet engine, which cannot be had: only what the parts call.
using System.Globalization;
using System.Text;

namespace GrapeCity.Spreadsheet
{
    /// <summary>
    /// The number formats a workbook has without storing them: the built-in format ids of the
    /// file format, and the categories a number format list offers. Currency and date formats
    /// follow the culture given (the current culture when none is).
    /// </summary>
    public static class BuiltInNumberFormats
    {
        /// <summary>The built-in format of an id (0 to 49); General for an id that has none.</summary>
        public static NumberFormat GetBuiltInNumberFormat(int id, CultureInfo culture)
        {
            culture = culture ?? CultureInfo.CurrentCulture;
            string symbol = Quoted(culture.NumberFormat.CurrencySymbol);
            switch (id)
            {
                case 1: return new NumberFormat("0");
                case 2: return new NumberFormat("0.00");
                case 3: return new NumberFormat("#,##0");
                case 4: return new NumberFormat("#,##0.00");
                case 5: return new NumberFormat(symbol + "#,##0_);(" + symbol + "#,##0)");
                case 6: return new NumberFormat(symbol + "#,##0_);[Red](" + symbol + "#,##0)");
                case 7: return new NumberFormat(symbol + "#,##0.00_);(" + symbol + "#,##0.00)");
                case 8: return new NumberFormat(symbol + "#,##0.00_);[Red](" + symbol + "#,##0.00)");
                case 9: return new NumberFormat("0%");
                case 10: return new NumberFormat("0.00%");
                case 11: return new NumberFormat("0.00E+00");
                case 12: return new NumberFormat("# ?/?");
                case 13: return new NumberFormat("# ??/??");
                case 14: return new NumberFormat(DateCode(culture.DateTimeFormat.ShortDatePattern));
                case 15: return new NumberFormat("d-mmm-yy");
                case 16: return new NumberFormat("d-mmm");
                case 17: return new NumberFormat("mmm-yy");
                case 18: return new NumberFormat("h:mm AM/PM");
                case 19: return new NumberFormat("h:mm:ss AM/PM");
                case 20: return new NumberFormat("h:mm");
                case 21: return new NumberFormat("h:mm:ss");
                case 22: return new NumberFormat(DateCode(culture.DateTimeFormat.ShortDatePattern) + " h:mm");
                case 37: return new NumberFormat("#,##0 ;(#,##0)");
                case 38: return new NumberFormat("#,##0 ;[Red](#,##0)");
                case 39: return new NumberFormat("#,##0.00;(#,##0.00)");
                case 40: return new NumberFormat("#,##0.00;[Red](#,##0.00)");
                case 41: return new NumberFormat(Accounting(string.Empty, 0));
                case 42: return new NumberFormat(Accounting(symbol, 0));
                case 43: return new NumberFormat(Accounting(string.Empty, 2));
                case 44: return new NumberFormat(Accounting(symbol, 2));
                case 45: return new NumberFormat("mm:ss");
                case 46: return new NumberFormat("[h]:mm:ss");
                case 47: return new NumberFormat("mmss.0");
                case 48: return new NumberFormat("##0.0E+0");
                case 49: return new NumberFormat("@");
                default: return NumberFormat.General;
            }
        }

        /// <summary>The format of a category, with the given number of decimals where the category has decimals.</summary>
        public static NumberFormat GetPredefinedNumberFormat(PredefinedNumberFormats format, CultureInfo culture, int decimals)
        {
            culture = culture ?? CultureInfo.CurrentCulture;
            string fraction = decimals > 0 ? "." + new string('0', decimals) : string.Empty;
            string symbol = Quoted(culture.NumberFormat.CurrencySymbol);
            switch (format)
            {
                case PredefinedNumberFormats.Number:
                    return new NumberFormat("0" + fraction);
                case PredefinedNumberFormats.Currency:
                    return new NumberFormat(symbol + "#,##0" + fraction);
                case PredefinedNumberFormats.Accounting:
                    return new NumberFormat(Accounting(symbol, decimals));
                case PredefinedNumberFormats.ShortDate:
                    return new NumberFormat(DateCode(culture.DateTimeFormat.ShortDatePattern));
                case PredefinedNumberFormats.LongDate:
                    return new NumberFormat(DateCode(culture.DateTimeFormat.LongDatePattern));
                case PredefinedNumberFormats.Time:
                    return new NumberFormat(DateCode(culture.DateTimeFormat.LongTimePattern));
                case PredefinedNumberFormats.Percentage:
                    return new NumberFormat("0" + fraction + "%");
                case PredefinedNumberFormats.Fraction:
                    return new NumberFormat("# ?/?");
                case PredefinedNumberFormats.Scientific:
                    return new NumberFormat("0" + fraction + "E+00");
                case PredefinedNumberFormats.Text:
                    return new NumberFormat("@");
                default:
                    return NumberFormat.General;
            }
        }

        private static string Quoted(string text)
        {
            return "\"" + text + "\"";
        }

        /// <summary>The accounting layout: symbol at the left edge, negatives in brackets, zero as a dash.</summary>
        private static string Accounting(string symbol, int decimals)
        {
            string number = "#,##0" + (decimals > 0 ? "." + new string('0', decimals) : string.Empty);
            string dash = "\"-\"" + (decimals > 0 ? new string('?', decimals) : string.Empty);
            string lead = symbol.Length > 0 ? symbol + "* " : "* ";
            return "_(" + lead + number + "_);_(" + lead + "(" + number + ");_(" + lead + dash + "_);_(@_)";
        }

        /// <summary>
        /// A .NET date and time pattern as a format code: months and minutes are both m, hours
        /// with tt take AM/PM, and literal text is quoted.
        /// </summary>
        private static string DateCode(string pattern)
        {
            var code = new StringBuilder();
            for (int i = 0; i < pattern.Length; i++)
            {
                char c = pattern[i];
                switch (c)
                {
                    case 'M':
                        code.Append('m');
                        break;
                    case 'H':
                        code.Append('h');
                        break;
                    case 't':
                        while (i + 1 < pattern.Length && pattern[i + 1] == 't')
                        {
                            i++;
                        }
                        code.Append("AM/PM");
                        break;
                    case 'd':
                    case 'y':
                    case 'h':
                    case 'm':
                    case 's':
                    case ' ':
                    case '/':
                    case ':':
                    case '-':
                    case '.':
                    case ',':
                        code.Append(c);
                        break;
                    case '\'':
                        int end = pattern.IndexOf('\'', i + 1);
                        end = end < 0 ? pattern.Length : end;
                        code.Append('"').Append(pattern, i + 1, end - i - 1).Append('"');
                        i = end;
                        break;
                    default:
                        code.Append('"').Append(c).Append('"');
                        break;
                }
            }
            return code.ToString();
        }
    }
}
