// Stands in for the spreadsheet engine, which can't be had: only the members the parts use.
using System;
using System.Collections.Generic;
using System.Text.RegularExpressions;
using GrapeCity.CalcEngine;
using GrapeCity.Spreadsheet;

namespace GrapeCity.Spreadsheet.Conditional
{
    /// <summary>The rules a formula must keep to be used by a conditional format.</summary>
    public static partial class FormatConditions
    {
        private static readonly Regex Reference = new Regex(
            @"^(?:'[^']+'!|[A-Za-z_][A-Za-z0-9_.]*!)?\$?[A-Za-z]{1,3}\$?[0-9]+(?::\$?[A-Za-z]{1,3}\$?[0-9]+)?$");

        /// <summary>
        /// Checks the formula in this order: it must scan (balanced quotes and brackets), hold no
        /// #REF! error, no reference to another workbook, no array constant or union, and only
        /// names the workbook knows (functions, TRUE and FALSE aside). Colour scales, data bars
        /// and icon sets take no relative reference, and a cell-value rule no block of more than
        /// one cell.
        /// </summary>
        public static DataRestrictions GetDataRestriction(Worksheet worksheet, Expression expression, FormatConditionType ruleType)
        {
            List<string> tokens;
            if (expression == null || !Scan(expression.Formula, out tokens))
            {
                return DataRestrictions.Invalid;
            }
            for (int i = 0; i < tokens.Count; i++)
            {
                string t = tokens[i];
                if (t.Equals("#REF!", StringComparison.OrdinalIgnoreCase))
                {
                    return DataRestrictions.ConstantError;
                }
                if (t.StartsWith("[", StringComparison.Ordinal) || t.Contains("]"))
                {
                    return DataRestrictions.ExternalReference;
                }
                if (t == "{" || t == "UNION,")
                {
                    return DataRestrictions.ArrayOrUnion;
                }
            }
            foreach (string t in tokens)
            {
                if (Reference.IsMatch(t))
                {
                    string cells = t.Substring(t.IndexOf('!') + 1);
                    bool relative = Regex.IsMatch(cells, @"(^|:)[A-Za-z]|[A-Za-z][0-9]");
                    if (relative && (ruleType == FormatConditionType.ColorScale || ruleType == FormatConditionType.DataBar || ruleType == FormatConditionType.IconSet))
                    {
                        return DataRestrictions.RelativeReference;
                    }
                    if (cells.Contains(":") && ruleType == FormatConditionType.CellValue)
                    {
                        return DataRestrictions.MultiReference;
                    }
                }
                else if (Regex.IsMatch(t, @"^[A-Za-z_\\][A-Za-z0-9_.\\]*$")
                    && !t.Equals("TRUE", StringComparison.OrdinalIgnoreCase)
                    && !t.Equals("FALSE", StringComparison.OrdinalIgnoreCase)
                    && worksheet.Workbook.Xl.DefinedNames.Contains(t) == false
                    && !worksheet.Xl.DefinedNames.Contains(t))
                {
                    return DataRestrictions.UndefiendName;
                }
            }
            return DataRestrictions.None;
        }

        /// <summary>
        /// Splits a formula into references, names, strings, numbers, errors and the marks "{"
        /// and "UNION," (a comma outside any function's brackets). A name followed by "(" is a
        /// function and is left out. False when quotes or brackets do not match.
        /// </summary>
        private static bool Scan(string formula, out List<string> tokens)
        {
            tokens = new List<string>();
            string f = formula.StartsWith("=", StringComparison.Ordinal) ? formula.Substring(1) : formula;
            int depth = 0;
            int i = 0;
            while (i < f.Length)
            {
                char c = f[i];
                if (c == '"')
                {
                    int end = f.IndexOf('"', i + 1);
                    while (end >= 0 && end + 1 < f.Length && f[end + 1] == '"')
                    {
                        end = f.IndexOf('"', end + 2);
                    }
                    if (end < 0)
                    {
                        return false;
                    }
                    i = end + 1;
                }
                else if (c == '(')
                {
                    depth++;
                    i++;
                }
                else if (c == ')')
                {
                    if (--depth < 0)
                    {
                        return false;
                    }
                    i++;
                }
                else if (c == '{')
                {
                    tokens.Add("{");
                    i++;
                }
                else if (c == ',' && depth == 0)
                {
                    tokens.Add("UNION,");
                    i++;
                }
                else if (c == '#')
                {
                    int start = i;
                    while (i < f.Length && (char.IsLetterOrDigit(f[i]) || f[i] == '#' || f[i] == '/' || f[i] == '!' || f[i] == '?'))
                    {
                        i++;
                    }
                    tokens.Add(f.Substring(start, i - start));
                }
                else if (char.IsDigit(c) || c == '.')
                {
                    while (i < f.Length && (char.IsLetterOrDigit(f[i]) || f[i] == '.'))
                    {
                        i++;
                    }
                }
                else if (char.IsLetter(c) || c == '_' || c == '\\' || c == '$' || c == '\'' || c == '[')
                {
                    int start = i;
                    if (c == '\'')
                    {
                        int close = f.IndexOf('\'', i + 1);
                        if (close < 0)
                        {
                            return false;
                        }
                        i = close + 1;
                    }
                    while (i < f.Length && (char.IsLetterOrDigit(f[i]) || "_.$!:\\[]'".IndexOf(f[i]) >= 0))
                    {
                        i++;
                    }
                    string token = f.Substring(start, i - start);
                    if (i < f.Length && f[i] == '(')
                    {
                        continue;
                    }
                    tokens.Add(token);
                }
                else
                {
                    i++;
                }
            }
            return depth == 0;
        }
    }
}
