// Stands in for the spreadsheet engine, which cannot be had: only what the parts call.
using System;

namespace GrapeCity.Spreadsheet
{
    /// <summary>One cell by zero-based row and column.</summary>
    public partial struct CellReference : IEquatable<CellReference>
    {
        public static readonly CellReference Empty = new CellReference(-1, -1);

        public CellReference(int row, int column)
        {
            Row = row;
            Column = column;
        }

        public int Row { get; set; }

        public int Column { get; set; }

        public bool IsEmpty()
        {
            return Row == -1 && Column == -1;
        }

        public bool Equals(CellReference other)
        {
            return Row == other.Row && Column == other.Column;
        }

        public override bool Equals(object obj)
        {
            return obj is CellReference other && Equals(other);
        }

        public override int GetHashCode()
        {
            return HashCode.Combine(Row, Column);
        }

        public static bool operator ==(CellReference left, CellReference right)
        {
            return left.Equals(right);
        }

        public static bool operator !=(CellReference left, CellReference right)
        {
            return !left.Equals(right);
        }
    }
}
