namespace GrapeCity.Wpf.SpreadSheet
{
    /// <summary>
    /// The parts of the control a point can lie in.
    /// </summary>
    public enum SpreadsheetAreas
    {
        None,
        Cells,
        ColumnHeader,
        RowHeader,
        Corner,
    }

    /// <summary>
    /// Where a point of the control lies: the area and, in the cells, the model cell.
    /// </summary>
    public struct SpreadsheetLocation
    {
        public static readonly SpreadsheetLocation None = new SpreadsheetLocation(SpreadsheetAreas.None, -1, -1);

        public SpreadsheetLocation(SpreadsheetAreas area, int row, int column)
        {
            Area = area;
            Row = row;
            Column = column;
        }

        public SpreadsheetAreas Area { get; }

        /// <summary>The model row; -1 outside the cells.</summary>
        public int Row { get; }

        public int Column { get; }

        /// <summary>Whether the location names no cell (a header, the corner or outside).</summary>
        public bool IsEmpty()
        {
            return Row < 0 || Column < 0;
        }
    }
}
