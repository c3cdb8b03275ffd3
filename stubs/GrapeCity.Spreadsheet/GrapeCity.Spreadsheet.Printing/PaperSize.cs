// Stands in for the spreadsheet engine, which can't be had: only the members the parts use.
using System;

namespace GrapeCity.Spreadsheet.Printing
{
    /// <summary>A paper size a page setup can print on; two sizes are equal when they are of the same kind.</summary>
    public sealed partial class PaperSize : IEquatable<PaperSize>
    {
        internal PaperSize(PaperKind kind)
        {
            Kind = kind;
        }

        internal PaperKind Kind { get; }

        public bool Equals(PaperSize other)
        {
            return !ReferenceEquals(other, null) && other.Kind == Kind;
        }

        public override bool Equals(object obj)
        {
            return Equals(obj as PaperSize);
        }

        public override int GetHashCode()
        {
            return (int)Kind;
        }

        public static bool operator ==(PaperSize left, PaperSize right)
        {
            return ReferenceEquals(left, null) ? ReferenceEquals(right, null) : left.Equals(right);
        }

        public static bool operator !=(PaperSize left, PaperSize right)
        {
            return !(left == right);
        }
    }
}
