/// <summary>
/// A block of cells by its first row and column and its row and column counts. -1 in Row and
/// RowCount marks whole columns, -1 in Column and ColumnCount whole rows, and all four -1 the
/// whole sheet.
/// </summary>
internal class CellRange
{
    public CellRange(int row, int column, int rowCount, int columnCount)
    {
        Row = row;
        Column = column;
        RowCount = rowCount;
        ColumnCount = columnCount;
    }

    public int Row { get; }

    public int Column { get; }

    public int RowCount { get; }

    public int ColumnCount { get; }
}
