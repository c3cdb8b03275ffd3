using System.Windows;

namespace GrapeCity.Wpf.SpreadSheet.Views.Spreadsheet
{
    /// <summary>
    /// Where the mouse is during an interaction: the view cell under it (when the consumer asks for
    /// cell positions), which quarter of that cell, and how far it moved since the press.
    /// </summary>
    internal sealed class ConsumerInfo
    {
        internal ConsumerInfo(int currentRow, int currentColumn, MousePositionOnCellPart mousePositionOnCell, Vector mouseMovedDistance)
        {
            CurrentRow = currentRow;
            CurrentColumn = currentColumn;
            MousePositionOnCell = mousePositionOnCell;
            MouseMovedDistance = mouseMovedDistance;
        }

        /// <summary>
        /// The view row under the mouse (the new data row's index on that row); -1 when there is none.
        /// </summary>
        internal int CurrentRow { get; }

        internal int CurrentColumn { get; }

        internal MousePositionOnCellPart MousePositionOnCell { get; }

        internal bool IsBottomSide => MousePositionOnCell == MousePositionOnCellPart.BottomLeft || MousePositionOnCell == MousePositionOnCellPart.BottomRight;

        internal bool IsRightSide => MousePositionOnCell == MousePositionOnCellPart.TopRight || MousePositionOnCell == MousePositionOnCellPart.BottomRight;

        /// <summary>
        /// The mouse position relative to where it was pressed.
        /// </summary>
        internal Vector MouseMovedDistance { get; }

        /// <summary>
        /// Set by a consumer whose finished action changed cells, so volatile formulas are
        /// recalculated afterwards.
        /// </summary>
        internal bool TriggerVolatileCellsAfterFinished { get; set; }

        /// <summary>
        /// The quarter of a cell rectangle that a point lies in.
        /// </summary>
        internal static MousePositionOnCellPart GetPart(Rect cell, Point point)
        {
            bool right = point.X >= cell.Left + cell.Width / 2;
            bool bottom = point.Y >= cell.Top + cell.Height / 2;
            if (bottom)
            {
                return right ? MousePositionOnCellPart.BottomRight : MousePositionOnCellPart.BottomLeft;
            }
            return right ? MousePositionOnCellPart.TopRight : MousePositionOnCellPart.TopLeft;
        }
    }
}
