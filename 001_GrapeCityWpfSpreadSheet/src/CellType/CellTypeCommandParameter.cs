using GrapeCity.Spreadsheet;

namespace GrapeCity.Wpf.SpreadSheet.CellType
{
    /// <summary>
    /// The cell a <see cref="ICellTypeCommand"/> acts on. Row is -1 for the new data row.
    /// </summary>
    public sealed class CellTypeCommandParameter
    {
        public CellTypeCommandParameter(Worksheet worksheet, int row, int column)
        {
            Worksheet = worksheet;
            Row = row;
            Column = column;
        }

        public Worksheet Worksheet { get; }

        public int Row { get; }

        public int Column { get; }
    }
}
