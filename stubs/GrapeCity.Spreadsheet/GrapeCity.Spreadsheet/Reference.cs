// Stands in for the spreadsheet engine (GrapeCity.Spreadsheet), which cannot be had: only what the parts call.
using System;

namespace GrapeCity.Spreadsheet
{
    /// <summary>
    /// A block of cells by zero-based bounds; -1 in both row bounds means whole columns, -1 in both
    /// column bounds whole rows.
    /// </summary>
    public partial struct Reference : IEquatable<Reference>
    {
        public static readonly Reference Empty = new Reference(-1, -1, -1, -1);

        public Reference(int row, int column, int row2, int column2)
        {
            Row = row;
            Column = column;
            Row2 = row2;
            Column2 = column2;
        }

        public int Row { get; set; }

        public int Column { get; set; }

        public int Row2 { get; set; }

        public int Column2 { get; set; }

        public bool IsEmpty
        {
            get { return Row == -1 && Column == -1 && Row2 == -1 && Column2 == -1; }
        }

        public bool Equals(Reference other)
        {
            return Row == other.Row && Column == other.Column && Row2 == other.Row2 && Column2 == other.Column2;
        }

        public override bool Equals(object obj)
        {
            return obj is Reference other && Equals(other);
        }

        public override int GetHashCode()
        {
            return HashCode.Combine(Row, Column, Row2, Column2);
        }

        public static bool operator ==(Reference left, Reference right)
        {
            return left.Equals(right);
        }

        public static bool operator !=(Reference left, Reference right)
        {
            return !left.Equals(right);
        }
    }
}
