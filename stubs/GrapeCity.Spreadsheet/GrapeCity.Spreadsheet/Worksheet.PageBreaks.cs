// Stands in for the spreadsheet engine, which can't be had: a worksheet's manual page breaks,
// kept in the sheet's file model (ClosedXML's row and column breaks) so that they are saved and
// opened with the workbook.
using System.Linq;

namespace GrapeCity.Spreadsheet
{
    public partial class Worksheet
    {
        // The file keeps a break after its 1-based row (column) n, which is the break before the
        // 0-based row (column) n.

        /// <summary>The rows, in order, that begin a new printed page.</summary>
        public int[] RowPageBreaks
        {
            get { return Xl.PageSetup.RowBreaks.OrderBy(row => row).ToArray(); }
        }

        /// <summary>The columns, in order, that begin a new printed page.</summary>
        public int[] ColumnPageBreaks
        {
            get { return Xl.PageSetup.ColumnBreaks.OrderBy(column => column).ToArray(); }
        }

        /// <summary>Starts a new page at the row and at the column; the first row or column takes none.</summary>
        public void AddPageBreak(int row, int column)
        {
            if (row > 0 && !Xl.PageSetup.RowBreaks.Contains(row))
            {
                Xl.PageSetup.AddHorizontalPageBreak(row);
            }
            if (column > 0 && !Xl.PageSetup.ColumnBreaks.Contains(column))
            {
                Xl.PageSetup.AddVerticalPageBreak(column);
            }
        }

        /// <summary>Removes the breaks at the row and at the column.</summary>
        public void RemovePageBreak(int row, int column)
        {
            Xl.PageSetup.RowBreaks.Remove(row);
            Xl.PageSetup.ColumnBreaks.Remove(column);
        }

        /// <summary>Removes every manual page break of the sheet.</summary>
        public void ResetAllPageBreaks()
        {
            Xl.PageSetup.RowBreaks.Clear();
            Xl.PageSetup.ColumnBreaks.Clear();
        }
    }
}
