// Stands in for the spreadsheet engine (GrapeCity.Spreadsheet), which cannot be had: only what the parts call.
using System;

namespace GrapeCity.Spreadsheet
{
    /// <summary>How text sits in a cell.</summary>
    public partial struct Alignment : IEquatable<Alignment>
    {
        public static readonly Alignment Empty = new Alignment();

        public HorizontalAlignment HAlignment { get; set; }

        public VerticalAlignment VAlignment { get; set; }

        /// <summary>Degrees -90..90, or 255 for vertical (stacked) text.</summary>
        public int TextRotation { get; set; }

        public bool WrapText { get; set; }

        public bool ShrinkToFit { get; set; }

        public int Indent { get; set; }

        public bool Vertical
        {
            get { return TextRotation == 255; }
        }

        /// <summary>True once any attribute differs from the default.</summary>
        public bool IsSet
        {
            get { return !Equals(Empty); }
        }

        public bool IsEmpty()
        {
            return Equals(Empty);
        }

        public bool Equals(Alignment other)
        {
            return HAlignment == other.HAlignment && VAlignment == other.VAlignment && TextRotation == other.TextRotation
                && WrapText == other.WrapText && ShrinkToFit == other.ShrinkToFit && Indent == other.Indent;
        }

        public override bool Equals(object obj)
        {
            return obj is Alignment other && Equals(other);
        }

        public static bool operator ==(Alignment left, Alignment right)
        {
            return left.Equals(right);
        }

        public static bool operator !=(Alignment left, Alignment right)
        {
            return !left.Equals(right);
        }

        public override int GetHashCode()
        {
            return HashCode.Combine(HAlignment, VAlignment, TextRotation, WrapText, ShrinkToFit, Indent);
        }
    }
}
