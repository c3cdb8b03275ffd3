using System.Collections.Generic;
using GrapeCity.Spreadsheet;
using GrapeCity.Wpf.SpreadSheet.Dialogs;

namespace GrapeCity.Wpf.SpreadSheet.Commands
{
    /// <summary>
    /// Applies the format chosen in Format Cells to a range.
    /// </summary>
    internal static class StyleFormatApplier
    {
        /// <summary>
        /// Sets on the range the parts the format carries whose tab was changed, and merges or
        /// unmerges the cells when that was chosen on a changed Alignment tab. The parts of
        /// unchanged tabs stay as each cell has them.
        /// </summary>
        internal static void Apply(IRange range, StyleFormat format, ICollection<FormatCellsTabs> changedTabs, bool? merge)
        {
            if (changedTabs.Contains(FormatCellsTabs.Number) && !format.NumberFormat.IsEmpty())
            {
                range.NumberFormat = format.NumberFormatCode;
            }
            Alignment alignment = changedTabs.Contains(FormatCellsTabs.Alignment) ? format.Alignment : Alignment.Empty;
            if (alignment.IsSet(AlignmentAttributes.HorizontalAlignment))
            {
                range.HorizontalAlignment = alignment.HAlignment;
            }
            if (alignment.IsSet(AlignmentAttributes.VerticalAlignment))
            {
                range.VerticalAlignment = alignment.VAlignment;
            }
            if (alignment.IsSet(AlignmentAttributes.Indent))
            {
                range.IndentLevel = alignment.Indent;
            }
            if (alignment.IsSet(AlignmentAttributes.Orientation))
            {
                range.Orientation = alignment.TextRotation;
            }
            if (alignment.IsSet(AlignmentAttributes.WrapText))
            {
                range.WrapText = alignment.WrapText;
            }
            if (alignment.IsSet(AlignmentAttributes.ShrinkToFit))
            {
                range.ShrinkToFit = alignment.ShrinkToFit;
            }
            if (changedTabs.Contains(FormatCellsTabs.Font) && !format.Font.IsEmpty())
            {
                range.Font.ApplyFont(format.Font);
            }
            if (changedTabs.Contains(FormatCellsTabs.Border) && !format.Border.IsEmpty())
            {
                range.Borders.ApplyBorder(format.Border);
            }
            if (changedTabs.Contains(FormatCellsTabs.Fill) && !format.Fill.IsEmpty())
            {
                range.Interior.ApplyInterior(format.Fill);
            }
            if (changedTabs.Contains(FormatCellsTabs.Protection) && !format.Protection.IsEmpty())
            {
                range.Locked = format.Protection.Locked;
            }
            if (changedTabs.Contains(FormatCellsTabs.Alignment) && merge.HasValue && merge != range.MergeCells)
            {
                if (merge.Value)
                {
                    range.Merge();
                }
                else
                {
                    range.UnMerge();
                }
            }
        }
    }
}
