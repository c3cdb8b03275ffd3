using GrapeCity.Spreadsheet;

namespace GrapeCity.Wpf.SpreadSheet
{
    /// <summary>
    /// The cell data of one row of a viewport, filled on demand, and the row's own format.
    /// </summary>
    internal sealed class RowData
    {
        private readonly CellData[] _cells;
        private int _dataLength;

        /// <summary>
        /// The row's rendered format; a field so that the theme font can be resolved in place.
        /// </summary>
        internal StyleFormat Format;

        internal RowData(int length)
        {
            _cells = new CellData[length < 0 ? 0 : length];
        }

        /// <summary>
        /// The number of columns that hold cell data.
        /// </summary>
        internal int DataLength => _dataLength;

        internal int Length => _cells.Length;

        /// <summary>
        /// Gets or sets the data of a column; null when it has not been made yet or lies past the row.
        /// </summary>
        internal CellData this[int column]
        {
            get
            {
                return column >= 0 && column < _cells.Length ? _cells[column] : null;
            }
            set
            {
                if (column < 0 || column >= _cells.Length)
                {
                    return;
                }
                CellData old = _cells[column];
                if (old == null && value != null)
                {
                    _dataLength++;
                }
                else if (old != null && value == null)
                {
                    _dataLength--;
                }
                _cells[column] = value;
            }
        }
    }
}
