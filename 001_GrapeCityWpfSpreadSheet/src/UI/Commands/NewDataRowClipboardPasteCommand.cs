/*
 * Pastes one row of copied cells into the new row of the active sheet, and undoes that paste.
 * SaveUndoStateCore must run before execution. It finds the source, which is either a range being
 * copied inside the workbook set (copied into a private worksheet) or a worksheet loaded from the
 * clipboard. It records the source row, first source column and column count, then snapshots the
 * new-row cells that will be overwritten. ExecuteCore writes each source cell, rewriting formulas
 * for their target column, and Undo writes the snapshot back. Both repaint the touched columns and
 * resync the formula bar.
 */
using GrapeCity.Spreadsheet;
using GrapeCity.Spreadsheet.Commands;
using GrapeCity.Wpf.SpreadSheet.CellType;
using GrapeCity.Wpf.SpreadSheet.Views;
using GrapeCity.Wpf.SpreadSheet.Views.Spreadsheet;
using System;

namespace GrapeCity.Wpf.SpreadSheet.UI.Commands
{
	internal class NewDataRowClipboardPasteCommand : Spreadsheet.Commands.Command
	{
		/// <summary>
		/// Snapshot of the target cells taken before the paste, indexed from 0 relative to
		/// _toColumn; a null entry means the cell was empty.
		/// </summary>
		private RowData _newRowData;

		/// <summary>
		/// Source worksheet holding the cells to paste; when it is null, execution reports failure.
		/// </summary>
		private Worksheet _worksheet;

		private int _row;
		/// <summary>
		/// _fromColumn is the first source column, and _toColumn is the first target column in the
		/// new row.
		/// </summary>
		private protected int _fromColumn;
		private protected int _toColumn;

		private protected int _columnCount;

		private protected WpfWorksheet _wpfWorkSheet;

		public override Spreadsheet.Commands.Command Clone()
		{
			return this;
		}

		public NewDataRowClipboardPasteCommand(WpfWorksheet worksheet, int fromColumn, int count, int toColumn)
			: base(worksheet)
		{
			_wpfWorkSheet = worksheet;
			_fromColumn = fromColumn;
			_columnCount = count;
			_toColumn = toColumn;
		}

		protected override void ExecuteCore(ref Spreadsheet.Commands.CommandResult commandResult, bool redo)
		{
			WpfWorkbook wb = (WpfWorkbook)_wpfWorkSheet.Workbook;
			BelnoRex spread = wb.Spread;
			var activeSheet = spread.ActiveSheet;

			var worksheet = _worksheet;
			if (worksheet != null && worksheet.RowCount > 0)
			{
				int num = _fromColumn;
				int row = _row;
				int num2 = _toColumn;
				// Columns past the active sheet's last column are dropped: with 10 columns,
				// _toColumn 8 and 5 copied columns, only 2 cells are written.
				int num3 = System.Math.Min(activeSheet.ColumnCount - num2, _columnCount);
				for (int i = 0; i < num3; i++)
				{
					EditingData editingData;
					int num4 = i + num;
					var expression = worksheet.GetExpression(row, num4);
					if (expression != null)
					{
						int rowCount = activeSheet.RowCount;
						int num5 = i + num2;
						// A formula is unparsed relative to its target cell by the source
						// workbook's engine, then parsed and unparsed again in that cell's context
						// by the destination engine; if that parse fails, the first text is kept.
						string text = worksheet.Workbook.FormulaEngine.Unparse(_worksheet, rowCount, num5, expression);
						var fe = wb.FormulaEngine;
						fe.EnterContext(_worksheet, rowCount, num5);
						if (fe.Parse(text, out expression,  false))
						{
							text = wb.FormulaEngine.Unparse(_worksheet, rowCount, num5, expression);
						}
						fe.ExitContext();
						editingData = Wpf.SpreadSheet.CellType.EditingData.FromFormula(text);
						// Value also carries the formula text, as it does in the cell-edit
						// command.
						editingData.Value = editingData.Formula;
					}
					else
					{
						// Non-formula cells are pasted as their formatted text rather than their
						// raw value.
						editingData = Wpf.SpreadSheet.CellType.EditingData.FromValue(worksheet.GetFormattedValue(row, num4));
					}

					int num6 = num2 + i;
					spread.SetNewRowCellData(num6, num6, editingData);
				}

				int column = num2 + num3 - 1;
				LayoutModel columnLayoutModel = spread.LayoutData.GetColumnLayoutModel(ViewportType.Cell);
				// The result reports success, with a reference covering the written target
				// columns.
				commandResult = new Spreadsheet.Commands.CommandResult(success: true, Spreadsheet.Commands.CommandActions.NewRow, activeSheet,
					new Reference[1] { new Reference(2147483646, num2, 2147483646, num2 + num3 - 1) });

				columnLayoutModel.GetViewIndexes(ref num2, ref column);
				// Negative view indexes are turned back by bitwise complement, with the end taking
				// one less: -4 gives a start of 3 but an end of 2.
				if (num2 < 0)
				{
					num2 = ~num2;
				}

				if (column < 0)
				{
					column = ~column - 1;
				}

				// Repaints the written columns plus one neighbour on each side, clamped to 0 and
				// to the last view column.
				spread.Invalidate(activeSheet, 2147483646, System.Math.Max(0, num2 - 1), 2147483646, System.Math.Min(column + 1, columnLayoutModel.Count - 1), false,
					Spreadsheet.UI.ActionCategory.Clipboard);
				spread.SyncFormulaBar(activeSheet, 2147483646, spread._newRowAnchorColumn);
			}
			else
			{
				// A missing source, or one with no rows, reports failure and writes nothing.
				commandResult = new Spreadsheet.Commands.CommandResult(success: false, Spreadsheet.Commands.CommandActions.NewRow, activeSheet, null);
			}
		}

		/// <summary>
		/// Writes back each snapshot cell, or an empty edit where the cell was empty, then repaints
		/// as ExecuteCore does; it always reports success.
		/// </summary>
		public override Spreadsheet.Commands.CommandResult Undo(bool fireEvent = true)
		{
			if (_columnCount > 0)
			{
				BelnoRex spread = ((WpfWorkbook)_wpfWorkSheet.Workbook).Spread;
				var activeSheet = spread.ActiveSheet;
				for (int i = 0; i < _columnCount; i++)
				{
					int column = i + _toColumn;
					CellData cellData = _newRowData[i];
					if (cellData != null)
					{
						EditingData editData = EditingData.Empty;
						editData.Formula = cellData.Formula;
						editData.Value = cellData.Value;
						spread.SetNewRowCellData(column, column, editData);
					}
					else
					{
						spread.SetNewRowCellData(column, column, EditingData.Empty);
					}
				}

				int column2 = _toColumn;
				int num = _toColumn + _columnCount - 1;
				LayoutModel columnLayoutModel = spread.LayoutData.GetColumnLayoutModel(ViewportType.Cell);
				columnLayoutModel.GetViewIndexes(ref column2, ref num);
				

				if (column2 < 0)
				{
					column2 = ~column2;
				}

				if (num < 0)
				{
					num = ~num - 1;
				}

				spread.Invalidate(activeSheet, 2147483646, System.Math.Max(0, column2 - 1), 2147483646, System.Math.Min(num + 1, columnLayoutModel.Count - 1), false,
					Spreadsheet.UI.ActionCategory.Clipboard);
				spread.SyncFormulaBar(activeSheet, 2147483646, spread._newRowAnchorColumn);
			}

			return Spreadsheet.Commands.CommandResult.Succeed;
		}

		protected override void SaveUndoStateCore()
		{
			WpfWorkbook wbook = (WpfWorkbook)_wpfWorkSheet.Workbook;
			BelnoRex spread = wbook.Spread;
			Worksheet activeSheet = spread.ActiveSheet;

			Worksheet worksheet;
			var cpWbook = wbook.WorkbookSet.CopyingWorkbook;
			if (cpWbook != null)
			{
				// Only the first copying range is used, and only its top row is copied, into a
				// worksheet of a new workbook set that shares the source culture.
				var copyRange = cpWbook.CopyingRanges[0];
				var srcSheet = (Worksheet)copyRange.Worksheet;
				var copySet = Factory.CreateWorkbookSet(srcSheet.WorkbookSet.Culture);
				worksheet = (Worksheet)copySet.Workbooks.Add().Worksheets.Add();
				var range = copyRange.Range;
				int row = range.Row;
				int column = range.Column;
				// The assignments inside the call record the source column and column count. The
				// copy lands at the same row and column, so ColumnCount is widened to reach the
				// last copied column.
				srcSheet.Copy(row, _fromColumn = column, row, column, 1, _columnCount = range.ColumnCount,
					ManipulationOptions.All, worksheet);
				worksheet.ColumnCount = column + range.ColumnCount;
				_row = row;
			}
			else
			{
				var row = activeSheet.RowCount;
				var column = _toColumn;
				worksheet = ClipboardPasteCommand.LoadWorksheetFromClipboard_ReCheck(activeSheet, out row, out column, out var pasteRowCount, out var pasteColumnCount);
				// The clipboard result is used only when it has rows at or below the returned
				// start row. The column count is capped both by the active sheet's columns from
				// _toColumn and by the source's columns from the start column.
				if (worksheet != null && worksheet.RowCount - row > 0)
				{
					_row = row;
					_fromColumn = column;
					_columnCount = System.Math.Min(activeSheet.ColumnCount - _toColumn, worksheet.ColumnCount - column);
				}
			}
			this._worksheet = worksheet;

			SaveUndoStatePrivate();
		}

		/// <summary>
		/// Copies Value and Formula of each current new-row cell in the span into new CellData
		/// objects; nothing is recorded when the column count is zero or less.
		/// </summary>
		private protected void SaveUndoStatePrivate()
		{
			if (_columnCount <= 0)
			{
				return;
			}

			var spread = ((WpfWorkbook)_wpfWorkSheet.Workbook).Spread;
			_newRowData = new RowData(_columnCount);
			for (int i = 0; i < _columnCount; i++)
			{
				var copyFrom = spread.GetNewRowCellData(i + _toColumn, false);
				if (copyFrom != null)
				{
					CellData value = new CellData
					{
						Value = copyFrom.Value,
						Formula = copyFrom.Formula
					};
					_newRowData[i] = value;
				}
			}
		}
	}
}
