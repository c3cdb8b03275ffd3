// Stands in for the spreadsheet engine, which cannot be had: only what the parts call.
using GrapeCity.Spreadsheet;

namespace GrapeCity.Core
{
    /// <summary>A color of a chart or shape scheme: a theme color with an optional transform.</summary>
    public partial class SchemeColor
    {
        public SchemeColor(ThemeColors themeColor, ColorTransformType? transform = null, double value = 0)
        {
            ThemeColor = themeColor;
            Transform = transform;
            Value = value;
        }

        public ThemeColors ThemeColor { get; }

        public ColorTransformType? Transform { get; }

        public double Value { get; }

        /// <summary>The value of a transform the color has, or null.</summary>
        public double? GetColorTransform(ColorTransformType type)
        {
            return Transform == type ? Value : (double?)null;
        }

        /// <summary>As a cell color: shades darken, luminance changes lighten or darken.</summary>
        public Color ToColor()
        {
            double tint = 0;
            switch (Transform)
            {
                case ColorTransformType.Shade:
                case ColorTransformType.LumMod:
                    tint = Value - 1;
                    break;
                case ColorTransformType.Tint:
                case ColorTransformType.LumOff:
                    tint = Value;
                    break;
            }
            return Color.FromThemeColor(ThemeColor, tint);
        }
    }
}
