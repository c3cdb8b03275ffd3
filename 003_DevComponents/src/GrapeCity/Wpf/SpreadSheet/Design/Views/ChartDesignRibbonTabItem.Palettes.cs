using GrapeCity.Core;

namespace GrapeCity.Wpf.SpreadSheet.Design.Views
{
    partial class ChartDesignRibbonTabItem
    {
        private const int FirstColorfulStyle = 10;
        private const int FirstMonochromaticStyle = 14;
        private const int MonochromaticGrayPalette = 6;

        private static readonly ThemeColors[] Accents =
        {
            ThemeColors.Accent1, ThemeColors.Accent2, ThemeColors.Accent3,
            ThemeColors.Accent4, ThemeColors.Accent5, ThemeColors.Accent6,
        };

        /// <summary>
        /// Accent orders of the four colourful palettes; each palette repeats its accents at 60%
        /// luminance after the full colours.
        /// </summary>
        private static readonly int[][] ColorfulAccents =
        {
            new[] { 0, 1, 2, 3, 4, 5 },
            new[] { 1, 3, 5 },
            new[] { 2, 4, 0 },
            new[] { 5, 4, 3 },
        };

        /// <summary>
        /// Luminance steps of a monochromatic palette, from dark to light.
        /// </summary>
        private static readonly double[] MonochromaticSteps = { 0.5, 0.65, 0.8, 1.0 };

        /// <summary>
        /// The colours of a palette of the Change Colors gallery and, in index, the chart colour
        /// style it applies: colourful palettes 0 to 3 are styles 10 to 13, monochromatic palettes
        /// 0 to 12 styles 14 to 26. Monochromatic 0 to 5 run from dark to light in accents 1 to 6,
        /// 6 is the grey of the text colour, and 7 to 12 run from light to dark in accents 1 to 6.
        /// </summary>
        private SchemeColor[] GetChartPalette(int palette, out int index, bool colorful)
        {
            if (colorful)
            {
                index = FirstColorfulStyle + palette;
                int[] accents = ColorfulAccents[palette];
                var colors = new SchemeColor[accents.Length == 6 ? 6 : accents.Length * 2];
                for (int i = 0; i < colors.Length; i++)
                {
                    colors[i] = CreateSchemeColor(Accents[accents[i % accents.Length]], i < accents.Length ? 1.0 : 0.6);
                }
                return colors;
            }

            index = FirstMonochromaticStyle + palette;
            ThemeColors baseColor = palette == MonochromaticGrayPalette
                ? ThemeColors.Text1
                : Accents[palette < MonochromaticGrayPalette ? palette : palette - MonochromaticGrayPalette - 1];
            bool darkToLight = palette <= MonochromaticGrayPalette;
            var steps = new SchemeColor[MonochromaticSteps.Length];
            for (int i = 0; i < steps.Length; i++)
            {
                double lumMod = MonochromaticSteps[darkToLight ? i : steps.Length - 1 - i];
                steps[i] = CreateSchemeColor(baseColor, lumMod);
            }
            return steps;
        }

        /// <summary>
        /// A theme colour with its luminance scaled (1 is the colour itself) and no shade (0), the
        /// two transforms the gallery's tooltips read.
        /// </summary>
        private static SchemeColor CreateSchemeColor(ThemeColors value, double lumMod)
        {
            var color = new SchemeColor(value, ColorTransformType.LumMod, lumMod);
            color.SetColorTransform(ColorTransformType.Shade, 0);
            return color;
        }
    }
}
