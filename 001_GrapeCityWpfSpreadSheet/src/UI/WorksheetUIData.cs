/*
 * Keeps per-worksheet UI state for the spreadsheet control, attached to the worksheet's Tag by
 * Get; most of it is the list of cells to circle as failing data validation. CircleInvalid and
 * AddInvalidEdtitingCell set or extend a master list of model positions and mark it pending. The
 * InvalidCells getter turns a pending list into view positions, and into one DataValidationContext
 * per cell, the next time it is read. InvalidateLayout queues the master list again after a layout
 * change, Refresh drops it, and ProcessInvalidCells and RemoveInvalidCell take cells out. The
 * position of the current edit error is also recorded, so InvalidCells can give that cell an
 * edit-error context.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using GrapeCity.Spreadsheet;

namespace GrapeCity.Wpf.SpreadSheet.UI
{
    /// <summary>
    /// ワークシートに紐づくUI情報を保持するためのアドオンクラスです
    /// </summary>
    internal sealed class WorksheetUIData
    {
        BelnoRex _spread;
        Worksheet _worksheet;
        CellReference[] _unprocessedInvalidCells;//表示、保存前の無効セルのモデル位置情報
        CellReference[] _originUnprocessedInvalidCells;//表示、保存前の正しいモデル位置情報
        CellReference[] _invalidCells;//スクロールによってレイアウト変更を通知する必要があるため、遅延生成しなければいけない　表示上の無効セル位置情報
        CellReference[] _modelInvalidCells;//保存用 正しいモデル位置情報
        /// <summary>
        /// Built by InvalidCells in the same order as the cell arrays, so context i belongs to cell
        /// i. It is set to null whenever the list is replaced or shrinks.
        /// </summary>
        internal DataValidationContext[] DataValidationContexts;
        internal bool IsNewRowSelected;
        internal int NewRowAnchorColumn;
        internal Reference NewRowSelection;
        internal RowData NewRowData;
        internal int ColumnHeaderAutoLabelIndex;
        internal int RowHeaderAutoLabelIndex;
        internal int MaxViewColumn;
        internal int MaxViewRow;
        int _editingErrorRow = -1, _editingErrorColumn = -1;//編集エラーセルのモデル位置情報


        /// <summary>
        /// Private: instances come only from Get, which also stores them in the worksheet's Tag.
        /// Both view limits start at int.MaxValue.
        /// </summary>
        private WorksheetUIData(BelnoRex spread, Worksheet worksheet)
        {
            this._spread = spread;
            this._worksheet = worksheet;

            MaxViewColumn = MaxViewRow = int.MaxValue;
        }
        /// <summary>
        /// True whenever a master list exists. A non-null list always holds at least one cell,
        /// because CircleInvalid stores null instead of an empty array and removing the last cell
        /// nulls the list.
        /// </summary>
        internal bool HasInvalideCells
        {
            get
            {
                return _originUnprocessedInvalidCells != null;
            }
        }

        /// <summary>
        /// Recomputes only while a pending list is set. Otherwise it returns the last computed view
        /// positions, which may be null.
        /// </summary>
        public CellReference[] InvalidCells
        {
            get
            {
                if (_unprocessedInvalidCells != null)
                {
                    // Fills _invalidCells with view positions and _modelInvalidCells with model
                    // positions, index for index.
                    _invalidCells = FilterInvalidCells(out _modelInvalidCells);
                    // Contexts are built only when the control has a DataValidationTemplate.
                    // Without one, the positions are still computed but no contexts are created.
                    if (_spread.DataValidationTemplate != null)
                    {
                        Views.LayoutModel verticalLayout = _spread.LayoutData.GetRowLayoutModel(Views.Spreadsheet.ViewportType.Cell);
                        Views.LayoutModel horizontalLayout = _spread.LayoutData.GetColumnLayoutModel(Views.Spreadsheet.ViewportType.Cell);
                        int len = _invalidCells.Length;
                        this.DataValidationContexts = new DataValidationContext[_invalidCells == null ? 0 : _invalidCells.Length];
                        for (int i = 0; i < len; i++)
                        {
                            var cell = _modelInvalidCells[i];
                            // A negative view row means GetViewIndex found no view position for
                            // the cell. While the control's new row is selected and the view
                            // column is not negative, the context goes to row 0 if the new row is
                            // at the top, or to RowCount otherwise.
                            if (_invalidCells[i].Row < 0 && _spread.IsNewRowSelected && _invalidCells[i].Column >= 0)
                            {
                                var row = _worksheet.DataManager.NewRowPosition == NewRowPosition.Top? 0: ((WorksheetBase)_worksheet).RowCount;
                                DataValidationContexts[i] = new DataValidationContext(_worksheet, row, cell.Column, _spread.editErrorException);
                                continue;
                            }
                            // All other cells get either an edit-error context or a validation
                            // context built from the DataValidation at their model position.
                            GrapeCity.Spreadsheet.DataValidation dataValidation = _worksheet.DataValidations[cell.Row, cell.Column];
                            // The edit error, when there is one, goes to the cell recorded by
                            // AddInvalidEdtitingCell.
                            if (_spread.isEditingError && cell.Row == _editingErrorRow && cell.Column == _editingErrorColumn)
                            {
                                DataValidationContexts[i] = new DataValidationContext(_worksheet, cell.Row, cell.Column, _spread.editErrorException);
                            }
                            else
                            {
                                DataValidationContexts[i] = new DataValidationContext(_worksheet, cell.Row, cell.Column, dataValidation, false, true, false);
                            }
                        }
                    }
                    // Clearing the pending list marks the results as current. Later reads skip the
                    // work until InvalidateLayout, CircleInvalid or a list change sets it again.
                    _unprocessedInvalidCells = null;
                }
                return _invalidCells;
            }
        }
        /// <summary>
        /// Drops the master list and everything derived from it; afterwards HasInvalideCells is
        /// false.
        /// </summary>
        internal void Refresh()
        {
            _modelInvalidCells = null;
            _originUnprocessedInvalidCells = _unprocessedInvalidCells = _invalidCells = null;
            DataValidationContexts = null;
        }
        /// <summary>
        /// Keeps the master list but queues it again, so the next InvalidCells read recomputes
        /// positions and contexts against the current layout.
        /// </summary>
        internal void InvalidateLayout()
        {
            _unprocessedInvalidCells = _originUnprocessedInvalidCells;
            DataValidationContexts = null;
            _invalidCells = _modelInvalidCells = null;
        }

        /// <summary>
        /// 範囲内の表示無効セルをすべて削除する
        /// </summary>
        internal bool ProcessInvalidCells(int row, int column, int row2, int column2, bool remove)
        {
            // Compares in view indices: the range bounds and each stored cell are both mapped
            // through the cell viewport's row and column layout models. With remove false, it
            // returns true at the first cell found inside the range. With remove true, it removes
            // every such cell and returns whether any was removed.
            var cells = _originUnprocessedInvalidCells;
            if (cells != null)
            {
                var verticalLayout = _spread.LayoutData.GetRowLayoutModel(Views.Spreadsheet.ViewportType.Cell);
                var horizontalLayout = _spread.LayoutData.GetColumnLayoutModel(Views.Spreadsheet.ViewportType.Cell);

                var rowMin = verticalLayout.GetViewIndex(row);
                var rowMax = verticalLayout.GetViewIndex(row2);
                var columnMin = horizontalLayout.GetViewIndex(column);
                var columnMax = horizontalLayout.GetViewIndex(column2);

                // A negative view index n is replaced by ~n, which is -n-1, so -3 becomes 2.
                if (rowMin < 0)
                    rowMin = ~rowMin;
                if (rowMax < 0)
                    rowMax = ~rowMax;

                if (columnMin < 0)
                    columnMin = ~columnMin;
                if (columnMax < 0)
                    columnMax = ~columnMax;

                bool invalided = false;

                var length = cells.Length;
                // The loop runs backwards because each removal builds a new master list without
                // entry i. Entries below i keep their indices, so later iterations over the old
                // array still name the right cell.
                for (int i = length - 1; i >= 0; i--)
                {
                    var cell = cells[i];
                    // The stored model positions are turned into view indices to match the bounds,
                    // a hidden one as the bounds are, so it stays in a range that holds it.
                    var cellRow = verticalLayout.GetViewIndex(cell.Row);
                    var cellColumn = horizontalLayout.GetViewIndex(cell.Column);
                    if (cellRow < 0)
                        cellRow = ~cellRow;
                    if (cellColumn < 0)
                        cellColumn = ~cellColumn;
                    if (rowMin <= cellRow && cellRow <= rowMax &&
                        columnMin <= cellColumn && cellColumn <= columnMax)
                    {
                        if (remove)
                        {
                            RemoveInvalidCell(i);
                            invalided = true;
                        }
                        else
                            return true;
                    }
                }
                return invalided;
            }
            return false;
        }
        /// <summary>
        /// Matches the exact model position rather than view indices, and reports whether a
        /// matching entry was removed.
        /// </summary>
        internal bool RemoveInvalidCell(int row, int column)
        {
            var cells = _originUnprocessedInvalidCells;
            if (cells != null)
            {
                var cell = new CellReference(row, column);
                bool invalided = false;
                for (int i = 0, len = cells.Length; i < len; i++)
                {
                    if (cells[i].Equals(cell))
                    {
                        RemoveInvalidCell(i);
                        invalided = true;
                    }
                }

                return invalided;
            }
            return false;
        }

        /// <summary>
        /// Removes the entry at index from the master list and makes the result pending, so
        /// InvalidCells rebuilds on its next read. If the context at that index carried an edit
        /// error message, the control's edit-error state is cleared as well.
        /// </summary>
        private void RemoveInvalidCell(int index)
        {
            var array = _originUnprocessedInvalidCells;
            var length = array.Length;
            if (DataValidationContexts != null && index < DataValidationContexts.Length)
            {
                this.DataValidationContexts[index].IsFocused = false;
                if (!String.IsNullOrEmpty(this.DataValidationContexts[index].EditingErrorException))
                {
                    _spread.editErrorException = null;
                    _spread.isEditingError = false;
                }
            }
            // All contexts are dropped, because the indices after the removed cell shift down by
            // one.
            this.DataValidationContexts = null;
            // Removing the only cell clears every list, keeping the rule that an empty list is
            // stored as null.
            if (length == 1)
            {
                _originUnprocessedInvalidCells = _unprocessedInvalidCells = _invalidCells = null;
                _modelInvalidCells = null;
                return;
            }
            // Copies around the gap. For example, a list [a, b, c, d] with index 1 copies a first,
            // then c and d, giving [a, c, d].
            var newArray = new CellReference[length - 1];
            if (index > 0)
            {
                Array.Copy(array, 0, newArray, 0, index);
            }
            if (index < length - 1)
            {
                Array.Copy(array, index + 1, newArray, index, (length - (index + 1)));
            }
            _originUnprocessedInvalidCells = _unprocessedInvalidCells = newArray;
        }

        internal void AddInvalidEdtitingCell(int row, int column,string directErrorMessage)
        {
            CellReference[] _originalCells = _originUnprocessedInvalidCells;
            if (_originalCells != null)
            {
                // If the cell is already listed, only its existing context (when there is one) is
                // marked as an edit error with the message. The lists stay unchanged, so nothing
                // is recomputed.
                int length = _originalCells.Length;
                var cell = new CellReference(row, column);
                bool found = false;
                for (int i = 0; i < length; i++)
                {
                    if (_originalCells[i].Equals(cell))
                    {
                        var contexts = this.DataValidationContexts;
                        if (contexts != null && i < contexts.Length)
                        {
                            contexts[i].IsEditError = true;
                            contexts[i].EditingErrorException = directErrorMessage;
                        }
                        found = true;
                        break;
                    }
                }
                if (!found)
                {
                    // New cells are appended at the end.
                    var newArray = new CellReference[length + 1];
                    Array.Copy(_originalCells, 0, newArray, 0, length);
                    newArray[length] = cell;
                    _originUnprocessedInvalidCells = _unprocessedInvalidCells = newArray;
                }
            }
            else
            {
                // With no list yet, the cell becomes the only entry.
                _originalCells = new CellReference[] {
                        new CellReference(row, column)
                    };
                _originUnprocessedInvalidCells = _unprocessedInvalidCells = _originalCells;
            }
            // In every branch, the control's edit error and this cell's model position are
            // recorded. InvalidCells uses them to pick which cell gets the edit-error context.
            _spread.editErrorException = directErrorMessage;
            _spread.isEditingError = true;
            _editingErrorRow = row;
            _editingErrorColumn = column;
        }

        /// <summary>
        /// Returns view positions for the pending cells, index for index with the model positions
        /// passed out through modelInvalidCells. View indices are kept exactly as GetViewIndex
        /// returns them, negative values included, and InvalidCells checks for those. Both results
        /// are null when the pending list is empty.
        /// </summary>
        private CellReference[] FilterInvalidCells(out CellReference[] modelInvalidCells)
        {
            List<CellReference> originalCells = new List<CellReference>();
            var unprocessedInvalidCells = _unprocessedInvalidCells;
            var layout = _worksheet.LayoutManager;
            var visibleColumns = layout.GetColumnAxisVisibility();
            var visibleRows = layout.GetRowAxisVisibility();
            var verticalLayout = _spread.LayoutData.GetRowLayoutModel(Views.Spreadsheet.ViewportType.Cell);
            var horizontalLayout = _spread.LayoutData.GetColumnLayoutModel(Views.Spreadsheet.ViewportType.Cell);
            int invalidCellsLength = unprocessedInvalidCells.Length;
            int index;
            CellReference tmpCell;

            for (index = 0; index < invalidCellsLength; index++)
            {
                tmpCell = unprocessedInvalidCells[index];
                originalCells.Add(new CellReference(tmpCell.Row, tmpCell.Column));
            }
            if (originalCells.Count == 0)
            {
                modelInvalidCells = null;
                return null;
            }
            modelInvalidCells = originalCells.ToArray();

            var displayPositions = new CellReference[invalidCellsLength];

            for (int i = 0; i < invalidCellsLength; i++)
            {
                displayPositions[i] = new CellReference(verticalLayout.GetViewIndex(modelInvalidCells[i].Row), horizontalLayout.GetViewIndex(modelInvalidCells[i].Column));
            }

            return displayPositions;
        }

        /// <summary>
        /// The instance lives in the worksheet's Tag. With create true, a Tag that is null or holds
        /// another type is replaced by a new instance. With create false, the method returns null
        /// in those cases.
        /// </summary>
        public static WorksheetUIData Get(BelnoRex spread, Worksheet worksheet, bool create = true)
        {
            var tag = worksheet.Tag as WorksheetUIData;
            if (tag == null & create)
            {
                tag = new WorksheetUIData(spread, worksheet);
                worksheet.Tag = tag;
            }
            return tag;
        }
        /// <summary>
        /// Replaces the master list only when the argument is a different array reference. Passing
        /// the same array again does nothing, even if its contents have changed.
        /// </summary>
        internal void CircleInvalid(CellReference[] invalidCells)
        {
            if (_originUnprocessedInvalidCells != invalidCells)
            {
                // Null or empty input clears the list, so HasInvalideCells becomes false.
                _originUnprocessedInvalidCells = _unprocessedInvalidCells = invalidCells == null || invalidCells.Length == 0 ? null : invalidCells;
                _modelInvalidCells = null;
                _invalidCells = null;
                this.DataValidationContexts = null;
                // Only the active sheet's validation layer is redrawn immediately. Other sheets
                // keep the list pending until their InvalidCells is read.
                if (_worksheet == _spread.WorkbookInternal.ActiveSheet)
                {
                    _spread.RefreshDataValidationLayer(false);
                }
            }
        }

    }
}
