using System.Windows.Input;
using GrapeCity.Spreadsheet;

namespace GrapeCity.Wpf.SpreadSheet.Views.Spreadsheet.Adapters
{
    /// <summary>
    /// What a mouse drag over the cells does, from press (StartCellSelecting) over every cell the
    /// mouse enters (ContinueCellSelecting) to release (StopCellSelecting): select cells, move a
    /// range, move or resize a formula reference. Subclasses fill in the Process* steps.
    /// </summary>
    internal abstract class SelectionAdapterBase
    {
        protected internal readonly BelnoRex _spread;
        protected bool _isCellSelecting;
        protected internal int _startCellSelectingRow = -1;
        protected internal int _startCellSelectingColumn = -1;
        protected internal int _lastHitRow = -1;
        protected internal int _lastHitColumn = -1;
        protected internal MousePositionOnCellPart _lastHistPositionOnCellPart;
        protected internal bool _isCtrlPress;
        protected internal bool _isShiftPress;

        protected SelectionAdapterBase(BelnoRex spread)
        {
            _spread = spread;
        }

        internal bool IsCellSelecting => _isCellSelecting;

        /// <summary>
        /// The sheet the drag works on.
        /// </summary>
        protected Worksheet Worksheet => _spread.ActiveSheet;

        /// <summary>
        /// The cell viewport the drag started in.
        /// </summary>
        protected internal Viewport Viewport { get; internal set; }

        /// <summary>
        /// The cursor during the drag; null keeps the current one.
        /// </summary>
        internal virtual Cursor GetCursor()
        {
            return null;
        }

        /// <summary>
        /// Whether every move inside one cell counts (resizing follows the quarter of the cell).
        /// </summary>
        internal virtual bool IsMiddleCellChangeMouseBehavior => false;

        protected internal virtual bool IsAllowAfterLastColumn()
        {
            return false;
        }

        protected internal virtual bool IsAllowAfterLastRow()
        {
            return false;
        }

        /// <summary>
        /// Starts the drag on the cell under the mouse, noting the modifier keys.
        /// </summary>
        internal void StartCellSelecting(Viewport viewport, ConsumerInfo info)
        {
            Viewport = viewport;
            ModifierKeys modifiers = Keyboard.Modifiers;
            _isCtrlPress = (modifiers & ModifierKeys.Control) != 0;
            _isShiftPress = (modifiers & ModifierKeys.Shift) != 0;
            _startCellSelectingRow = _lastHitRow = ModelRow(info.CurrentRow);
            _startCellSelectingColumn = _lastHitColumn = ModelColumn(info.CurrentColumn);
            _lastHistPositionOnCellPart = info.MousePositionOnCell;
            _isCellSelecting = true;
            OnAfterStartCellSelecting(info);
        }

        /// <summary>
        /// The model row of a view row; the new data row's index and -1 stay as they are.
        /// </summary>
        private int ModelRow(int viewRow)
        {
            return viewRow < 0 || viewRow == Viewport.NewRowIndex ? viewRow : _spread.LayoutData.GetRowLayoutModel(ViewportType.Cell).GetModelIndex(viewRow);
        }

        private int ModelColumn(int viewColumn)
        {
            return viewColumn < 0 ? viewColumn : _spread.LayoutData.GetColumnLayoutModel(ViewportType.Cell).GetModelIndex(viewColumn);
        }

        protected virtual void OnAfterStartCellSelecting(ConsumerInfo info)
        {
        }

        /// <summary>
        /// Follows the mouse: when it is over another cell (or another quarter, for adapters that
        /// care) the step is processed.
        /// </summary>
        internal virtual void ContinueCellSelecting(ConsumerInfo info)
        {
            if (!_isCellSelecting)
            {
                return;
            }
            int row = ModelRow(info.CurrentRow);
            int column = ModelColumn(info.CurrentColumn);
            bool moved = row != _lastHitRow || column != _lastHitColumn
                || (IsMiddleCellChangeMouseBehavior && info.MousePositionOnCell != _lastHistPositionOnCellPart);
            int originalRow = _lastHitRow;
            int originalColumn = _lastHitColumn;
            _lastHitRow = row;
            _lastHitColumn = column;
            _lastHistPositionOnCellPart = info.MousePositionOnCell;
            if (moved)
            {
                ProcessContinueCellSelecting(row, column, originalRow, originalColumn, info.MousePositionOnCell);
            }
        }

        protected virtual void ProcessContinueCellSelecting(int modelRow, int modelColumn, int originalModelRow, int originalModelColumn, MousePositionOnCellPart mousePositionOnCell)
        {
        }

        internal void StopCellSelecting(ConsumerInfo info)
        {
            if (_isCellSelecting)
            {
                _isCellSelecting = false;
                ProcessStopCellSelecting(info);
            }
        }

        protected virtual void ProcessStopCellSelecting(ConsumerInfo consumerInfo)
        {
        }

        /// <summary>
        /// Ends the drag without its last step.
        /// </summary>
        internal void CancelCellSelecting()
        {
            _isCellSelecting = false;
        }
    }
}
