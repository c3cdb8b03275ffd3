// Stands in for the spreadsheet engine, which cannot be had: only what the parts call.
using System;

namespace GrapeCity.Spreadsheet
{
    /// <summary>One edge of a cell border: a line style and a color.</summary>
    public partial struct BorderLine : IEquatable<BorderLine>
    {
        /// <summary>No border set (falls back to what lies beneath).</summary>
        public static readonly BorderLine Empty = new BorderLine(BorderLineStyle.Empty, Color.Empty);

        /// <summary>An explicit "no line".</summary>
        public static readonly BorderLine NoLine = new BorderLine(BorderLineStyle.None, Color.Empty);

        public BorderLine(BorderLineStyle style, Color color)
        {
            Style = style;
            Color = color;
        }

        public BorderLineStyle Style { get; set; }

        public Color Color { get; set; }

        public bool IsEmpty()
        {
            return Style == BorderLineStyle.Empty;
        }

        public bool IsNoLine()
        {
            return Style == BorderLineStyle.None;
        }

        public bool Equals(BorderLine other)
        {
            return Style == other.Style && Color == other.Color;
        }

        public override bool Equals(object obj)
        {
            return obj is BorderLine other && Equals(other);
        }

        public override int GetHashCode()
        {
            return HashCode.Combine(Style, Color);
        }

        public static bool operator ==(BorderLine left, BorderLine right)
        {
            return left.Equals(right);
        }

        public static bool operator !=(BorderLine left, BorderLine right)
        {
            return !left.Equals(right);
        }
    }
}
