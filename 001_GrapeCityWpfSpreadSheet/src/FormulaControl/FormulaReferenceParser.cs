/*
 * Finds A1-style references in formula text, and tells whether the caret stands where a reference
 * may be inserted. FindReferences runs one regular expression over the text and drops matches that
 * sit inside double-quoted strings or follow a letter, digit or underscore. It resolves any sheet
 * prefix through the caller's callback and turns each remaining match into a 0-based range through
 * TryCreateRange, which uses ParseColumn and ParseRow for bounds. IsReferencePosition stands apart
 * and looks only at the character before the caret; no state is kept between calls.
 */
using System;
using System.Collections.Generic;
using System.Text.RegularExpressions;
using GrapeCity.CalcEngine;

namespace GrapeCity.Wpf.SpreadSheet.FormulaControl
{
    /// <summary>
    /// The text rules of picking references: where references stand in a formula and where one
    /// may be inserted.
    /// </summary>
    internal static class FormulaReferenceParser
    {
        /// <summary>
        /// An A1 reference or range, optionally after a sheet name: A1, $B$2, A1:C3, A:C, 2:5,
        /// Sheet1!A1, 'My sheet'!A1:B2.
        /// </summary>
        private static readonly Regex ReferencePattern = new Regex(
            @"(?:(?<sheet>'(?:[^']|'')+'|[A-Za-z_][\w.]*)!)?" +
            @"(?:(?<c1>\$?[A-Za-z]{1,3})(?<r1>\$?\d+)(?::(?<c2>\$?[A-Za-z]{1,3})(?<r2>\$?\d+))?" +
            @"|(?<wc1>\$?[A-Za-z]{1,3}):(?<wc2>\$?[A-Za-z]{1,3})(?![\w(])" +
            @"|(?<wr1>\$?\d+):(?<wr2>\$?\d+))(?![\w(!])",
            RegexOptions.CultureInvariant);

        /// <summary>
        /// Characters after which a reference may be typed or picked.
        /// </summary>
        private const string ReferenceStarters = "=(,+-*/^&<>:;% ";

        /// <summary>
        /// The rule behind InputableRange: a formula (text starting with "=" when startWithEqualSign)
        /// whose character before the caret is an operator, "(", "," or "=".
        /// </summary>
        internal static bool IsReferencePosition(string text, int caret, bool startWithEqualSign)
        {
            // Null or empty text is never a place to pick into, and neither is text that must
            // start with "=" but does not.
            if (string.IsNullOrEmpty(text) || (startWithEqualSign && text[0] != '='))
            {
                return false;
            }
            // A caret outside 0..Length is treated as being at the end, so the test falls on the
            // last character.
            if (caret < 0 || caret > text.Length)
            {
                caret = text.Length;
            }
            // At the very start nothing precedes the caret, which counts only when no leading "="
            // is required.
            if (caret == 0)
            {
                return !startWithEqualSign;
            }
            // Example: "=SUM(" with caret 5 looks at "(", a starter, so true; "=A1" with caret 3
            // looks at "1", so false.
            return ReferenceStarters.IndexOf(text[caret - 1]) >= 0;
        }

        /// <summary>
        /// The references of a formula text, outside string literals. resolveSheet turns a sheet
        /// name into the sheet (or null when there is none by that name).
        /// </summary>
        internal static List<FormulaSelectionItem> FindReferences(string text, Func<string, object> resolveSheet)
        {
            var items = new List<FormulaSelectionItem>();
            // Text not starting with "=" gives an empty list, never null.
            if (string.IsNullOrEmpty(text) || text[0] != '=')
            {
                return items;
            }
            foreach (Match match in ReferencePattern.Matches(text))
            {
                // The pattern has no look-behind, so matches starting mid-word are dropped here.
                // In "=ABCD1" no column can be "ABCD", and the match "BCD1" at index 2 follows "A"
                // and is skipped. A match after an odd number of double quotes lies inside a
                // string literal.
                if (IsInsideString(text, match.Index) || (match.Index > 0 && (char.IsLetterOrDigit(text[match.Index - 1]) || text[match.Index - 1] == '_')))
                {
                    continue;
                }
                // Null stands for a reference with no sheet prefix.
                object source = null;
                Group sheetGroup = match.Groups["sheet"];
                if (sheetGroup.Success)
                {
                    string name = sheetGroup.Value;
                    if (name.StartsWith("'"))
                    {
                        // A quoted name loses its outer quotes and has doubled quotes undone:
                        // "'Q1''s data'" becomes "Q1's data".
                        name = name.Substring(1, name.Length - 2).Replace("''", "'");
                    }
                    // A sheet the callback does not know, or any sheet when there is no callback,
                    // drops the whole reference rather than treating it as local.
                    source = resolveSheet?.Invoke(name);
                    if (source == null)
                    {
                        continue;
                    }
                }
                // Matches outside the sheet, such as XFE1 or A0, fail here and are skipped.
                if (TryCreateRange(match, out RangeReference range))
                {
                    items.Add(new FormulaSelectionItem(match.Index, match.Length, range, source, null));
                }
            }
            return items;
        }

        /// <summary>
        /// Counts double quotes before index; an odd count means inside a literal, and an escaped
        /// "" toggles twice, leaving the state unchanged.
        /// </summary>
        private static bool IsInsideString(string text, int index)
        {
            bool inside = false;
            for (int i = 0; i < index; i++)
            {
                if (text[i] == '"')
                {
                    inside = !inside;
                }
            }
            return inside;
        }

        private static bool TryCreateRange(Match match, out RangeReference range)
        {
            range = RangeReference.Empty;
            if (match.Groups["c1"].Success)
            {
                if (!ParseColumn(match.Groups["c1"].Value, out int c1, out bool c1Relative)
                    || !ParseRow(match.Groups["r1"].Value, out int r1, out bool r1Relative))
                {
                    return false;
                }
                // A single cell is a range whose second corner equals the first.
                int c2 = c1, r2 = r1;
                bool c2Relative = c1Relative, r2Relative = r1Relative;
                if (match.Groups["c2"].Success
                    && (!ParseColumn(match.Groups["c2"].Value, out c2, out c2Relative) || !ParseRow(match.Groups["r2"].Value, out r2, out r2Relative)))
                {
                    return false;
                }
                // Corners are ordered by Min and Max, so "C3:A1" gives rows 0..2 and columns 0..2,
                // like "A1:C3".
                range = new RangeReference(Math.Min(r1, r2), Math.Min(c1, c2), Relation(r1Relative, c1Relative),
                    Math.Max(r1, r2), Math.Max(c1, c2), Relation(r2Relative, c2Relative));
                return true;
            }
            if (match.Groups["wc1"].Success)
            {
                if (!ParseColumn(match.Groups["wc1"].Value, out int c1, out bool c1Relative)
                    || !ParseColumn(match.Groups["wc2"].Value, out int c2, out bool c2Relative))
                {
                    return false;
                }
                // A whole-column range such as "A:C" uses -1 for both rows, and each end carries
                // only a column relation.
                range = new RangeReference(-1, Math.Min(c1, c2), c1Relative ? CellRelation.Column : CellRelation.None,
                    -1, Math.Max(c1, c2), c2Relative ? CellRelation.Column : CellRelation.None);
                return true;
            }
            if (match.Groups["wr1"].Success)
            {
                if (!ParseRow(match.Groups["wr1"].Value, out int r1, out bool r1Relative)
                    || !ParseRow(match.Groups["wr2"].Value, out int r2, out bool r2Relative))
                {
                    return false;
                }
                // Whole rows mirror this with -1 for both columns.
                range = new RangeReference(Math.Min(r1, r2), -1, r1Relative ? CellRelation.Row : CellRelation.None,
                    Math.Max(r1, r2), -1, r2Relative ? CellRelation.Row : CellRelation.None);
                return true;
            }
            return false;
        }

        private static CellRelation Relation(bool rowRelative, bool columnRelative)
        {
            // Both relative gives Row | Column; both absolute gives None.
            return (rowRelative ? CellRelation.Row : CellRelation.None) | (columnRelative ? CellRelation.Column : CellRelation.None);
        }

        /// <summary>
        /// "$AB" gives 27 (0-based), absolute; the last column is XFD.
        /// </summary>
        internal static bool ParseColumn(string text, out int column, out bool relative)
        {
            relative = !text.StartsWith("$");
            string letters = relative ? text : text.Substring(1);
            column = 0;
            foreach (char ch in letters.ToUpperInvariant())
            {
                // Base 26 with A as 1: "AB" gives 1*26+2 = 28, then 27 after the decrement.
                column = column * 26 + (ch - 'A' + 1);
            }
            column--;
            // Anything past XFD, above 16384 before the decrement, fails, as does "$" alone, which
            // gives -1.
            return column >= 0 && column < 16384;
        }

        /// <summary>
        /// "$12" gives 11 (0-based), absolute; the last row is 1048576.
        /// </summary>
        internal static bool ParseRow(string text, out int row, out bool relative)
        {
            relative = !text.StartsWith("$");
            string digits = relative ? text : text.Substring(1);
            // NumberStyles.None takes digits only, so signs, spaces and values beyond int all
            // fail.
            if (!int.TryParse(digits, System.Globalization.NumberStyles.None, System.Globalization.CultureInfo.InvariantCulture, out row))
            {
                return false;
            }
            // "12" becomes 11; row "0" becomes -1 and fails.
            row--;
            return row >= 0 && row < 1048576;
        }
    }
}
