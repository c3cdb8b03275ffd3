// Stands in for the spreadsheet engine, which cannot be had: only what the parts call.
using System;

namespace GrapeCity.CalcEngine
{
    /// <summary>
    /// A range as a formula refers to it: zero-based bounds (-1 for whole rows or columns) and,
    /// per corner, whether the row and column are relative.
    /// </summary>
    public partial struct RangeReference : IEquatable<RangeReference>
    {
        public static readonly RangeReference Empty = new RangeReference(-2, -2, CellRelation.None, -2, -2, CellRelation.None);

        public RangeReference(int row, int column, CellRelation relation, int row2, int column2, CellRelation relation2)
        {
            TopLeft = new RangeReferenceCorner(row, column, relation);
            BottomRight = new RangeReferenceCorner(row2, column2, relation2);
        }

        /// <summary>A single cell.</summary>
        public RangeReference(int row, int column, CellRelation relation)
            : this(row, column, relation, row, column, relation)
        {
        }

        public RangeReferenceCorner TopLeft { get; }

        public RangeReferenceCorner BottomRight { get; }

        public int Row
        {
            get { return TopLeft.Row; }
        }

        public int Column
        {
            get { return TopLeft.Column; }
        }

        public int Row2
        {
            get { return BottomRight.Row; }
        }

        public int Column2
        {
            get { return BottomRight.Column; }
        }

        public bool IsWholeRow
        {
            get { return Column == -1 && Column2 == -1 && Row >= 0; }
        }

        public bool IsWholeColumn
        {
            get { return Row == -1 && Row2 == -1 && Column >= 0; }
        }

        public bool IsEmpty()
        {
            return Equals(Empty);
        }

        /// <summary>
        /// Moves the relative parts by the offsets (keeping absolute parts and -1 bounds), without
        /// reordering the corners; used to express a reference relative to a cell.
        /// </summary>
        public RangeReference ToContextWithoutReorder(int rowOffset, int columnOffset)
        {
            return new RangeReference(
                Move(TopLeft.Row, rowOffset, (TopLeft.Relation & CellRelation.Row) != 0),
                Move(TopLeft.Column, columnOffset, (TopLeft.Relation & CellRelation.Column) != 0),
                TopLeft.Relation,
                Move(BottomRight.Row, rowOffset, (BottomRight.Relation & CellRelation.Row) != 0),
                Move(BottomRight.Column, columnOffset, (BottomRight.Relation & CellRelation.Column) != 0),
                BottomRight.Relation);
        }

        private static int Move(int index, int offset, bool relative)
        {
            return index == -1 || !relative ? index : index + offset;
        }

        public bool Equals(RangeReference other)
        {
            return TopLeft.Equals(other.TopLeft) && BottomRight.Equals(other.BottomRight);
        }

        public override bool Equals(object obj)
        {
            return obj is RangeReference other && Equals(other);
        }

        public override int GetHashCode()
        {
            return HashCode.Combine(TopLeft, BottomRight);
        }
    }
}
