using GrapeCity.Spreadsheet;

namespace GrapeCity.Wpf.SpreadSheet.CellType
{
    /// <summary>
    /// What a cell type's command receives: the sheet and cell whose element was used, and the
    /// command parameter the cell type was given.
    /// </summary>
    public class CellCommandParameter
    {
        public CellCommandParameter(IWorksheet worksheet, int row, int column, object customCommandParameter)
        {
            Worksheet = worksheet;
            Row = row;
            Column = column;
            CustomCommandParameter = customCommandParameter;
        }

        public IWorksheet Worksheet { get; }

        public int Row { get; }

        public int Column { get; }

        public object CustomCommandParameter { get; }
    }
}
