/*
 * Checks the gradient FillEffectHelper.GetGradientFillEffect builds for a FillEffect variant and
 * two colours. The test reads its type, angle, edges and colour stops, which the indexer returns
 * in order.
 */
using GrapeCity.Spreadsheet;
using GrapeCity.Wpf.SpreadSheet.Dialogs;
using Xunit;

namespace Spreadsheet.Tests.Part1
{
    public class FillEffectHelperTests
    {
        [Fact]
        public void StraightVariantsRunOneWayBackOrThereAndBack()
        {
            var red = Color.FromArgb(255, 0, 0);
            var blue = Color.FromArgb(0, 0, 255);
            GradientFillEffect first = FillEffectHelper.GetGradientFillEffect(FillEffect.Vertical1, red, blue);
            GradientFillEffect second = FillEffectHelper.GetGradientFillEffect(FillEffect.Vertical2, red, blue);
            GradientFillEffect third = FillEffectHelper.GetGradientFillEffect(FillEffect.DiagonalDown3, red, blue);

            Assert.Equal(GradientType.Linear, first.GradientType);
            // Vertical1 runs at 0 degrees with stops red then blue, and Vertical2 runs the other
            // way at 180. DiagonalDown3 at 135 degrees has three stops, red, blue, red, going
            // there and back.
            Assert.Equal(0, first.Degree);
            Assert.Equal(180, second.Degree);
            Assert.Equal(new[] { red, blue }, new[] { first[0].Color, first[1].Color });
            Assert.Equal(135, third.Degree);
            Assert.Equal(new[] { red, blue, red }, new[] { third[0].Color, third[1].Color, third[2].Color });
        }

        [Fact]
        public void CentreVariantIsPathFromTheMiddle()
        {
            // Only the gradient's shape is checked here, so the colours passed are empty and
            // automatic.
            GradientFillEffect centre = FillEffectHelper.GetGradientFillEffect(FillEffect.FromCenter, Color.Empty, Color.Auto);
            Assert.Equal(GradientType.Path, centre.GradientType);
            // All four edges at 0.5 put the path's focus at the middle.
            Assert.Equal(new[] { 0.5, 0.5, 0.5, 0.5 }, new[] { centre.Left, centre.Top, centre.Right, centre.Bottom });
            Assert.Equal(2, centre.Count);
        }
    }
}
