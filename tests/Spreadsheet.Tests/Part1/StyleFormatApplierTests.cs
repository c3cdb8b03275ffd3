/*
 * Checks StyleFormatApplier.Apply, which writes a StyleFormat onto a range. The first two tests go
 * through FormatCellStyleInfo, the state behind the Format Cells dialog. There the dialog is
 * seeded from the first cell's format, the user's changes are made, and GetChangedFormat hands
 * Apply only what changed. The tests confirm that settings the user left alone survive on other
 * cells. The last test applies fills directly to show that a gradient stays until a later fill
 * replaces it.
 */
using System.Globalization;
using System.Linq;
using GrapeCity.Spreadsheet;
using GrapeCity.Wpf.SpreadSheet.Commands;
using GrapeCity.Wpf.SpreadSheet.Dialogs;
using Xunit;

namespace Spreadsheet.Tests.Part1
{
    public class StyleFormatApplierTests
    {
        private static Worksheet Sheet()
        {
            var set = new WorkbookSet(null, CultureInfo.InvariantCulture);
            return (Worksheet)set.Workbooks.Add().ActiveSheet;
        }

        [Fact]
        public void FormatCellsOkSetsOnlyTheSettingsTheUserChanged()
        {
            var sheet = Sheet();
            IRange b1 = sheet.Cells["B1"];
            Color red = Color.FromArgb(255, 0, 0);
            // B1 differs from A1 in font, alignment, wrap, rotation and number format. Any of
            // these copied over from A1 would show up in the asserts.
            b1.Font.ApplyFont(new Font { Name = "Arial", Size = 14, Italic = true, Color = red });
            b1.VerticalAlignment = VerticalAlignment.Top;
            b1.WrapText = true;
            b1.Orientation = 45;
            b1.NumberFormat = "0%";
            IRange range = sheet.Cells["A1:B1"];
            // The dialog starts from the first cell's format; the user picks Bold and centres.
            var info = new FormatCellStyleInfo(null, range, sheet.GetStyleFormat(0, 0, true), false, null);
            info.Bold = true;
            info.HorizontalAlignment = HorizontalAlignment.Center;

            // Only bold and the horizontal alignment were changed, so these are the only settings
            // written across A1:B1.
            StyleFormatApplier.Apply(range, info.GetChangedFormat(), info.IsMergedCell);
            StyleFormat format = sheet.GetStyleFormat(0, 1, true);
            Assert.True(format.Font.Bold);
            Assert.Equal(("Arial", 14.0, true, red), (format.Font.Name, format.Font.Size, format.Font.Italic, format.Font.Color));
            Assert.Equal(HorizontalAlignment.Center, format.Alignment.HAlignment);
            Assert.Equal((VerticalAlignment.Top, true, 45), (format.Alignment.VAlignment, format.Alignment.WrapText, format.Alignment.TextRotation));
            Assert.Equal("0%", b1.NumberFormat);
            // NotEqual(true, …) passes for any value other than true, so the check is only that
            // the cells were not merged.
            Assert.NotEqual(true, range.MergeCells);
        }

        [Fact]
        public void ABorderEdgeSetOnARangeLeavesTheCellsOtherEdges()
        {
            var sheet = Sheet();
            var thin = new BorderLine(BorderLineStyle.Thin, Color.Empty);
            var thick = new BorderLine(BorderLineStyle.Thick, Color.Empty);
            // A1 gets a thin right edge and B1 a thick top edge, matching the edges the later
            // asserts read.
            sheet.Cells["A1"].Borders.ApplyBorder(new Border(BorderLine.Empty, BorderLine.Empty, thin, BorderLine.Empty, BorderLine.Empty, false, false));
            sheet.Cells["B1"].Borders.ApplyBorder(new Border(BorderLine.Empty, thick, BorderLine.Empty, BorderLine.Empty, BorderLine.Empty, false, false));
            IRange range = sheet.Cells["A1:C1"];
            var info = new FormatCellStyleInfo(null, range, sheet.GetStyleFormat(0, 0, true), false, null);
            // The tab shows the block's outline, on which A1's right edge is not.
            Assert.Equal(BorderLineStyle.None, info.Border.Right.Style);
            // Only the bottom edge is set. The right, top and inside edges stay untouched.
            info.SetBorderLine(BordersIndex.EdgeBottom, thin);

            StyleFormatApplier.Apply(range, info.GetChangedFormat(), info.IsMergedCell);
            Border Edges(int column) => sheet.GetStyleFormat(0, column, false).Border;
            // The bottom line reaches every cell in A1:C1. A1 keeps its own right edge and B1 its
            // top edge. C1's right edge stays empty because the outline's right edge was never
            // changed.
            Assert.Equal(new[] { BorderLineStyle.Thin, BorderLineStyle.Thin, BorderLineStyle.Thin }, new[] { 0, 1, 2 }.Select(c => Edges(c).Bottom.Style));
            Assert.Equal(BorderLineStyle.Thin, Edges(0).Right.Style);
            Assert.Equal(BorderLineStyle.Thick, Edges(1).Top.Style);
            Assert.Equal(BorderLineStyle.None, Edges(2).Right.Style);
        }

        [Fact]
        public void FillEffectsGradientStaysOnTheCellsUntilAnotherFill()
        {
            var sheet = Sheet();
            var gradient = new Fill(FillEffectHelper.GetGradientFillEffect(FillEffect.Horizontal1, Color.FromArgb(255, 0, 0), Color.FromArgb(0, 0, 255)));
            // The third argument is null here because there is no dialog state to pass.
            StyleFormatApplier.Apply(sheet.Cells["A1:B2"], new StyleFormat { Fill = gradient }, null);
            Assert.Equal(gradient, sheet.GetStyleFormat(1, 1, false).Fill);

            var solid = new Fill(PatternType.Solid, Color.Empty, Color.FromArgb(0, 255, 0));
            StyleFormatApplier.Apply(sheet.Cells["B2"], new StyleFormat { Fill = solid }, null);
            // A1 still has the gradient, while B2 has only the solid fill. So the second Apply
            // replaced the fill on B2 alone.
            Assert.Equal(gradient, sheet.GetStyleFormat(0, 0, false).Fill);
            Assert.False(sheet.GetStyleFormat(1, 1, false).Fill.HasGradientEffect);
        }
    }
}
