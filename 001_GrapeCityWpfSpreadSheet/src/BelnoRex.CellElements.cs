using System.Windows;
using System.Windows.Input;
using GrapeCity.Spreadsheet;
using Reference = GrapeCity.Spreadsheet.Reference;

namespace GrapeCity.Wpf.SpreadSheet
{
    public partial class BelnoRex
    {
        /// <summary>
        /// The cell of the active sheet under the mouse, for an element a cell type shows in the
        /// sheet, and the pane row and column that show the element. With cellsOnly, a point
        /// over a header or outside the cells gives a reference with no worksheet.
        /// </summary>
        internal WorksheetReference GetCell(UIElement element, MouseEventArgs e, bool cellsOnly, out int rowViewportIndex, out int columnViewportIndex)
        {
            SpreadsheetLocation pane = GetCell(element, out rowViewportIndex, out columnViewportIndex);
            Worksheet sheet = ActiveSheet;
            if (sheet == null || pane.Area == SpreadsheetAreas.None)
            {
                return default(WorksheetReference);
            }
            SpreadsheetLocation location = GetCell(element, e.GetPosition(element), out _, out _);
            if (location.Area != SpreadsheetAreas.Cells && cellsOnly)
            {
                return default(WorksheetReference);
            }
            return new WorksheetReference(sheet, new Reference(location.Row, location.Column, location.Row, location.Column));
        }
    }
}
