using System.Windows;
using GrapeCity.Wpf.SpreadSheet.Views.Spreadsheet;

namespace GrapeCity.Wpf.SpreadSheet
{
    partial class BelnoRex
    {
        /// <summary>
        /// The view cell under a point of the control, in the active pane; -1 for an axis with
        /// nothing there, and for both when there is no pane.
        /// </summary>
        internal void GetCellLocation(Point position, out int row, out int column)
        {
            SpreadsheetPane pane = GetActivePane() as SpreadsheetPane;
            if (pane == null)
            {
                row = column = -1;
                return;
            }
            pane.Viewport.GetCellLocation(TranslatePoint(position, pane.Viewport), out row, out column);
        }

        /// <summary>
        /// The layout position (not scrolled) of a view cell's top-left corner in the active pane;
        /// 0, 0 when there is no pane.
        /// </summary>
        internal void GetCellAbsolutePosition(int row, int column, out double left, out double top)
        {
            SpreadsheetPane pane = GetActivePane() as SpreadsheetPane;
            if (pane == null)
            {
                left = top = 0.0;
                return;
            }
            pane.Viewport.GetCellAbsolutePosition(row, column, out left, out top);
        }
    }
}
