// Stands in for the spreadsheet engine, which can't be had: only the members the parts use.
using System;
using System.Collections.Generic;

namespace GrapeCity.Spreadsheet.Printing
{
    /// <summary>
    /// A paper size a page setup can print on; two sizes are equal when they are of the same kind.
    /// Width and height are of the sheet upright, in hundredths of an inch; a kind without known
    /// dimensions (custom among them) measures as Letter.
    /// </summary>
    public sealed partial class PaperSize : IEquatable<PaperSize>
    {
        internal PaperSize(PaperKind kind)
        {
            Kind = kind;
        }

        internal PaperKind Kind { get; }

        public int Width
        {
            get { return Dimensions().Item1; }
        }

        public int Height
        {
            get { return Dimensions().Item2; }
        }

        private static readonly Dictionary<PaperKind, Tuple<int, int>> Sizes = new Dictionary<PaperKind, Tuple<int, int>>
        {
            { PaperKind.Size1, Tuple.Create(850, 1100) },
            { PaperKind.Size2, Tuple.Create(850, 1100) },
            { PaperKind.Size3, Tuple.Create(1100, 1700) },
            { PaperKind.Size4, Tuple.Create(1700, 1100) },
            { PaperKind.Size5, Tuple.Create(850, 1400) },
            { PaperKind.Size6, Tuple.Create(550, 850) },
            { PaperKind.Size7, Tuple.Create(725, 1050) },
            { PaperKind.Size8, Tuple.Create(1169, 1654) },
            { PaperKind.Size9, Tuple.Create(827, 1169) },
            { PaperKind.A4Small, Tuple.Create(827, 1169) },
            { PaperKind.Size11, Tuple.Create(583, 827) },
            { PaperKind.Size12, Tuple.Create(984, 1390) },
            { PaperKind.Size13, Tuple.Create(717, 1012) },
            { PaperKind.Size20, Tuple.Create(412, 950) },
            { PaperKind.Size27, Tuple.Create(433, 866) },
            { PaperKind.Size28, Tuple.Create(638, 902) },
            { PaperKind.Size34, Tuple.Create(693, 984) },
            { PaperKind.Size37, Tuple.Create(387, 750) },
            { PaperKind.Size43, Tuple.Create(394, 583) },
        };

        private Tuple<int, int> Dimensions()
        {
            Tuple<int, int> size;
            return Sizes.TryGetValue(Kind, out size) ? size : Sizes[PaperKind.Size1];
        }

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
