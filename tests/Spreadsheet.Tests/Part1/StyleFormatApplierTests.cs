using System.Globalization;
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
        public void FormatCellsOkAppliesOnlyTheChangedTabs()
        {
            var sheet = Sheet();
            sheet.Cells["A1"].Interior.ApplyInterior(new Fill(PatternType.Solid, Color.Empty, Color.FromArgb(0, 255, 0)));
            sheet.Cells["A1"].NumberFormat = "0.00";
            sheet.Cells["B1"].NumberFormat = "0%";
            StyleFormat format = sheet.GetStyleFormat(0, 0, true);
            Font font = format.Font;
            font.Bold = true;
            format.Font = font;

            StyleFormatApplier.Apply(sheet.Cells["A1:B1"], format, new FormatCellsTabs[0], true);
            Assert.False(sheet.Cells["B1"].Font.Bold);
            Assert.Equal(PatternType.None, sheet.GetStyleFormat(0, 1, true).Fill.PatternType);

            StyleFormatApplier.Apply(sheet.Cells["A1:B1"], format, new[] { FormatCellsTabs.Font }, true);
            Assert.True(sheet.Cells["B1"].Font.Bold);
            Assert.Equal(PatternType.None, sheet.GetStyleFormat(0, 1, true).Fill.PatternType);
            Assert.Equal("0%", sheet.Cells["B1"].NumberFormat);
            Assert.NotEqual(true, sheet.Cells["A1:B1"].MergeCells);
        }

        [Fact]
        public void FillEffectsGradientStaysOnTheCellsUntilAnotherFill()
        {
            var sheet = Sheet();
            var gradient = new Fill(FillEffectHelper.GetGradientFillEffect(FillEffect.Horizontal1, Color.FromArgb(255, 0, 0), Color.FromArgb(0, 0, 255)));
            StyleFormatApplier.Apply(sheet.Cells["A1:B2"], new StyleFormat { Fill = gradient }, new[] { FormatCellsTabs.Fill }, null);
            Assert.Equal(gradient, sheet.GetStyleFormat(1, 1, false).Fill);

            var solid = new Fill(PatternType.Solid, Color.Empty, Color.FromArgb(0, 255, 0));
            StyleFormatApplier.Apply(sheet.Cells["B2"], new StyleFormat { Fill = solid }, new[] { FormatCellsTabs.Fill }, null);
            Assert.Equal(gradient, sheet.GetStyleFormat(0, 0, false).Fill);
            Assert.False(sheet.GetStyleFormat(1, 1, false).Fill.HasGradientEffect);
        }

        [Fact]
        public void RangeBorderEdgesGoToOuterCellsAndInsideLinesBetweenThem()
        {
            var sheet = Sheet();
            var line = new BorderLine(BorderLineStyle.Thin, Color.Empty);
            var outline = new StyleFormat { Border = new Border(line, line, line, line, BorderLine.Empty, false, false) };
            StyleFormatApplier.Apply(sheet.Cells["A1:C3"], outline, new[] { FormatCellsTabs.Border }, null);

            BorderLineStyle[] Edges(int row, int column)
            {
                Border border = sheet.GetStyleFormat(row, column, false).Border;
                return new[] { border.Left.Style, border.Top.Style, border.Right.Style, border.Bottom.Style };
            }
            var none = BorderLineStyle.None;
            var thin = BorderLineStyle.Thin;
            Assert.Equal(new[] { thin, thin, none, none }, Edges(0, 0));
            Assert.Equal(new[] { none, none, none, none }, Edges(1, 1));
            Assert.Equal(new[] { none, none, thin, thin }, Edges(2, 2));

            var inside = new StyleFormat { Border = new Border(BorderLine.Empty, BorderLine.Empty, BorderLine.Empty, BorderLine.Empty, BorderLine.Empty, false, false) { Horizontal = line, Vertical = line } };
            StyleFormatApplier.Apply(sheet.Cells["A1:C3"], inside, new[] { FormatCellsTabs.Border }, null);
            Assert.Equal(new[] { thin, thin, thin, thin }, Edges(1, 1));
            Assert.Equal(new[] { thin, thin, thin, thin }, Edges(0, 0));
            Assert.Equal(new[] { none, none, none, none }, Edges(0, 3));
        }

        [Fact]
        public void AProtectedSheetRefusesTheFormatBeforeAnyCellChanges()
        {
            var sheet = Sheet();
            sheet.Cells["B1"].Locked = false;
            ((ISheet)sheet).Protect(null);
            var format = new StyleFormat { Font = new Font { Bold = true } };

            // The Format Cells command shows the refusal the engine throws.
            Assert.Throws<System.InvalidOperationException>(() => StyleFormatApplier.Apply(sheet.Cells["A1:B1"], format, new[] { FormatCellsTabs.Font }, null));
            Assert.False(sheet.Cells["B1"].Font.Bold);
        }
    }
}
