using System;
using System.Collections.Generic;

namespace GrapeCity.Wpf.SpreadSheet.Dialogs.FormatCell
{
    /// <summary>
    /// A category of the Number tab with the format code it starts from. A code belongs to the
    /// first category whose rule accepts it; what no category accepts is Custom.
    /// </summary>
    internal sealed class NumberFormatCategory
    {
        public static readonly NumberFormatCategory General = new NumberFormatCategory("General", "General", c => string.Equals(c, "General", StringComparison.OrdinalIgnoreCase) || string.IsNullOrEmpty(c));
        public static readonly NumberFormatCategory Number = new NumberFormatCategory("Number", "0.00", c => IsPlainNumber(c));
        public static readonly NumberFormatCategory Currency = new NumberFormatCategory("Currency", "$#,##0.00", c => c.Contains("$") && !c.StartsWith("_"));
        public static readonly NumberFormatCategory Accounting = new NumberFormatCategory("Accounting", "_($* #,##0.00_);_($* (#,##0.00);_($* \"-\"??_);_(@_)", c => c.StartsWith("_") && c.Contains("*"));
        public static readonly NumberFormatCategory Date = new NumberFormatCategory("Date", "m/d/yyyy", c => HasAny(Unquoted(c), "y", "d") || (HasAny(Unquoted(c), "m") && !HasAny(Unquoted(c), "h", "s")));
        public static readonly NumberFormatCategory Time = new NumberFormatCategory("Time", "h:mm:ss AM/PM", c => HasAny(Unquoted(c), "h", "s"));
        public static readonly NumberFormatCategory Percentage = new NumberFormatCategory("Percentage", "0.00%", c => c.EndsWith("%"));
        public static readonly NumberFormatCategory Fraction = new NumberFormatCategory("Fraction", "# ?/?", c => c.Contains("?/"));
        public static readonly NumberFormatCategory Scientific = new NumberFormatCategory("Scientific", "0.00E+00", c => c.ToUpperInvariant().Contains("E+") || c.ToUpperInvariant().Contains("E-"));
        public static readonly NumberFormatCategory Text = new NumberFormatCategory("Text", "@", c => c == "@");
        public static readonly NumberFormatCategory Custom = new NumberFormatCategory("Custom", null, c => true);

        public static readonly IList<NumberFormatCategory> All = new[] { General, Number, Currency, Accounting, Date, Time, Percentage, Fraction, Scientific, Text, Custom };

        private readonly Func<string, bool> _accepts;

        private NumberFormatCategory(string name, string code, Func<string, bool> accepts)
        {
            Name = name;
            Code = code;
            _accepts = accepts;
        }

        public string Name { get; private set; }

        /// <summary>
        /// The code the category starts from; null for Custom, which keeps the code being edited.
        /// </summary>
        public string Code { get; private set; }

        public bool IsCustom
        {
            get { return Code == null; }
        }

        /// <summary>
        /// The category a format code belongs to; a null or empty code is General.
        /// </summary>
        public static NumberFormatCategory Find(string code)
        {
            if (string.IsNullOrEmpty(code))
            {
                return General;
            }
            foreach (NumberFormatCategory category in All)
            {
                if (category._accepts(code))
                {
                    return category;
                }
            }
            return Custom;
        }

        /// <summary>
        /// The code without its quoted literals and bracketed parts ("[Red]", "[$-409]"), lower
        /// case, so that letters in them are not read as date or time parts. Elapsed time
        /// ("[h]", "[mm]", "[ss]") is kept, without its brackets.
        /// </summary>
        private static string Unquoted(string code)
        {
            var result = new System.Text.StringBuilder();
            var bracket = new System.Text.StringBuilder();
            bool quoted = false;
            bool bracketed = false;
            for (int i = 0; i < code.Length; i++)
            {
                char ch = code[i];
                if (ch == '"' && !bracketed)
                {
                    quoted = !quoted;
                }
                else if (!quoted && ch == '[')
                {
                    bracketed = true;
                    bracket.Clear();
                }
                else if (!quoted && ch == ']')
                {
                    bracketed = false;
                    string content = bracket.ToString().ToLowerInvariant();
                    if (content.Length > 0 && (content.Trim('h').Length == 0 || content.Trim('m').Length == 0 || content.Trim('s').Length == 0))
                    {
                        result.Append(content);
                    }
                }
                else if (bracketed)
                {
                    bracket.Append(ch);
                }
                else if (!quoted)
                {
                    if (ch == '\\')
                    {
                        i++;
                        continue;
                    }
                    result.Append(char.ToLowerInvariant(ch));
                }
            }
            return result.ToString();
        }

        private static bool HasAny(string text, params string[] parts)
        {
            foreach (string part in parts)
            {
                if (text.Contains(part))
                {
                    return true;
                }
            }
            return false;
        }

        /// <summary>
        /// Digits, grouping, a decimal point and a minus or bracketed negative section only (a
        /// colour may mark a section); any literal text makes the code custom.
        /// </summary>
        private static bool IsPlainNumber(string code)
        {
            if (code.IndexOf('"') >= 0 || code.IndexOf('\\') >= 0)
            {
                return false;
            }
            foreach (string section in code.Split(';'))
            {
                string s = Unquoted(section);
                if (s.Length == 0)
                {
                    return false;
                }
                foreach (char ch in s)
                {
                    if ("0#,.-()_ ".IndexOf(ch) < 0)
                    {
                        return false;
                    }
                }
            }
            return true;
        }
    }
}
