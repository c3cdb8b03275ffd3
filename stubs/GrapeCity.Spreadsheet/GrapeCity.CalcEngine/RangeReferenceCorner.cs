// Stands in for the spreadsheet engine, which cannot be had: only what the parts call.
namespace GrapeCity.CalcEngine
{
    /// <summary>One corner of a range reference with which of its parts are relative.</summary>
    public partial struct RangeReferenceCorner
    {
        public RangeReferenceCorner(int row, int column, CellRelation relation)
        {
            Row = row;
            Column = column;
            Relation = relation;
        }

        public int Row { get; }

        public int Column { get; }

        public CellRelation Relation { get; }
    }
}
