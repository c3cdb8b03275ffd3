// Stands in for the spreadsheet engine, which cannot be had: only what the parts call.
using System;
using System.Collections.Generic;
using GrapeCity.Spreadsheet;

namespace GrapeCity.Core
{
    /// <summary>A color of a chart or shape scheme: a theme color with the transforms it carries.</summary>
    public partial class SchemeColor
    {
        private readonly Dictionary<ColorTransformType, double> _transforms = new Dictionary<ColorTransformType, double>();

        public SchemeColor(ThemeColors themeColor, ColorTransformType? transform = null, double value = 0)
        {
            ThemeColor = themeColor;
            if (transform.HasValue)
            {
                _transforms[transform.Value] = value;
            }
        }

        public ThemeColors ThemeColor { get; }

        /// <summary>The value of a transform the color has, or null.</summary>
        public double? GetColorTransform(ColorTransformType type)
        {
            double value;
            return _transforms.TryGetValue(type, out value) ? value : (double?)null;
        }

        /// <summary>Gives the color a transform, or a new value for one it has.</summary>
        public void SetColorTransform(ColorTransformType type, double value)
        {
            _transforms[type] = value;
        }

        /// <summary>
        /// As a cell color: a tint lightens and a shade darkens by its value (0 leaves the color),
        /// a luminance scale of 1 and an offset of 0 leave it.
        /// </summary>
        public Color ToColor()
        {
            double tint = 0;
            foreach (KeyValuePair<ColorTransformType, double> transform in _transforms)
            {
                switch (transform.Key)
                {
                    case ColorTransformType.Shade:
                        tint -= transform.Value;
                        break;
                    case ColorTransformType.LumMod:
                        tint += transform.Value - 1;
                        break;
                    case ColorTransformType.Tint:
                    case ColorTransformType.LumOff:
                        tint += transform.Value;
                        break;
                }
            }
            return Color.FromThemeColor(ThemeColor, Math.Max(-1, Math.Min(1, tint)));
        }
    }
}
