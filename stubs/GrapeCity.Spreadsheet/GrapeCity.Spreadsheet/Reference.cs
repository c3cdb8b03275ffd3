// Stands in for the spreadsheet engine, which cannot be had: only what the parts call.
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

        public int RowCount
        {
            get { return Row2 - Row + 1; }
        }

        public int ColumnCount
        {
            get { return Column2 - Column + 1; }
        }

        public bool IsEmpty()
        {
            return Row == -1 && Column == -1 && Row2 == -1 && Column2 == -1;
        }

        /// <summary>Moves the block by rows and columns (-1 bounds stay).</summary>
        public void Offset(int rows, int columns)
        {
            if (Row != -1)
            {
                Row += rows;
                Row2 += rows;
            }
            if (Column != -1)
            {
                Column += columns;
                Column2 += columns;
            }
        }

        /// <summary>True when the cell lies inside; -1 bounds (whole rows or columns) match any index.</summary>
        public bool Contains(int row, int column)
        {
            return (Row == -1 || (row >= Row && row <= Row2)) && (Column == -1 || (column >= Column && column <= Column2));
        }

        public bool Contains(int row, int column, int row2, int column2)
        {
            return Contains(row, column) && Contains(row2, column2);
        }

        public bool Contains(Reference other)
        {
            return Contains(other.Row, other.Column, other.Row2, other.Column2);
        }

        public bool IsIntersected(int row, int column, int row2, int column2)
        {
            bool rows = Row == -1 || row == -1 || (row <= Row2 && row2 >= Row);
            bool columns = Column == -1 || column == -1 || (column <= Column2 && column2 >= Column);
            return !IsEmpty() && rows && columns;
        }

        /// <summary>The same as IsIntersected.</summary>
        public bool Overlaps(int row, int column, int row2, int column2)
        {
            return IsIntersected(row, column, row2, column2);
        }

        public bool IsIntersected(Reference other)
        {
            return IsIntersected(other.Row, other.Column, other.Row2, other.Column2);
        }

        /// <summary>The overlap of both blocks, or Empty.</summary>
        public Reference IntersectWith(ref Reference other)
        {
            if (!IsIntersected(other))
            {
                return Empty;
            }
            int row = Row == -1 ? other.Row : other.Row == -1 ? Row : Math.Max(Row, other.Row);
            int row2 = Row == -1 ? other.Row2 : other.Row == -1 ? Row2 : Math.Min(Row2, other.Row2);
            int column = Column == -1 ? other.Column : other.Column == -1 ? Column : Math.Max(Column, other.Column);
            int column2 = Column == -1 ? other.Column2 : other.Column == -1 ? Column2 : Math.Min(Column2, other.Column2);
            return new Reference(row, column, row2, column2);
        }

        /// <summary>The smallest block holding both.</summary>
        public Reference Union(int row, int column, int row2, int column2)
        {
            if (IsEmpty())
            {
                return new Reference(row, column, row2, column2);
            }
            return new Reference(Math.Min(Row, row), Math.Min(Column, column), Math.Max(Row2, row2), Math.Max(Column2, column2));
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
