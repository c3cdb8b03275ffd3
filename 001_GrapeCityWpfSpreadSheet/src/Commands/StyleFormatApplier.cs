using GrapeCity.Spreadsheet;

namespace GrapeCity.Wpf.SpreadSheet.Commands
{
    /// <summary>
    /// Applies the format chosen in Format Cells to a range.
    /// </summary>
    internal static class StyleFormatApplier
    {
        /// <summary>
        /// Sets on the range the settings the format carries (those the user changed), and merges
        /// or unmerges the cells when <paramref name="merge"/> differs from the range. What the
        /// format leaves unset stays as each cell has it.
        /// </summary>
        internal static void Apply(IRange range, StyleFormat format, bool? merge)
        {
            if (!format.NumberFormat.IsEmpty())
            {
                range.NumberFormat = format.NumberFormatCode;
            }
            Alignment alignment = format.Alignment;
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
            if (!format.Font.IsEmpty())
            {
                range.Font.ApplyFont(format.Font);
            }
            if (!format.Border.IsEmpty())
            {
                range.Borders.ApplyBorder(format.Border);
            }
            if (!format.Fill.IsEmpty())
            {
                range.Interior.ApplyInterior(format.Fill);
            }
            if (!format.Protection.IsEmpty())
            {
                range.Locked = format.Protection.Locked;
            }
            if (merge.HasValue && merge != range.MergeCells)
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
