// Stands in for the spreadsheet engine (GrapeCity.Spreadsheet), which cannot be had: only what the parts call.
using System;

namespace GrapeCity.Spreadsheet
{
    /// <summary>The four edges and two diagonals of a cell border.</summary>
    public partial struct Border : IEquatable<Border>
    {
        public static readonly Border Empty = new Border(BorderLine.Empty, BorderLine.Empty, BorderLine.Empty, BorderLine.Empty, BorderLine.Empty, BorderLine.Empty);

        public static readonly Border NoBorder = new Border(BorderLine.NoLine, BorderLine.NoLine, BorderLine.NoLine, BorderLine.NoLine, BorderLine.NoLine, BorderLine.NoLine);

        public Border(BorderLine left, BorderLine top, BorderLine right, BorderLine bottom, BorderLine diagonalUp, BorderLine diagonalDown)
        {
            Left = left;
            Top = top;
            Right = right;
            Bottom = bottom;
            DiagonalUp = diagonalUp;
            DiagonalDown = diagonalDown;
        }

        public BorderLine Left { get; set; }

        public BorderLine Top { get; set; }

        public BorderLine Right { get; set; }

        public BorderLine Bottom { get; set; }

        public BorderLine DiagonalUp { get; set; }

        public BorderLine DiagonalDown { get; set; }

        public bool IsEmpty()
        {
            return Equals(Empty) || Equals(new Border());
        }

        public BorderLine this[BordersIndex index]
        {
            get
            {
                switch (index)
                {
                    case BordersIndex.EdgeLeft: return Left;
                    case BordersIndex.EdgeTop: return Top;
                    case BordersIndex.EdgeRight: return Right;
                    case BordersIndex.EdgeBottom: return Bottom;
                    case BordersIndex.DiagonalUp: return DiagonalUp;
                    case BordersIndex.DiagonalDown: return DiagonalDown;
                    default: return BorderLine.Empty;
                }
            }
            set
            {
                switch (index)
                {
                    case BordersIndex.EdgeLeft: Left = value; break;
                    case BordersIndex.EdgeTop: Top = value; break;
                    case BordersIndex.EdgeRight: Right = value; break;
                    case BordersIndex.EdgeBottom: Bottom = value; break;
                    case BordersIndex.DiagonalUp: DiagonalUp = value; break;
                    case BordersIndex.DiagonalDown: DiagonalDown = value; break;
                }
            }
        }

        public bool Equals(Border other)
        {
            return Left == other.Left && Top == other.Top && Right == other.Right && Bottom == other.Bottom && DiagonalUp == other.DiagonalUp && DiagonalDown == other.DiagonalDown;
        }

        public override bool Equals(object obj)
        {
            return obj is Border other && Equals(other);
        }

        public override int GetHashCode()
        {
            return HashCode.Combine(Left, Top, Right, Bottom, DiagonalUp, DiagonalDown);
        }

        public static bool operator ==(Border left, Border right)
        {
            return left.Equals(right);
        }

        public static bool operator !=(Border left, Border right)
        {
            return !left.Equals(right);
        }
    }
}
