/*
 * Holds the format that the Format Cells tabs show and edit, as two formats kept side by side:
 * _styleFormat, which the tabs read to show each attribute's current state, and _changedFormat,
 * which collects only what the setters touched. Each setter reads one part (font, alignment,
 * protection or border), changes it and writes it back into both formats; a null on a nullable
 * font attribute removes that attribute from both. The constructor turns the border into the
 * block's outline before any tab reads it. GetChangedFormat then gives the collected settings once
 * editing ends.
 */
using GrapeCity.Spreadsheet;

namespace GrapeCity.Wpf.SpreadSheet.Dialogs
{
    /// <summary>
    /// The format the Format Cells tabs edit together. Every setter changes one attribute of
    /// <see cref="_styleFormat"/> and records it in <see cref="_changedFormat"/>, which holds only
    /// what the user set and is what a range is given; a null value takes the attribute out of
    /// both, so it is left as it is where the format is applied. The tabs read the attributes back
    /// to show the current state.
    /// </summary>
    internal class FormatCellStyleInfo
    {
        /// <summary>
        /// The full format the tabs display. It starts from the one passed in and every setter
        /// keeps it in step.
        /// </summary>
        internal StyleFormat _styleFormat;
        /// <summary>
        /// Starts with nothing set, and only the setters, FontToNormal, ClearFont and SetBorderLine
        /// write to it. An attribute the user never touched is therefore absent here, even when
        /// _styleFormat has it.
        /// </summary>
        private readonly StyleFormat _changedFormat = new StyleFormat();
        private readonly Workbook _workbook;
        /// <summary>
        /// Null when there is no range. The setter stores whatever the tabs pass, without checking
        /// the range.
        /// </summary>
        private bool? _isMergedCell;

        /// <summary>
        /// <paramref name="workbook"/> gives the Normal style font; none when null.
        /// </summary>
        internal FormatCellStyleInfo(Workbook workbook, IRange range, StyleFormat styleFormat, bool isDifferential, object cellValue)
        {
            _workbook = workbook;
            _styleFormat = styleFormat;
            // Without a range, the merge state stays null and the border is used as it was passed
            // in.
            if (range != null)
            {
                _isMergedCell = range.MergeCells;
                // The border shown for a block is its outline: each side as a cell on that side has it.
                var sheet = (Worksheet)range.Worksheet;
                // Left and top are kept from the passed format and only right and bottom are
                // replaced below. The border is written back through the property so that
                // _styleFormat holds the change.
                Border border = _styleFormat.Border;
                // The right side comes from the top-right cell: for B2:D5 that is D2 (Row 2,
                // Column2 D).
                border.Right = sheet.GetStyleFormat(range.Row, range.Column2, true).Border.Right;
                // The bottom side comes from the bottom-left cell: for B2:D5 that is B5 (Row2 5,
                // Column B).
                border.Bottom = sheet.GetStyleFormat(range.Row2, range.Column, true).Border.Bottom;
                _styleFormat.Border = border;
            }
        }

        internal StyleFormat GetStyleFormat()
        {
            return _styleFormat;
        }

        /// <summary>
        /// The settings the user set, each on its own; only these are applied to a range.
        /// </summary>
        internal StyleFormat GetChangedFormat()
        {
            return _changedFormat;
        }

        /// <summary>
        /// Whether the cells are to be merged; null when the selection mixes merged and unmerged
        /// cells or there is no selection.
        /// </summary>
        internal bool? IsMergedCell
        {
            get { return _isMergedCell; }
            set { _isMergedCell = value; }
        }

        #region Font

        internal string FontName
        {
            // A name that is not set reads as null, not as the font's default name.
            get { return _styleFormat.Font.IsSet(FontAttributes.Name) ? _styleFormat.Font.Name : null; }
            set
            {
                Font font = _styleFormat.Font;
                font.Name = value;
                _styleFormat.Font = font;
                // Merges a font holding only the name into the recorded font, so each setter adds
                // its own attribute to what earlier setters recorded.
                _changedFormat.Font = _changedFormat.Font.Merge(new Font { Name = value });
            }
        }

        internal double FontSize
        {
            // Unlike FontName, the size is read without an IsSet check, so an unset size reads as
            // whatever the Font value returns.
            get { return _styleFormat.Font.Size; }
            set
            {
                Font font = _styleFormat.Font;
                font.Size = value;
                _styleFormat.Font = font;
                _changedFormat.Font = _changedFormat.Font.Merge(new Font { Size = value });
            }
        }

        internal bool Bold
        {
            get { return _styleFormat.Font.Bold; }
            set
            {
                Font font = _styleFormat.Font;
                font.Bold = value;
                _styleFormat.Font = font;
                _changedFormat.Font = _changedFormat.Font.Merge(new Font { Bold = value });
            }
        }

        /// <summary>
        /// Italic (the name is spelled as the font view uses it).
        /// </summary>
        internal bool Itatlic
        {
            get { return _styleFormat.Font.Italic; }
            set
            {
                Font font = _styleFormat.Font;
                font.Italic = value;
                _styleFormat.Font = font;
                _changedFormat.Font = _changedFormat.Font.Merge(new Font { Italic = value });
            }
        }

        internal ThemeFont ThemeFont
        {
            get { return _styleFormat.Font.ThemeFont; }
            set
            {
                Font font = _styleFormat.Font;
                font.ThemeFont = value;
                _styleFormat.Font = font;
                _changedFormat.Font = _changedFormat.Font.Merge(new Font { ThemeFont = value });
            }
        }

        internal GrapeCity.Spreadsheet.Color Foreground
        {
            get { return _styleFormat.Font.Color; }
            set
            {
                Font font = _styleFormat.Font;
                font.Color = value;
                _styleFormat.Font = font;
                _changedFormat.Font = _changedFormat.Font.Merge(new Font { Color = value });
            }
        }

        internal UnderlineStyle? Underline
        {
            get { return _styleFormat.Font.IsSet(FontAttributes.Underline) ? (UnderlineStyle?)_styleFormat.Font.Underline : null; }
            set
            {
                // Null is the same value the getter gives for an unset underline. Instead of
                // storing a style, it rebuilds both fonts without the attribute; strikethrough and
                // vertical align below work the same way.
                if (value.HasValue)
                {
                    Font font = _styleFormat.Font;
                    font.Underline = value.Value;
                    _styleFormat.Font = font;
                    _changedFormat.Font = _changedFormat.Font.Merge(new Font { Underline = value.Value });
                }
                else
                {
                    _styleFormat.Font = Without(_styleFormat.Font, FontAttributes.Underline);
                    _changedFormat.Font = Without(_changedFormat.Font, FontAttributes.Underline);
                }
            }
        }

        internal bool? Strikethrough
        {
            get { return _styleFormat.Font.IsSet(FontAttributes.Strikethrough) ? (bool?)_styleFormat.Font.Strikethrough : null; }
            set
            {
                if (value.HasValue)
                {
                    Font font = _styleFormat.Font;
                    font.Strikethrough = value.Value;
                    _styleFormat.Font = font;
                    _changedFormat.Font = _changedFormat.Font.Merge(new Font { Strikethrough = value.Value });
                }
                else
                {
                    _styleFormat.Font = Without(_styleFormat.Font, FontAttributes.Strikethrough);
                    _changedFormat.Font = Without(_changedFormat.Font, FontAttributes.Strikethrough);
                }
            }
        }

        internal VerticalTextAlignment? VerticalAlign
        {
            get { return _styleFormat.Font.IsSet(FontAttributes.VerticalAlign) ? (VerticalTextAlignment?)_styleFormat.Font.VerticalAlign : null; }
            set
            {
                if (value.HasValue)
                {
                    Font font = _styleFormat.Font;
                    font.VerticalAlign = value.Value;
                    _styleFormat.Font = font;
                    _changedFormat.Font = _changedFormat.Font.Merge(new Font { VerticalAlign = value.Value });
                }
                else
                {
                    _styleFormat.Font = Without(_styleFormat.Font, FontAttributes.VerticalAlign);
                    _changedFormat.Font = Without(_changedFormat.Font, FontAttributes.VerticalAlign);
                }
            }
        }

        /// <summary>
        /// Replaces the font with the workbook's Normal style font.
        /// </summary>
        internal void FontToNormal()
        {
            // With no workbook, the call does nothing.
            if (_workbook != null)
            {
                // The whole Normal font replaces the shown font, including attributes the user set
                // earlier.
                _styleFormat.Font = _workbook.Styles.NormalStyle.Font;
                // Every attribute of the Normal font is recorded, not only those that differ, so
                // all of them are given to the range.
                _changedFormat.Font = _styleFormat.Font;
            }
        }

        /// <summary>
        /// Takes every font attribute out.
        /// </summary>
        internal void ClearFont()
        {
            // Both formats take the empty font, which drops everything recorded earlier, so the
            // range gets no font attribute from this dialog.
            _styleFormat.Font = StyleFormat.Empty.Font;
            _changedFormat.Font = StyleFormat.Empty.Font;
        }

        /// <summary>
        /// A copy of the font with every set attribute but <paramref name="removed"/>.
        /// </summary>
        private static Font Without(Font font, FontAttributes removed)
        {
            // Builds up from an empty font and copies each attribute checked below that is set and
            // is not the removed one. For a font with Name and Underline set, removing Underline
            // gives a font with only Name.
            Font result = StyleFormat.Empty.Font;
            if (removed != FontAttributes.Name && font.IsSet(FontAttributes.Name)) result.Name = font.Name;
            if (removed != FontAttributes.Size && font.IsSet(FontAttributes.Size)) result.Size = font.Size;
            if (removed != FontAttributes.Bold && font.IsSet(FontAttributes.Bold)) result.Bold = font.Bold;
            if (removed != FontAttributes.Italic && font.IsSet(FontAttributes.Italic)) result.Italic = font.Italic;
            if (removed != FontAttributes.Underline && font.IsSet(FontAttributes.Underline)) result.Underline = font.Underline;
            if (removed != FontAttributes.Color && font.IsSet(FontAttributes.Color)) result.Color = font.Color;
            if (removed != FontAttributes.Strikethrough && font.IsSet(FontAttributes.Strikethrough)) result.Strikethrough = font.Strikethrough;
            if (removed != FontAttributes.VerticalAlign && font.IsSet(FontAttributes.VerticalAlign)) result.VerticalAlign = font.VerticalAlign;
            return result;
        }

        #endregion

        #region Protection

        internal bool IsLockedSet()
        {
            // Any set protection counts, because the check is on the whole Protection value and
            // not on the Locked flag alone.
            return !_styleFormat.Protection.IsEmpty();
        }

        internal bool? Locked
        {
            get { return IsLockedSet() ? (bool?)_styleFormat.Protection.Locked : null; }
            set
            {
                if (value.HasValue)
                {
                    Protection protection = _styleFormat.Protection;
                    protection.Locked = value.Value;
                    _styleFormat.Protection = protection;
                    // The recorded protection also carries Hidden from the shown format, so
                    // setting Locked also gives the range the shown Hidden state.
                    _changedFormat.Protection = new Protection(value.Value, protection.Hidden);
                }
                else
                {
                    // Null clears the whole protection in both formats, Hidden included.
                    _styleFormat.Protection = StyleFormat.Empty.Protection;
                    _changedFormat.Protection = StyleFormat.Empty.Protection;
                }
            }
        }

        #endregion

        #region Number

        /// <summary>
        /// The number format code; null when none is set.
        /// </summary>
        internal string NumberFormatCode
        {
            // The code is read only when a number format is set; an empty format reads as null.
            get { return _styleFormat.NumberFormat.IsEmpty() ? null : _styleFormat.NumberFormatCode; }
            // Null and an empty string both become NumberFormat.Empty, and the same value is
            // written to both formats.
            set { _changedFormat.NumberFormat = _styleFormat.NumberFormat = string.IsNullOrEmpty(value) ? NumberFormat.Empty : new NumberFormat(value); }
        }

        #endregion

        #region Alignment

        internal GrapeCity.Spreadsheet.HorizontalAlignment? HorizontalAlignment
        {
            get { return _styleFormat.Alignment.IsSet(AlignmentAttributes.HorizontalAlignment) ? (GrapeCity.Spreadsheet.HorizontalAlignment?)_styleFormat.Alignment.HAlignment : null; }
            set
            {
                // Unlike the font setters, null does nothing here: the attribute keeps its last
                // value in both formats. The other nullable alignment setters below behave the
                // same way.
                if (value.HasValue)
                {
                    Alignment alignment = _styleFormat.Alignment;
                    alignment.HAlignment = value.Value;
                    _styleFormat.Alignment = alignment;
                    // The recorded alignment is changed apart from the shown one, so it holds only
                    // the alignment attributes set through these setters.
                    alignment = _changedFormat.Alignment;
                    alignment.HAlignment = value.Value;
                    _changedFormat.Alignment = alignment;
                }
            }
        }

        internal GrapeCity.Spreadsheet.VerticalAlignment? VerticalAlignment
        {
            get { return _styleFormat.Alignment.IsSet(AlignmentAttributes.VerticalAlignment) ? (GrapeCity.Spreadsheet.VerticalAlignment?)_styleFormat.Alignment.VAlignment : null; }
            set
            {
                if (value.HasValue)
                {
                    Alignment alignment = _styleFormat.Alignment;
                    alignment.VAlignment = value.Value;
                    _styleFormat.Alignment = alignment;
                    alignment = _changedFormat.Alignment;
                    alignment.VAlignment = value.Value;
                    _changedFormat.Alignment = alignment;
                }
            }
        }

        internal int Indent
        {
            get { return _styleFormat.Alignment.Indent; }
            // Indent has no unset state here: every assignment, even 0, is recorded in the changed
            // format.
            set
            {
                Alignment alignment = _styleFormat.Alignment;
                alignment.Indent = value;
                _styleFormat.Alignment = alignment;
                alignment = _changedFormat.Alignment;
                alignment.Indent = value;
                _changedFormat.Alignment = alignment;
            }
        }

        /// <summary>
        /// Degrees from -90 to 90, or 255 for stacked (vertical) text; null when not set.
        /// </summary>
        internal int? TextRotation
        {
            get { return _styleFormat.Alignment.IsSet(AlignmentAttributes.Orientation) ? (int?)_styleFormat.Alignment.TextRotation : null; }
            set
            {
                if (value.HasValue)
                {
                    Alignment alignment = _styleFormat.Alignment;
                    alignment.TextRotation = value.Value;
                    _styleFormat.Alignment = alignment;
                    alignment = _changedFormat.Alignment;
                    alignment.TextRotation = value.Value;
                    _changedFormat.Alignment = alignment;
                }
            }
        }

        internal bool? WrapText
        {
            get { return _styleFormat.Alignment.IsSet(AlignmentAttributes.WrapText) ? (bool?)_styleFormat.Alignment.WrapText : null; }
            set
            {
                if (value.HasValue)
                {
                    Alignment alignment = _styleFormat.Alignment;
                    alignment.WrapText = value.Value;
                    _styleFormat.Alignment = alignment;
                    alignment = _changedFormat.Alignment;
                    alignment.WrapText = value.Value;
                    _changedFormat.Alignment = alignment;
                }
            }
        }

        internal bool? ShrinkToFit
        {
            get { return _styleFormat.Alignment.IsSet(AlignmentAttributes.ShrinkToFit) ? (bool?)_styleFormat.Alignment.ShrinkToFit : null; }
            set
            {
                if (value.HasValue)
                {
                    Alignment alignment = _styleFormat.Alignment;
                    alignment.ShrinkToFit = value.Value;
                    _styleFormat.Alignment = alignment;
                    alignment = _changedFormat.Alignment;
                    alignment.ShrinkToFit = value.Value;
                    _changedFormat.Alignment = alignment;
                }
            }
        }

        #endregion

        #region Fill and border

        internal Fill Fill
        {
            get { return _styleFormat.Fill; }
            // The same Fill value goes to both formats. The tab passes a whole fill, so every fill
            // attribute it holds is recorded.
            set { _changedFormat.Fill = _styleFormat.Fill = value; }
        }

        internal Border Border
        {
            // Read-only; border changes go through SetBorderLine so that the changed border is
            // kept in step.
            get { return _styleFormat.Border; }
        }

        /// <summary>
        /// Sets one line of the border (an edge, a diagonal or the lines inside a block). A cell
        /// has one diagonal line, drawn up, down or both, so setting either diagonal records both
        /// directions as the border now has them.
        /// </summary>
        internal void SetBorderLine(BordersIndex index, BorderLine line)
        {
            // The line goes into the shown border first, so the diagonal case below can read the
            // combined state from it.
            Border border = _styleFormat.Border;
            border[index] = line;
            _styleFormat.Border = border;
            Border changed = _changedFormat.Border;
            // Example: the cells already have a down diagonal and the user sets an up one. The
            // changed border then records the line and both directions, not only the up one.
            if (index == BordersIndex.DiagonalUp || index == BordersIndex.DiagonalDown)
            {
                // An empty diagonal line is recorded as NoLine, so the diagonal is set explicitly
                // instead of being left out.
                changed.Diagonal = border.Diagonal.IsEmpty() ? BorderLine.NoLine : border.Diagonal;
                changed.DiagonalUp = border.DiagonalUp;
                changed.DiagonalDown = border.DiagonalDown;
            }
            else
            {
                // Edges and inside lines are recorded one by one, so only the ones set here reach
                // the range.
                changed[index] = line;
            }
            _changedFormat.Border = changed;
        }

        #endregion
    }
}
