/*
 * Carries the state of one drag of a cell range border: source and model ranges, table selection,
 * where the mouse sits on the cell, current model row and column, a consumer object, tooltip
 * direction and drag-drop mode. The constructor only forwards to SetData, so one instance can be
 * refilled in place.
 */
using System.Windows.Controls;

namespace GrapeCity.Wpf.SpreadSheet.Views.Spreadsheet
{
    internal class DraggingBorderInfo
    {
        internal GrapeCity.Spreadsheet.Reference SourceRange;
        internal GrapeCity.Spreadsheet.Reference ModelRange;
        internal TableSelection TableSelection;
        internal MousePositionOnCellPart MousePositionOnCellPart;
        internal int CurrentModelRow;
        internal int CurrentModelColumn;
        internal object ConsumerObject;
        internal ExpandDirection TooltipDirection;
        internal DragDropMode _dragDropMode;
        /// <summary>
        /// Valid starts false and SetData never touches it, so refilling an instance keeps whatever
        /// Valid held before.
        /// </summary>
        public bool Valid = false;

        public DraggingBorderInfo(GrapeCity.Spreadsheet.Reference sourceRange, GrapeCity.Spreadsheet.Reference currentRange, TableSelection tableSelection, MousePositionOnCellPart mousePositionOnCell,
             int startCellSelectingRow, int startCellSelectingColumn, object consumerObject, ExpandDirection tooltipDirection, DragDropMode dragDropMode)
        {
            SetData(sourceRange, currentRange, tableSelection, mousePositionOnCell, startCellSelectingRow, startCellSelectingColumn, consumerObject, tooltipDirection, dragDropMode);
        }

        public void SetData(GrapeCity.Spreadsheet.Reference sourceRange, GrapeCity.Spreadsheet.Reference currentRange, TableSelection tableSelection, MousePositionOnCellPart mousePositionOnCell,
            int startCellSelectingRow, int startCellSelectingColumn, object consumerObject, ExpandDirection tooltipDirection, DragDropMode dragDropMode)
        {
            SourceRange = sourceRange;
            // The currentRange argument is stored in ModelRange, and the start-selecting row and
            // column become the current model row and column.
            ModelRange = currentRange;
            TableSelection = tableSelection;
            MousePositionOnCellPart = mousePositionOnCell;
            CurrentModelRow = startCellSelectingRow;
            CurrentModelColumn = startCellSelectingColumn;
            ConsumerObject = consumerObject;
            TooltipDirection = tooltipDirection;
            _dragDropMode = dragDropMode;
        }
    }
}
