// Stands in for the spreadsheet engine, which cannot be had: only what the parts call.
using System;
using System.Linq;

namespace GrapeCity.Spreadsheet
{
    /// <summary>A gradient cell fill: linear at an angle, or a path gradient from a rectangle (0..1 bounds).</summary>
    public sealed partial class GradientFillEffect : IEquatable<GradientFillEffect>
    {
        private readonly GradientStop[] _stops;

        private GradientFillEffect(GradientType type, double degree, double left, double top, double right, double bottom, GradientStop[] stops)
        {
            GradientType = type;
            Degree = degree;
            Left = left;
            Top = top;
            Right = right;
            Bottom = bottom;
            _stops = (stops ?? new GradientStop[0]).OrderBy(s => s.Position).ToArray();
        }

        /// <summary>A linear gradient with no stops.</summary>
        public static readonly GradientFillEffect Empty = new GradientFillEffect(GradientType.Linear, 0, 0, 0, 0, 0, null);

        public static GradientFillEffect Create(double degree, GradientStop[] stops)
        {
            return new GradientFillEffect(GradientType.Linear, degree, 0, 0, 0, 0, stops);
        }

        public static GradientFillEffect Create(double left, double top, double right, double bottom, GradientStop[] stops)
        {
            return new GradientFillEffect(GradientType.Path, 0, left, top, right, bottom, stops);
        }

        public GradientType GradientType { get; }

        public double Degree { get; }

        public double Left { get; }

        public double Top { get; }

        public double Right { get; }

        public double Bottom { get; }

        public int Count
        {
            get { return _stops.Length; }
        }

        public System.Collections.Generic.IReadOnlyList<GradientStop> ColorStops
        {
            get { return _stops; }
        }

        public GradientStop this[int index]
        {
            get { return _stops[index]; }
        }

        public bool Equals(GradientFillEffect other)
        {
            return other != null && GradientType == other.GradientType && Degree == other.Degree && Left == other.Left && Top == other.Top
                && Right == other.Right && Bottom == other.Bottom && _stops.SequenceEqual(other._stops);
        }

        public override bool Equals(object obj)
        {
            return Equals(obj as GradientFillEffect);
        }

        public override int GetHashCode()
        {
            return HashCode.Combine(GradientType, Degree, Left, Top, Right, Bottom, _stops.Length);
        }
    }
}
