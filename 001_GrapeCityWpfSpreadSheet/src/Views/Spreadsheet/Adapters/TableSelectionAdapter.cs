using System;
using GrapeCity.Spreadsheet;

namespace GrapeCity.Wpf.SpreadSheet.Views.Spreadsheet.Adapters
{
	/// <summary>
	/// Selecting whole rows or whole columns of a table from the table's edge: a press selects
	/// the table row (or column) under the mouse, dragging stretches the selection over more of
	/// them, never past the table. <see cref="TableRange"/> is the part selected; a drag of the border
	/// of any selection spanning whole ones of the table then moves them (see <see cref="TableControl.IsSelected"/>).
	/// </summary>
	internal sealed class TableSelectionAdapter : SelectionAdapterBase
	{
		private readonly Reference _table;
		private readonly bool _isRow;
		private int _anchor;

		/// <param name="table">The whole table, header and totals included.</param>
		/// <param name="isRow">True to select table rows, false for table columns.</param>
		internal TableSelectionAdapter(BelnoRex spread, Reference table, bool isRow)
			: base(spread)
		{
			_table = table;
			_isRow = isRow;
			TableRange = Reference.Empty;
		}

		/// <summary>The table rows or columns selected so far; empty before the first press.</summary>
		internal Reference TableRange { get; private set; }

		/// <summary>True when whole table rows are selected, false for columns.</summary>
		internal bool IsRowSelection => _isRow;

		protected override void OnAfterStartCellSelecting(ConsumerInfo info)
		{
			Worksheet sheet = Worksheet;
			int index = _isRow ? _startCellSelectingRow : _startCellSelectingColumn;
			if (sheet == null || !Contains(index))
			{
				_isCellSelecting = false;
				return;
			}
			_anchor = index;
			Select(sheet, index);
		}

		protected override void ProcessContinueCellSelecting(int modelRow, int modelColumn, int originalModelRow, int originalModelColumn, MousePositionOnCellPart mousePositionOnCell)
		{
			Worksheet sheet = Worksheet;
			if (sheet == null)
				return;
			int index = _isRow ? modelRow : modelColumn;
			if (index < 0)
				return;
			Select(sheet, Clamp(index));
		}

		private bool Contains(int index)
		{
			return _isRow ? index >= _table.Row && index <= _table.Row2
				: index >= _table.Column && index <= _table.Column2;
		}

		private int Clamp(int index)
		{
			return _isRow ? Math.Max(_table.Row, Math.Min(_table.Row2, index))
				: Math.Max(_table.Column, Math.Min(_table.Column2, index));
		}

		/// <summary>
		/// Makes the table rows (or columns) from the anchor to <paramref name="index"/> the one
		/// selection, with the active cell at the anchor's first cell.
		/// </summary>
		private void Select(Worksheet sheet, int index)
		{
			int from = Math.Min(_anchor, index);
			int to = Math.Max(_anchor, index);
			Reference range = _isRow
				? new Reference(from, _table.Column, to, _table.Column2)
				: new Reference(_table.Row, from, _table.Row2, to);
			TableRange = range;

			WorksheetView view = sheet.View;
			view.ClearSelections(false);
			view.AddSelection(range.Row, range.Column, range.Row2, range.Column2, false);
			if (_isRow)
				view.SetActiveCell(_anchor, _table.Column, true, false);
			else
				view.SetActiveCell(_table.Row, _anchor, true, false);
			_spread.OnSelectionChanged(sheet);
			_spread.InvalidateSelections(false);
		}
	}
}
