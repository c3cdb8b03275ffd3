using System.Collections.Generic;

namespace GrapeCity.Wpf.SpreadSheet
{
    /// <summary>
    /// The rows of a viewport, by view row index. Only the rows asked for are kept, so a sheet of a
    /// million rows costs nothing until it is painted.
    /// </summary>
    internal class RowDataCollection
    {
        private readonly Dictionary<int, RowData> _rows = new Dictionary<int, RowData>();

        internal RowDataCollection(int rowCount)
        {
            RowCount = rowCount;
        }

        /// <summary>
        /// The number of rows of the sheet the viewport shows.
        /// </summary>
        internal int RowCount { get; }

        /// <summary>
        /// Gets or sets the data of a row; null when none has been made.
        /// </summary>
        internal RowData this[int row]
        {
            get
            {
                _rows.TryGetValue(row, out RowData data);
                return data;
            }
            set
            {
                if (value == null)
                {
                    _rows.Remove(row);
                }
                else
                {
                    _rows[row] = value;
                }
            }
        }
    }
}
