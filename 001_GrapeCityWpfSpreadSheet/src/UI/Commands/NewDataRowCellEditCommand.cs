/*
 * Applies one edit made in a data-bound sheet's new row to a span of columns. It reuses the
 * clipboard-paste command's column fields, undo snapshot and undo replay. When the sheet is
 * active, the edit goes through the control; otherwise it goes straight into the sheet's stored
 * new-row data, and that sheet is then activated. Afterwards the formula bar is synchronized and
 * the edited columns, plus one neighbour on each side, are repainted. Value edits to bound columns
 * are first converted to the column's data type, while formula edits are written unchanged.
 */
using GrapeCity.CalcEngine;
using GrapeCity.Spreadsheet;
using GrapeCity.Spreadsheet.Commands;
using GrapeCity.Spreadsheet.Data;
using GrapeCity.Wpf.SpreadSheet.CellType;
using GrapeCity.Wpf.SpreadSheet.Views;
using GrapeCity.Wpf.SpreadSheet.Views.Spreadsheet;

namespace GrapeCity.Wpf.SpreadSheet.UI.Commands
{
	internal sealed class NewDataRowCellEditCommand : NewDataRowClipboardPasteCommand
	{
		/// <summary>
		/// The edit applied to every column of the span; when it holds a formula, its Value carries
		/// the formula text as well.
		/// </summary>
		private EditingData _editingData;

		public NewDataRowCellEditCommand(WpfWorksheet worksheet, int column, int column2, EditingData editingData)
			: base(worksheet, 0, 1, column)
		{
			// The base receives a count of 1, then the span is widened to column..column2
			// inclusive, so column 2 and column2 4 give 3 columns.
			_columnCount = column2 - column + 1;
			if (!string.IsNullOrEmpty(editingData.Formula))
			{
				editingData.Value = editingData.Formula;
			}
			_editingData = editingData;
		}

		/// <summary>
		/// Writes one cell of a sheet's stored new row while that sheet is not the active one; an
		/// edit with neither value nor formula removes the cell instead. GetNewRowCellData takes
		/// the row data by ref, so the resulting instance is stored back into the UI data
		/// afterwards.
		/// </summary>
		private void SetNewRowCellData(BelnoRex spread, Worksheet worksheet, int column, EditingData editValue)
		{
			WorksheetUIData uiData = WorksheetUIData.Get(spread, worksheet, true);

			RowData newRowData = uiData.NewRowData;
			if (editValue.Value != null || !string.IsNullOrEmpty(editValue.Formula))
			{
				var cellData = spread.GetNewRowCellData(column, true, ref newRowData, worksheet);
				cellData.Value = editValue.Value;
				cellData.Formula = editValue.Formula;
			}
			else if (spread.GetNewRowCellData(column, false, ref newRowData, worksheet) != null)
			{
				newRowData[column] = null;
			}

			uiData.NewRowData = newRowData;
		}

		protected override void ExecuteCore(ref CommandResult commandResult, bool redo)
		{
			WpfWorksheet sheet = _wpfWorkSheet;
			BelnoRex spread = ((WpfWorkbook)sheet.Workbook).Spread;
			int toColumn = _toColumn;
			int num = toColumn + _columnCount - 1;
			DataManager dataManager = sheet.DataManager;

			// The data for the cell that was double clicked in the new row, start editing this data
			if (string.IsNullOrEmpty(_editingData.Formula))
			{
				for (int m = toColumn; m <= num; m++)
				{
					if (dataManager.IsColumnBound(m))
					{
						var editingData = _editingData;
						var v = new CellValue();
						v.SetValue(editingData.Value);
						// Bound columns get the value converted to the column's data type, using
						// the edit's original text and number format id.
						editingData.Value = CellEditCommand.TryCorrectValueByColumnType(sheet, v, dataManager.GetDataColumnType(m), editingData.OriginalTex, editingData.NumberFormatId);
						if (sheet == spread.ActiveSheet)
							spread.SetNewRowCellData(m, m, editingData);
						else
							SetNewRowCellData(spread, sheet, m, editingData);
					}
					else
					{
						if (sheet == spread.ActiveSheet)
							spread.SetNewRowCellData(m, m, _editingData);
						else
							SetNewRowCellData(spread, sheet, m, _editingData);
					}
				}
			}
			else
			{
				bool isActiveSheet = sheet == spread.ActiveSheet;
				if (isActiveSheet)
				{
					spread.SetNewRowCellData(toColumn, num, _editingData);
				}
				else
				{
					for (int k = toColumn; k <= num; k++)
					{
						SetNewRowCellData(spread, sheet, k, _editingData);
					}
				}
			}

			// A sheet that was not active is activated and its layout updated before the column
			// layout is read below.
			if (sheet != spread.ActiveSheet)
			{
				spread.PostponeUpdateView = false;
				sheet.Activate();
				spread.UpdateLayout();
			}

			LayoutModel column = spread.LayoutData.GetColumnLayoutModel(ViewportType.Cell);
			// Model column indexes are mapped to view indexes in place, so the formula bar and
			// repaint work in view positions.
			column.GetViewIndexes(ref toColumn, ref num);
			spread.SyncFormulaBar(sheet, 2147483646, toColumn);

			spread.Invalidate(sheet, 2147483646, System.Math.Max(0, toColumn - 1), 2147483646, System.Math.Min(num + 1, column.Count - 1), false,
				Spreadsheet.UI.ActionCategory.Clipboard);
		}

		/// <summary>
		/// Unlike the base, this reads nothing from the clipboard and only snapshots the span's
		/// current new-row cells for undo.
		/// </summary>
		protected override void SaveUndoStateCore()
		{
			SaveUndoStatePrivate();
		}
	}
}
