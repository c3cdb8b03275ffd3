// Stands in for the spreadsheet engine, which cannot be had: only what the parts call.
using System;

namespace GrapeCity.Spreadsheet
{
    /// <summary>A cell fill: a pattern with its pattern and background colors, or a gradient.</summary>
    public partial struct Fill : IEquatable<Fill>
    {
        public static readonly Fill Empty = new Fill();

        public static readonly Fill NoFill = new Fill(PatternType.None, Color.Empty, Color.Empty);

        public Fill(PatternType patternType, Color patternColor, Color backgroundColor)
        {
            PatternType = patternType;
            PatternColor = patternColor;
            BackgroundColor = backgroundColor;
            GradientEffect = null;
            IsSet = true;
        }

        public Fill(GradientFillEffect gradientEffect)
        {
            PatternType = PatternType.None;
            PatternColor = Color.Empty;
            BackgroundColor = Color.Empty;
            GradientEffect = gradientEffect;
            IsSet = true;
        }

        private bool IsSet { get; set; }

        public PatternType PatternType { get; set; }

        public Color PatternColor { get; set; }

        public Color BackgroundColor { get; set; }

        public GradientFillEffect GradientEffect { get; set; }

        public bool HasGradientEffect
        {
            get { return GradientEffect != null; }
        }

        public bool IsEmpty()
        {
            return !IsSet;
        }

        public bool IsNoFill()
        {
            return IsSet && PatternType == PatternType.None && GradientEffect == null;
        }

        /// <summary>Exchanges the pattern and background colors.</summary>
        public void SwapColors()
        {
            var pattern = PatternColor;
            PatternColor = BackgroundColor;
            BackgroundColor = pattern;
        }

        public bool Equals(Fill other)
        {
            return IsSet == other.IsSet && PatternType == other.PatternType && PatternColor == other.PatternColor
                && BackgroundColor == other.BackgroundColor && Equals(GradientEffect, other.GradientEffect);
        }

        public override bool Equals(object obj)
        {
            return obj is Fill other && Equals(other);
        }

        public override int GetHashCode()
        {
            return HashCode.Combine(IsSet, PatternType, PatternColor, BackgroundColor, GradientEffect);
        }

        public static bool operator ==(Fill left, Fill right)
        {
            return left.Equals(right);
        }

        public static bool operator !=(Fill left, Fill right)
        {
            return !left.Equals(right);
        }
    }
}
