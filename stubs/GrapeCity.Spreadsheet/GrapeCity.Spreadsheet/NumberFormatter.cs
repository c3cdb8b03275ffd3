// Stands in for the spreadsheet engine, which cannot be had: only what the parts call.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Text;
using System.Text.RegularExpressions;

namespace GrapeCity.Spreadsheet
{
    /// <summary>
    /// Formats values by an Excel number format code, handing the formatting itself on to the
    /// ExcelNumberFormat library that ClosedXML uses.
    /// </summary>
    internal sealed partial class NumberFormatter : IFormatter
    {
        private readonly string _code;
        private readonly CultureInfo _culture;
        private readonly ExcelNumberFormat.NumberFormat _format;
        private readonly string[] _sections;

        internal NumberFormatter(string code, CultureInfo culture)
        {
            _code = string.IsNullOrEmpty(code) ? "General" : code;
            _culture = culture ?? CultureInfo.CurrentCulture;
            _format = new ExcelNumberFormat.NumberFormat(_code);
            _sections = SplitSections(_code);
        }

        /// <summary>
        /// A cell's value as its number format shows it, as ClosedXML gives it; a value the format
        /// library throws on (zero in a scientific format) as plain text, as Format gives it.
        /// </summary>
        internal static string CellText(ClosedXML.Excel.IXLCell cell)
        {
            try
            {
                return cell.GetFormattedString();
            }
            catch (Exception)
            {
                return cell.Value.ToString(CultureInfo.CurrentCulture);
            }
        }

        public string FormatCode
        {
            get { return _code; }
        }

        public CultureInfo Culture
        {
            get { return _culture; }
        }

        public int SectionCount
        {
            get { return _sections.Length; }
        }

        /// <summary>The sections of a code split at unquoted semicolons.</summary>
        private static string[] SplitSections(string code)
        {
            var sections = new List<string>();
            var current = new StringBuilder();
            bool quoted = false;
            for (int i = 0; i < code.Length; i++)
            {
                char c = code[i];
                if (c == '"')
                {
                    quoted = !quoted;
                }
                else if (c == '\\' && i + 1 < code.Length && !quoted)
                {
                    current.Append(c).Append(code[++i]);
                    continue;
                }
                else if (c == ';' && !quoted)
                {
                    sections.Add(current.ToString());
                    current.Clear();
                    continue;
                }
                current.Append(c);
            }
            sections.Add(current.ToString());
            return sections.ToArray();
        }

        /// <summary>The code with quoted text and escapes taken out, so its symbols can be looked at.</summary>
        private static string Bare(string section)
        {
            var bare = new StringBuilder();
            bool quoted = false;
            bool bracket = false;
            for (int i = 0; i < section.Length; i++)
            {
                char c = section[i];
                if (c == '"')
                {
                    quoted = !quoted;
                }
                else if (quoted)
                {
                }
                else if (c == '[')
                {
                    bracket = true;
                    bare.Append(c);
                }
                else if (c == ']')
                {
                    bracket = false;
                    bare.Append(c);
                }
                else if ((c == '\\' || c == '_' || c == '*') && !bracket)
                {
                    i++;
                }
                else
                {
                    bare.Append(c);
                }
            }
            return bare.ToString();
        }

        private string Section(int index)
        {
            return index >= 0 && index < _sections.Length ? Bare(_sections[index]) : string.Empty;
        }

        private int SectionFor(double value)
        {
            if (_sections.Length >= 2 && value < 0)
            {
                return 1;
            }
            if (_sections.Length >= 3 && value == 0)
            {
                return 2;
            }
            return 0;
        }

        public FormatResult Format(object value, FormatOptions options)
        {
            switch (value)
            {
                case null:
                    return FormatResult.Create(string.Empty, DisplayValueStyle.Normal, FormatColorEnum.NonUsed);
                case string text:
                    return Format(text, options);
                case bool flag:
                    return Format(flag, options);
                case DateTime date:
                    return Format(date, options);
                case TimeSpan time:
                    return Format(time, options);
                case IConvertible convertible when !(value is char):
                    return Format(convertible.ToDouble(CultureInfo.InvariantCulture), options);
                default:
                    return Format(value.ToString(), options);
            }
        }

        public FormatResult Format(double value, FormatOptions options)
        {
            return Build(value, SectionFor(value), DisplayValueStyle.ConvertedToNumber, options);
        }

        /// <summary>A text shows by the fourth section, if any; for editing (EditFormula) it is given as it would be typed.</summary>
        public FormatResult Format(string value, FormatOptions options)
        {
            int index = _sections.Length >= 4 && (options & FormatOptions.EditFormula) == 0 ? 3 : -1;
            if (index < 0)
            {
                return FormatResult.Create(value, DisplayValueStyle.Normal, FormatColorEnum.NonUsed);
            }
            return Build(value, index, DisplayValueStyle.Normal, options);
        }

        public FormatResult Format(bool value, FormatOptions options)
        {
            return FormatResult.Create(value ? "TRUE" : "FALSE", DisplayValueStyle.ForceRight, FormatColorEnum.NonUsed);
        }

        /// <summary>A date shown in elapsed time ([h], [m], [s]) as its serial number, as the library counts elapsed time only from a number.</summary>
        public FormatResult Format(DateTime value, FormatOptions options)
        {
            if ((options & FormatOptions.EditFormula) == 0 && Regex.IsMatch(Section(0), @"\[(h+|m+|s+)\]", RegexOptions.IgnoreCase))
            {
                return Format(((ClosedXML.Excel.XLCellValue)value).GetUnifiedNumber(), options);
            }
            return Build(value, 0, DisplayValueStyle.ConvertedToNumber, options);
        }

        /// <summary>A time as the part of a day it is, as the file keeps it, so h:mm shows it too (not only [h]:mm).</summary>
        public FormatResult Format(TimeSpan value, FormatOptions options)
        {
            return Format(value.TotalDays, options);
        }

        private FormatResult Build(object value, int sectionIndex, DisplayValueStyle style, FormatOptions options)
        {
            string text;
            try
            {
                if ((options & FormatOptions.EditFormula) != 0 && !(value is string) && !IsGeneral())
                {
                    return FormatResult.Create(EditText(value, sectionIndex, options), style, FormatColorEnum.NonUsed);
                }
                text = _format.IsValid ? _format.Format(value, _culture, (options & FormatOptions.Date1904Mode) != 0) : Convert.ToString(value, _culture);
            }
            catch (Exception)
            {
                return new FormatResult(Convert.ToString(value, _culture), style, FormatColorEnum.NonUsed, success: false);
            }
            var section = sectionIndex < _sections.Length ? _sections[sectionIndex] : string.Empty;
            char repeatChar = '\0';
            int repeatIndex = -1;
            var spaces = new List<int>();
            // Literal characters before the number tell where the fill character and the
            // character-wide spaces land in the text.
            int position = 0;
            for (int i = 0; i < section.Length; i++)
            {
                char c = section[i];
                if (c == '*' && i + 1 < section.Length)
                {
                    repeatChar = section[++i];
                    repeatIndex = position;
                }
                else if (c == '_' && i + 1 < section.Length)
                {
                    spaces.Add(position);
                    position++;
                    i++;
                }
                else if (c == '"')
                {
                    int end = section.IndexOf('"', i + 1);
                    position += (end < 0 ? section.Length : end) - i - 1;
                    i = end < 0 ? section.Length : end;
                }
                else if (c == '[')
                {
                    int end = section.IndexOf(']', i + 1);
                    i = end < 0 ? section.Length : end;
                }
                else if ("0#?.,%Eeymdhs@".IndexOf(c) >= 0)
                {
                    break;
                }
                else
                {
                    position++;
                }
            }
            if (repeatIndex >= 0)
            {
                repeatIndex = Math.Min(repeatIndex, text.Length);
            }
            return new FormatResult(text, style, ColorOf(section), repeatChar, repeatIndex, spaces.Where(p => p < text.Length).ToArray());
        }

        /// <summary>
        /// A number or date as it would be typed, in the culture: a date (or a number from 0 in a date or time format) as its
        /// short date, with its long time when it has a time (a time of day alone as its long time); any other number in full
        /// (15 digits), without grouping or currency, times 100 with "%" in a percentage format.
        /// </summary>
        private string EditText(object value, int sectionIndex, FormatOptions options)
        {
            double number = value is DateTime date ? date.ToOADate() : (double)value;
            if (value is DateTime || (ContainsDateTimeFormat() && number >= 0))
            {
                string time = BuiltInNumberFormats.GetPredefinedNumberFormat(PredefinedNumberFormats.Time, _culture, 0).FormatCode;
                string code = number < 1 ? time : BuiltInNumberFormats.GetPredefinedNumberFormat(PredefinedNumberFormats.ShortDate, _culture, 0).FormatCode + (number % 1 != 0 ? " " + time : string.Empty);
                return new ExcelNumberFormat.NumberFormat(code).Format(value, _culture, (options & FormatOptions.Date1904Mode) != 0);
            }
            return ContainsPercentage(sectionIndex) ? (number * 100).ToString("G15", _culture) + "%" : number.ToString("G15", _culture);
        }

        private static FormatColorEnum ColorOf(string section)
        {
            foreach (FormatColorEnum color in Enum.GetValues(typeof(FormatColorEnum)))
            {
                if (color > FormatColorEnum.Automatic && section.IndexOf("[" + color + "]", StringComparison.OrdinalIgnoreCase) >= 0)
                {
                    return color;
                }
            }
            return FormatColorEnum.NonUsed;
        }

        public bool Parse(string text, NumberFormatConvertMode mode)
        {
            return ParseText(text) is not string;
        }

        /// <summary>Reads typed text as a number, percentage, date, time of day or logical value; other text stays text,
        /// NaN, Infinity and a number past a double's range (1E+309) among it, as no cell holds them.</summary>
        public object ParseText(string text)
        {
            if (string.IsNullOrEmpty(text))
            {
                return null;
            }
            var trimmed = text.Trim();
            if (trimmed.EndsWith("%") && double.TryParse(trimmed.TrimEnd('%'), NumberStyles.Float | NumberStyles.AllowThousands, _culture, out double percent) && double.IsFinite(percent))
            {
                return percent / 100;
            }
            if (double.TryParse(trimmed, NumberStyles.Float | NumberStyles.AllowThousands | NumberStyles.AllowCurrencySymbol | NumberStyles.AllowParentheses, _culture, out double number) && double.IsFinite(number))
            {
                return number;
            }
            if (bool.TryParse(trimmed, out bool flag))
            {
                return flag;
            }
            if (DateTime.TryParseExact(trimmed, DateTimePatterns(), _culture, DateTimeStyles.NoCurrentDateDefault, out DateTime date))
            {
                // A time alone is a time of day, with no date; a year before 1900 is no date.
                return date.Date == DateTime.MinValue ? date.TimeOfDay : date.Year >= 1900 ? date : text;
            }
            return text;
        }

        /// <summary>
        /// The forms a date or time is typed in, in the culture: day, month and year in its short date's order
        /// with its date separator or "-" (the year may be left out, or come first), the month by name (with a day and no year too),
        /// hours and minutes with seconds and AM/PM by its time separator, its own short and long date and times, a date with a time;
        /// no time-zone offset.
        /// </summary>
        private string[] DateTimePatterns()
        {
            DateTimeFormatInfo info = _culture.DateTimeFormat;
            string order = new string(info.ShortDatePattern.Where(c => c == 'd' || c == 'M' || c == 'y').Distinct().ToArray());
            var times = new[] { "H:mm", "H:mm:ss", "h:mm tt", "h:mm:ss tt", info.ShortTimePattern, info.LongTimePattern };
            var dates = new List<string>();
            foreach (string separator in new[] { "/", "-" })
            {
                foreach (string year in new[] { "yyyy", "y" })
                {
                    dates.Add(string.Join(separator, order.Select(c => c == 'y' ? year : c.ToString())));
                }
                dates.Add("yyyy" + separator + "M" + separator + "d");
            }
            dates.Add(info.ShortDatePattern);
            var patterns = dates.Concat(times).Concat(dates.SelectMany(d => times.Select(t => d + " " + t))).ToList();
            patterns.AddRange(new[] { "/", "-" }.Select(separator => string.Join(separator, order.Where(c => c != 'y').Select(c => c.ToString()))));
            foreach (string month in new[] { "MMM", "MMMM" })
            {
                patterns.AddRange(new[] { month + " yyyy", month + " d, yyyy", "d " + month + " yyyy", "d-" + month + "-yyyy", "d-" + month + "-y", "d-" + month, month + " d", "d " + month });
            }
            patterns.Add(info.LongDatePattern);
            return patterns.ToArray();
        }

        public bool IsGeneral()
        {
            return string.Equals(_code, "General", StringComparison.OrdinalIgnoreCase);
        }

        public bool IsDateGeneral()
        {
            return ContainsDateFormat() && Section(0).IndexOf("General", StringComparison.OrdinalIgnoreCase) >= 0;
        }

        public bool IsExportCustomizable()
        {
            return !IsGeneral();
        }

        public bool IsFormattedAsNumeric(double value)
        {
            var section = Section(SectionFor(value));
            return section.IndexOfAny(new[] { '0', '#', '?' }) >= 0 || string.Equals(section, "General", StringComparison.OrdinalIgnoreCase);
        }

        public bool IsFormattedAsText(double value)
        {
            return Section(SectionFor(value)).Contains("@");
        }

        public bool IsFormattedAsText(object value)
        {
            return value is string ? _sections.Length < 4 || Section(3).Contains("@") : value is double d && IsFormattedAsText(d);
        }

        public bool IsFormattedColorForNegativeValues()
        {
            return _sections.Length >= 2 && ColorOf(_sections[1]) != FormatColorEnum.NonUsed;
        }

        public bool IsFormattedWithParenthesesForPositiveValues()
        {
            var section = Section(0);
            return section.Contains("(") && section.Contains(")");
        }

        public bool IsFormattedWithDBNum()
        {
            return _code.IndexOf("[DBNum", StringComparison.OrdinalIgnoreCase) >= 0;
        }

        public bool ContainsCurrencyFormat(int sectionIndex)
        {
            var raw = sectionIndex < _sections.Length ? _sections[sectionIndex] : string.Empty;
            return raw.IndexOfAny(new[] { '$', '\u00a5', '\u20ac', '\u00a3' }) >= 0 || raw.Contains("[$");
        }

        public bool ContainsDateFormat()
        {
            var section = StripBrackets(Section(0)).ToLowerInvariant();
            return section.IndexOfAny(new[] { 'y', 'd' }) >= 0 || (section.Contains("m") && !section.Contains("h") && !section.Contains("s"));
        }

        public bool ContainsTimeFormat()
        {
            var section = StripBrackets(Section(0)).ToLowerInvariant();
            return section.IndexOfAny(new[] { 'h', 's' }) >= 0 || Section(0).Contains("[h]") || Section(0).Contains("[m]");
        }

        public bool ContainsDateTimeFormat()
        {
            return ContainsDateFormat() || ContainsTimeFormat();
        }

        private static string StripBrackets(string section)
        {
            var result = new StringBuilder();
            int depth = 0;
            foreach (char c in section)
            {
                if (c == '[') depth++;
                else if (c == ']') depth--;
                else if (depth == 0) result.Append(c);
            }
            return result.ToString().Replace("General", string.Empty);
        }

        public bool ContainsFraction()
        {
            return Section(0).Contains("/") && !ContainsDateFormat();
        }

        public bool ContainsGroupSeparator(int sectionIndex)
        {
            var section = Section(sectionIndex);
            int comma = section.IndexOf(',');
            return comma > 0 && comma < section.Length - 1 && "0#?".IndexOf(section[comma + 1]) >= 0;
        }

        public bool ContainsNumberFormat(int sectionIndex)
        {
            return Section(sectionIndex).IndexOfAny(new[] { '0', '#', '?' }) >= 0;
        }

        public bool ContainsPercentage(int sectionIndex)
        {
            return Section(sectionIndex).Contains("%");
        }

        public bool ContainsScientificFormat(int sectionIndex)
        {
            var section = Section(sectionIndex);
            return section.Contains("E+") || section.Contains("E-") || section.Contains("e+") || section.Contains("e-");
        }

        /// <summary>Digits after the decimal point the section shows.</summary>
        public int GetDecimalPartLength(int sectionIndex)
        {
            var section = Section(sectionIndex);
            int dot = section.IndexOf('.');
            if (dot < 0)
            {
                return 0;
            }
            int length = 0;
            for (int i = dot + 1; i < section.Length && "0#?".IndexOf(section[i]) >= 0; i++)
            {
                length++;
            }
            return length;
        }
    }
}
