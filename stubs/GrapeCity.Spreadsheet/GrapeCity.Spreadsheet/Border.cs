// Stands in for the spreadsheet engine, which cannot be had: only what the parts call.
using System;

namespace GrapeCity.Spreadsheet
{
    /// <summary>
    /// A cell border: four edges, one diagonal line drawn up and/or down, and the lines inside a
    /// block.
    /// </summary>
    public partial struct Border : IEquatable<Border>
    {
        public static readonly Border Empty = new Border(BorderLine.Empty, BorderLine.Empty, BorderLine.Empty, BorderLine.Empty, BorderLine.Empty, false, false);

        public static readonly Border NoBorder = new Border(BorderLine.NoLine, BorderLine.NoLine, BorderLine.NoLine, BorderLine.NoLine, BorderLine.NoLine, false, false);

        public Border(BorderLine left, BorderLine top, BorderLine right, BorderLine bottom, BorderLine diagonal, bool diagonalUp, bool diagonalDown)
        {
            Left = left;
            Top = top;
            Right = right;
            Bottom = bottom;
            Diagonal = diagonal;
            DiagonalUp = diagonalUp;
            DiagonalDown = diagonalDown;
            Horizontal = BorderLine.Empty;
            Vertical = BorderLine.Empty;
        }

        public BorderLine Left { get; set; }

        public BorderLine Top { get; set; }

        public BorderLine Right { get; set; }

        public BorderLine Bottom { get; set; }

        /// <summary>The diagonal line, drawn where DiagonalUp and DiagonalDown say.</summary>
        public BorderLine Diagonal { get; set; }

        public bool DiagonalUp { get; set; }

        public bool DiagonalDown { get; set; }

        /// <summary>The lines between the rows of a block.</summary>
        public BorderLine Horizontal { get; set; }

        /// <summary>The lines between the columns of a block.</summary>
        public BorderLine Vertical { get; set; }

        public bool IsEmpty()
        {
            return Equals(Empty) || Equals(new Border());
        }

        /// <summary>One line by index; a diagonal reads as no line unless drawn in that direction.</summary>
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
                    case BordersIndex.DiagonalUp: return DiagonalUp ? Diagonal : BorderLine.NoLine;
                    case BordersIndex.DiagonalDown: return DiagonalDown ? Diagonal : BorderLine.NoLine;
                    case BordersIndex.InsideHorizontal: return Horizontal;
                    case BordersIndex.InsideVertical: return Vertical;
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
                    case BordersIndex.DiagonalUp:
                        DiagonalUp = !value.IsEmpty() && !value.IsNoLine();
                        if (DiagonalUp) Diagonal = value;
                        break;
                    case BordersIndex.DiagonalDown:
                        DiagonalDown = !value.IsEmpty() && !value.IsNoLine();
                        if (DiagonalDown) Diagonal = value;
                        break;
                    case BordersIndex.InsideHorizontal: Horizontal = value; break;
                    case BordersIndex.InsideVertical: Vertical = value; break;
                }
            }
        }

        public bool Equals(Border other)
        {
            return Left == other.Left && Top == other.Top && Right == other.Right && Bottom == other.Bottom && Diagonal == other.Diagonal
                && DiagonalUp == other.DiagonalUp && DiagonalDown == other.DiagonalDown && Horizontal == other.Horizontal && Vertical == other.Vertical;
        }

        public override bool Equals(object obj)
        {
            return obj is Border other && Equals(other);
        }

        public override int GetHashCode()
        {
            return HashCode.Combine(Left, Top, Right, Bottom, Diagonal, DiagonalUp, DiagonalDown, HashCode.Combine(Horizontal, Vertical));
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
