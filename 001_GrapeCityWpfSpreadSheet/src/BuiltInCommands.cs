using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Input;
using GrapeCity.CalcEngine;
using GrapeCity.Spreadsheet;
using GrapeCity.Spreadsheet.Commands;
using GrapeCity.Wpf.SpreadSheet.Commands;
using GrapeCity.Wpf.SpreadSheet.Dialogs;
using GrapeCity.Wpf.SpreadSheet.UI;
using GrapeCity.Wpf.SpreadSheet.UI.Commands;
using GrapeCity.Wpf.SpreadSheet.Views;
using GrapeCity.Wpf.SpreadSheet.Views.Spreadsheet;
using ICommand = System.Windows.Input.ICommand;

namespace GrapeCity.Wpf.SpreadSheet
{
    /// <summary>
    /// The commands of the spreadsheet control: editing, moving, formatting and the clipboard.
    /// Each runs on a spread (<see cref="SpreadCommand.Execute(object, BelnoRex)"/>) and acts on
    /// its active sheet's selection. The Register… methods bind their keyboard shortcuts.
    /// </summary>
    public static class BuiltInCommands
    {
        /// <summary>
        /// A command whose checks and work are given as delegates. One that changes the workbook
        /// outside the command manager (changesWorkbook) tells the control's host when it is done.
        /// </summary>
        private sealed class DelegateSpreadCommand : SpreadCommand
        {
            private readonly Func<object, BelnoRex, bool> _canExecute;
            private readonly Action<object, BelnoRex> _execute;
            private readonly bool _changesWorkbook;

            internal DelegateSpreadCommand(string name, Func<object, BelnoRex, bool> canExecute, Action<object, BelnoRex> execute, bool changesWorkbook = false)
                : base(name)
            {
                _canExecute = canExecute;
                _execute = execute;
                _changesWorkbook = changesWorkbook;
            }

            protected override bool CanExecuteCore(object parameter, BelnoRex spread)
            {
                return _canExecute == null || _canExecute(parameter, spread);
            }

            /// <summary>
            /// The engine refuses a change it may not make (a locked cell of a protected sheet,
            /// nothing to paste) by throwing; the reason is shown, as a refused drag shows it.
            /// </summary>
            protected override void ExecuteCore(object parameter, BelnoRex spread)
            {
                try
                {
                    _execute(parameter, spread);
                    if (_changesWorkbook)
                    {
                        spread.OnWorkbookChanged();
                    }
                }
                catch (InvalidOperationException e)
                {
                    ShowRefusal(e.Message);
                }
            }
        }

        internal static void ShowRefusal(string message)
        {
            if (!string.IsNullOrEmpty(message))
            {
                MessageBox.Show(message, UI.ResourceManagers.Constants.DefaultDialogTitle, MessageBoxButton.OK, MessageBoxImage.Warning);
            }
        }

        /// <summary>
        /// Clears what the options name from the selection through the workbook's command manager,
        /// so the clearing can be undone; a refused one shows its reason.
        /// </summary>
        private static void ClearSelection(BelnoRex spread, ManipulationOptions options)
        {
            Worksheet sheet = spread.ActiveSheet;
            Run(sheet, new RangeActionsCommand(sheet, BuiltInDialogs.SelectedRanges(spread), options));
        }

        /// <summary>
        /// Makes a change (formats, a sort) to the selection through the workbook's command
        /// manager, so it can be undone; a refused one shows its reason. False when refused.
        /// </summary>
        private static bool ChangeSelection(BelnoRex spread, Action<IRange> change)
        {
            Worksheet sheet = spread.ActiveSheet;
            return Run(sheet, new StyleActionsCommand(sheet, BuiltInDialogs.SelectedRanges(spread), change));
        }

        /// <summary>
        /// Runs a command on the sheet through the workbook's command manager, which tells the
        /// control's host of the change; a refused one shows its reason. False when refused.
        /// </summary>
        internal static bool Run(Worksheet sheet, Command command)
        {
            CommandResult result = sheet.WorkbookSet.CommandManager.Execute(command, sheet.Workbook);
            if (!result.Success && result.CustomData != null)
            {
                ShowRefusal(result.CustomData.ToString());
            }
            return result.Success;
        }

        #region Editing and moving

        /// <summary>
        /// Starts editing the active cell; the parameter (a key or text event) gives the first
        /// input.
        /// </summary>
        public static readonly SpreadCommand EditActiveCell = new DelegateSpreadCommand("EditActiveCell",
            (p, s) => s.ActiveSheet != null && !s.IsEditing,
            (p, s) => s.StartCellEditing(p));

        /// <summary>
        /// Ends cell editing and keeps the edit; a parameter of true throws the edit away.
        /// </summary>
        public static readonly SpreadCommand StopEditing = new DelegateSpreadCommand("StopEditing",
            (p, s) => s.IsEditing,
            (p, s) => s.StopCellEditing(false, p is bool && (bool)p));

        /// <summary>
        /// Ends renaming a sheet tab; a parameter of true throws the new name away. It can run
        /// only while a tab is being renamed.
        /// </summary>
        public static readonly SpreadCommand StopSheetTabEditing = new DelegateSpreadCommand("StopSheetTabEditing",
            (p, s) => s.IsSheetTabEditing,
            (p, s) => s.StopSheetTabEditing(p is bool && (bool)p, true));

        /// <summary>
        /// Moves the active cell one row down (not past the last shown row) and selects it; while a cell
        /// is edited, it first commits the edit, which then moves on through this command.
        /// </summary>
        public static readonly SpreadCommand MoveDown = new DelegateSpreadCommand("MoveDown",
            (p, s) => s.ActiveSheet != null,
            (p, s) =>
            {
                if (s.IsEditing && s.ProcessingAction == ProcessingAction.Editing)
                {
                    s.StopCellEditing(moveActiveCell: true);
                    return;
                }
                Move(s, Direction.Down);
            });

        /// <summary>
        /// Moves the active cell one step in the <see cref="Direction"/> given (arrow keys) and
        /// selects it, while no cell is edited; while a formula is typed where a reference can go,
        /// it picks the cell that way into the formula instead.
        /// </summary>
        public static readonly SpreadCommand MoveActiveCell = new DelegateSpreadCommand("MoveActiveCell",
            (p, s) => p is Direction && s.ActiveSheet != null && (!s.IsEditing || s.CanPickReferenceByKey),
            (p, s) =>
            {
                if (s.IsEditing)
                {
                    s.PickReferenceByKey((Direction)p, true);
                    return;
                }
                Move(s, (Direction)p);
            });

        /// <summary>
        /// Tab, Shift+Tab and Shift+Enter: moves the active cell as <see cref="MoveActiveCell"/>
        /// does; while a cell is edited, it first commits the edit, as Enter does.
        /// </summary>
        public static readonly SpreadCommand CommitAndMoveActiveCell = new DelegateSpreadCommand("CommitAndMoveActiveCell",
            (p, s) => p is Direction && s.ActiveSheet != null && (!s.IsEditing || s.ProcessingAction == ProcessingAction.Editing),
            (p, s) =>
            {
                if (s.IsEditing && s.StopCellEditing() == StopEditingResult.Cancel)
                {
                    return;
                }
                Move(s, (Direction)p);
            });

        /// <summary>
        /// Jumps the active cell (Ctrl+arrow) to the edge of the filled run in the
        /// <see cref="Direction"/> given, or to the next filled cell, and selects it; while a
        /// formula is typed where a reference can go, it picks that cell into the formula instead.
        /// </summary>
        public static readonly SpreadCommand JumpActiveCell = new DelegateSpreadCommand("JumpActiveCell",
            (p, s) => p is Direction && s.ActiveSheet != null && (!s.IsEditing || s.CanPickReferenceByKey),
            (p, s) =>
            {
                if (s.IsEditing)
                {
                    s.PickReferenceByKey((Direction)p, false);
                    return;
                }
                Move(s, (Direction)p, false);
            });

        /// <summary>
        /// Moves the far corner of the last selection one step (Shift+arrow) in the
        /// <see cref="Direction"/> given, keeping the active cell.
        /// </summary>
        public static readonly SpreadCommand ExtendSelection = new DelegateSpreadCommand("ExtendSelection",
            (p, s) => p is Direction && s.ActiveSheet != null && !s.IsEditing,
            (p, s) => Extend(s, (Direction)p, true));

        /// <summary>
        /// Moves the far corner of the last selection as Ctrl+arrow jumps (Ctrl+Shift+arrow).
        /// </summary>
        public static readonly SpreadCommand ExtendSelectionToEdge = new DelegateSpreadCommand("ExtendSelectionToEdge",
            (p, s) => p is Direction && s.ActiveSheet != null && !s.IsEditing,
            (p, s) => Extend(s, (Direction)p, false));

        /// <summary>
        /// Moves the active cell a page (the rows the active pane shows) down (Down) or up (Up).
        /// </summary>
        public static readonly SpreadCommand MovePage = new DelegateSpreadCommand("MovePage",
            (p, s) => p is Direction && s.ActiveSheet != null && !s.IsEditing,
            (p, s) =>
            {
                Worksheet sheet = s.ActiveSheet;
                LayoutModel rows = s.LayoutData.GetRowLayoutModel(ViewportType.Cell);
                s.GetActivePane(sheet, out int paneRow, out int paneColumn);
                Viewport viewport = s.GetPane(paneRow, paneColumn)?.Viewport;
                if (rows.Count == 0 || viewport == null)
                {
                    return;
                }
                StartCell(s, out int row, out int column);
                if (row == Viewport.NewRowIndex && (Direction)p == Direction.Down)
                {
                    // No row lies below the new data row: it stays selected.
                    return;
                }
                int page = Math.Max(1, Math.Min(viewport.Row2, rows.Count - 1) - Math.Max(viewport.Row, 0));
                SelectCell(s, sheet, CellNavigation.PageStep(rows, row, page, (Direction)p == Direction.Up), column);
            });

        /// <summary>
        /// Moves the active cell to the first shown column of its row (Home); with a parameter
        /// of true, to the first shown cell of the sheet (Ctrl+Home).
        /// </summary>
        public static readonly SpreadCommand MoveHome = new DelegateSpreadCommand("MoveHome",
            (p, s) => s.ActiveSheet != null && !s.IsEditing,
            (p, s) =>
            {
                Worksheet sheet = s.ActiveSheet;
                LayoutModel rows = s.LayoutData.GetRowLayoutModel(ViewportType.Cell);
                LayoutModel columns = s.LayoutData.GetColumnLayoutModel(ViewportType.Cell);
                if (rows.Count == 0 || columns.Count == 0)
                {
                    return;
                }
                StartCell(s, out int row, out int column);
                SelectCell(s, sheet, p is bool && (bool)p ? rows.GetModelIndex(0) : row, columns.GetModelIndex(0));
            });

        /// <summary>
        /// Moves the active cell to the last cell of the sheet's used range (Ctrl+End).
        /// </summary>
        public static readonly SpreadCommand MoveEnd = new DelegateSpreadCommand("MoveEnd",
            (p, s) => s.ActiveSheet != null && !s.IsEditing,
            (p, s) =>
            {
                IRange used = s.ActiveSheet.UsedRange;
                SelectCell(s, s.ActiveSheet, used.Row + used.RowCount - 1, used.Column + used.ColumnCount - 1);
            });

        /// <summary>
        /// Steps from the active cell over hidden rows and columns and merged blocks (nextCell), or
        /// jumps as Ctrl+arrow does; false when there is no cell that way.
        /// </summary>
        private static bool Move(BelnoRex spread, Direction direction, bool nextCell = true)
        {
            Worksheet sheet = spread.ActiveSheet;
            int row, column;
            StartCell(spread, out row, out column);
            RangeReference next = spread.AdjustRangeReference(direction, new RangeReference(row, column, CellRelation.None), row, column, nextCell, false);
            if (next.IsEmpty())
            {
                return false;
            }
            // Enter from the last bound row steps onto the bound sheet's new data row, and Tab
            // moves along it. Enter on the filled new row adds it, and the next new row follows.
            if (next.Row == Viewport.NewRowIndex && spread.IsNewRowSelected && direction == Direction.Down)
            {
                spread.CommitNewRow();
            }
            SelectCell(spread, sheet, next.Row, next.Column);
            return true;
        }

        /// <summary>
        /// The cell the moving keys start from: the active cell, or the anchor cell of the new data
        /// row while that row is selected.
        /// </summary>
        private static void StartCell(BelnoRex spread, out int row, out int column)
        {
            spread.ActiveSheet.View.GetActiveCell(out row, out column);
            row = Math.Max(row, 0);
            column = Math.Max(column, 0);
            if (spread.IsNewRowSelected)
            {
                row = Viewport.NewRowIndex;
                column = spread._newRowAnchorColumn;
            }
        }

        /// <summary>
        /// Steps the corner of the last selection that lies across from the active cell and
        /// selects from the active cell to there, widened over the merged cells it cuts.
        /// </summary>
        private static void Extend(BelnoRex spread, Direction direction, bool nextCell)
        {
            Worksheet sheet = spread.ActiveSheet;
            WorksheetView view = sheet.View;
            view.GetActiveCell(out int row, out int column);
            row = Math.Max(row, 0);
            column = Math.Max(column, 0);
            Reference[] selections = view.GetSelections(true);
            Reference last = selections.Length == 0 ? new Reference(row, column, row, column) : selections[selections.Length - 1];
            int endRow = last.Row == row ? last.Row2 : last.Row;
            int endColumn = last.Column == column ? last.Column2 : last.Column;
            RangeReference next = spread.AdjustRangeReference(direction, new RangeReference(endRow, endColumn, CellRelation.None), endRow, endColumn, nextCell, false);
            if (next.IsEmpty() || next.Row == Viewport.NewRowIndex)
            {
                return;
            }
            int row2 = direction == Direction.Left || direction == Direction.Right ? endRow : next.Row;
            int column2 = direction == Direction.Up || direction == Direction.Down ? endColumn : next.Column;
            Reference range = Views.Spreadsheet.Adapters.WorksheetSelectionAdapter.GetMergedRange(sheet, Math.Min(row, row2), Math.Min(column, column2), Math.Max(row, row2), Math.Max(column, column2));
            view.ClearSelections(false);
            for (int i = 0; i < selections.Length - 1; i++)
            {
                view.AddSelection(selections[i].Row, selections[i].Column, selections[i].Row2, selections[i].Column2, false);
            }
            view.AddSelection(range.Row, range.Column, range.Row2, range.Column2, false);
            spread.OnSelectionChanged(sheet);
            spread.InvalidateSelections(false);
            // Only the axis that moved scrolls: the other keeps a row or column the pane shows.
            spread.GetActivePane(sheet, out int paneRow, out int paneColumn);
            Viewport viewport = spread.GetPane(paneRow, paneColumn)?.Viewport;
            LayoutModel rows = spread.LayoutData.GetRowLayoutModel(ViewportType.Cell);
            LayoutModel columns = spread.LayoutData.GetColumnLayoutModel(ViewportType.Cell);
            if (viewport != null && (direction == Direction.Left || direction == Direction.Right) && rows.Count > 0)
            {
                row2 = rows.GetModelIndex(Math.Min(Math.Max(viewport.Row, 0), rows.Count - 1));
            }
            if (viewport != null && (direction == Direction.Up || direction == Direction.Down) && columns.Count > 0)
            {
                column2 = columns.GetModelIndex(Math.Min(Math.Max(viewport.Column, 0), columns.Count - 1));
            }
            spread.ScrollToRange(paneRow, paneColumn, row2, column2, row2, column2, ScrollMode.Nearest);
        }

        /// <summary>
        /// Makes the cell of a <see cref="WorksheetReference"/> (row and column of its
        /// reference) the active and only selected cell of that sheet; with any other parameter
        /// (an event, as a button cell passes), the active sheet's active cell.
        /// </summary>
        public static readonly SpreadCommand SelectActiveCell = new DelegateSpreadCommand("SelectActiveCell",
            (p, s) => p is WorksheetReference ? ((WorksheetReference)p).Worksheet != null : s.ActiveSheet != null,
            (p, s) =>
            {
                if (p is WorksheetReference target)
                {
                    SelectCell(s, (Worksheet)target.Worksheet, target.Reference.Row, target.Reference.Column);
                    return;
                }
                s.ActiveSheet.View.GetActiveCell(out int row, out int column);
                SelectCell(s, s.ActiveSheet, row, column);
            });

        /// <summary>
        /// Leaves the active cell for the given one: the selection becomes that cell, the leave and
        /// enter events are raised, and the selection is drawn again. A cell of the new data row
        /// selects that row at the column.
        /// </summary>
        private static void SelectCell(BelnoRex spread, Worksheet sheet, int row, int column)
        {
            if (row == Viewport.NewRowIndex)
            {
                spread.SelectNewRow(column, column, column);
                return;
            }
            WorksheetView view = sheet.View;
            view.GetActiveCell(out int activeRow, out int activeColumn);
            if (spread.OnLeaveCell(activeRow, activeColumn, row, column))
            {
                return;
            }
            if (spread.IsNewRowSelected)
            {
                spread.DeselectNewRow();
            }
            view.SetSelection(new Reference(row, column, row, column));
            view.SetActiveCell(row, column, true, false);
            spread.OnEnterCell(row, column);
            spread.OnSelectionChanged(sheet);
            spread.InvalidateSelections(false);
            spread.ScrollToActiveCell();
        }

        #endregion

        #region Clipboard and clearing

        /// <summary>
        /// Copies the selection; on the new data row, puts its anchor cell's text on the system
        /// clipboard, which a paste then reads.
        /// </summary>
        public static readonly SpreadCommand CopySelectedCells = new DelegateSpreadCommand("CopySelectedCells",
            (p, s) => s.ActiveSheet != null && !s.IsEditing,
            (p, s) =>
            {
                if (s.IsNewRowSelected)
                {
                    CopyNewRowCell(s);
                    return;
                }
                Selection(s).Copy();
            });

        /// <summary>
        /// Cuts the selection; on the new data row, puts its anchor cell's text on the system
        /// clipboard (which a paste then reads) and clears that cell as <see cref="Delete"/> does.
        /// </summary>
        public static readonly SpreadCommand CutSelectedCells = new DelegateSpreadCommand("CutSelectedCells",
            (p, s) => s.ActiveSheet != null && !s.IsEditing,
            (p, s) =>
            {
                if (s.IsNewRowSelected)
                {
                    if (CopyNewRowCell(s))
                    {
                        ClearNewRowCell(s);
                    }
                    return;
                }
                Selection(s).Cut();
            });

        /// <summary>
        /// Puts the text of the new data row's anchor cell on the system clipboard; false when
        /// another program holds the clipboard, so nothing is copied.
        /// </summary>
        private static bool CopyNewRowCell(BelnoRex spread)
        {
            spread.StopClipboardCopyingWorksheet(true);
            try
            {
                Clipboard.SetText(Convert.ToString(spread.GetNewRowCellData(spread._newRowAnchorColumn, false)?.Value));
            }
            catch (System.Runtime.InteropServices.ExternalException)
            {
                return false;
            }
            return true;
        }

        /// <summary>
        /// Pastes at the active cell what the parameter names (a <see cref="ManipulationOptions"/>;
        /// everything when there is none). On the new data row, the copied cells (or the system
        /// clipboard's) go into the row from its anchor column on, through the command manager.
        /// </summary>
        public static readonly SpreadCommand PasteContentFromClipboard = new DelegateSpreadCommand("PasteContentFromClipboard",
            (p, s) => s.ActiveSheet != null && !s.IsEditing,
            (p, s) =>
            {
                if (s.IsNewRowSelected)
                {
                    s.ActiveSheet.WorkbookSet.CommandManager.Execute(new NewDataRowClipboardPasteCommand((WpfWorksheet)s.ActiveSheet, 0, 0, s._newRowAnchorColumn), null, true);
                    return;
                }
                Selection(s).Paste(p is ManipulationOptions ? (ManipulationOptions)p : ManipulationOptions.All);
            }, true);

        /// <summary>
        /// Deletes the selected shapes and charts; with none selected, clears the values of the
        /// selection, keeping its formats, or the anchor cell of the new data row.
        /// </summary>
        public static readonly SpreadCommand Delete = new DelegateSpreadCommand("Delete",
            (p, s) => s.ActiveSheet != null && !s.IsEditing,
            (p, s) =>
            {
                if (!WpfWorksheetDrawing.DeleteSelected(s.ActiveSheet.Drawing))
                {
                    if (s.IsNewRowSelected)
                    {
                        ClearNewRowCell(s);
                        return;
                    }
                    ClearSelection(s, ManipulationOptions.Value | ManipulationOptions.Formulas);
                }
            }) { IncludeShapes = true };

        /// <summary>
        /// Clears the anchor cell of the new data row through the command manager, as an edit of
        /// the row does, so undo brings it back.
        /// </summary>
        private static void ClearNewRowCell(BelnoRex spread)
        {
            spread.ActiveSheet.WorkbookSet.CommandManager.Execute(spread.CreateCellEditCommand(null), null, true);
        }

        /// <summary>
        /// Clears everything from the selection (Ctrl+Backspace); on the new data row, its anchor
        /// cell, as <see cref="Delete"/> does.
        /// </summary>
        public static readonly SpreadCommand ClearAll = new DelegateSpreadCommand("ClearAll",
            (p, s) => s.ActiveSheet != null && !s.IsEditing,
            (p, s) =>
            {
                if (s.IsNewRowSelected)
                {
                    ClearNewRowCell(s);
                    return;
                }
                ClearSelection(s, ManipulationOptions.All);
            });

        public static readonly SpreadCommand ClearFormat = new DelegateSpreadCommand("ClearFormat",
            (p, s) => s.ActiveSheet != null && !s.IsEditing,
            (p, s) => ChangeSelection(s, range => range.ClearFormats()));

        #endregion

        #region Sort and filter

        /// <summary>
        /// Sorts the selection by the active cell's column in the <see cref="SortOrder"/> given.
        /// </summary>
        public static readonly SpreadCommand SortSelection = new DelegateSpreadCommand("SortSelection",
            (p, s) => p is SortOrder && s.ActiveSheet != null && !s.IsEditing,
            (p, s) =>
            {
                int row, column;
                s.ActiveSheet.View.GetActiveCell(out row, out column);
                var fields = new[] { new SortField(Math.Max(column, 0), (SortOrder)p) };
                ChangeSelection(s, range => range.Sort(fields, false, false));
            });

        /// <summary>
        /// Whether the selection can take an auto filter (sort and filter need one area).
        /// </summary>
        public static readonly SpreadCommand CheckAutoFilterAvailability = new DelegateSpreadCommand("CheckAutoFilterAvailability",
            (p, s) => s.ActiveSheet != null && !s.IsEditing && ((WorksheetView)s.ActiveSheet.View).SelectionCount <= 1,
            (p, s) => { });

        /// <summary>
        /// Turns the auto filter of the selection on, or off when the sheet has one.
        /// </summary>
        public static readonly SpreadCommand ApplyFilterSelection = new DelegateSpreadCommand("ApplyFilterSelection",
            (p, s) => s.ActiveSheet != null && !s.IsEditing,
            (p, s) => Run(s.ActiveSheet, new RangeFilterCommand(s.ActiveSheet, BuiltInDialogs.SelectedRanges(s)[0])));

        public static readonly SpreadCommand ReApplySortFilterSelection = new DelegateSpreadCommand("ReApplySortFilterSelection",
            (p, s) => s.ActiveSheet != null && s.ActiveSheet.AutoFilter != null,
            (p, s) => s.ActiveSheet.AutoFilter.ApplyFilter(), true);

        public static readonly SpreadCommand ClearSortFilterSelection = new DelegateSpreadCommand("ClearSortFilterSelection",
            (p, s) => s.ActiveSheet != null && s.ActiveSheet.AutoFilter != null,
            (p, s) => s.ActiveSheet.AutoFilter.ShowAllData(), true);

        #endregion

        #region Formatting

        /// <summary>
        /// Applies one formatting value to the selection: a font name (string), a font size
        /// (double, 1 to 409: the font size box's Enter and Tab send another as it stands, which is refused), a font colour (<see cref="Color"/>), a fill (<see cref="Fill"/>), a border
        /// (<see cref="Border"/>), or a border category as (name, value): a Border, or the line
        /// styles of diagonal down, diagonal up, top, right, bottom, left, inside horizontal and
        /// inside vertical, where None leaves that line as it is.
        /// </summary>
        public static readonly SpreadCommand FontCommand = new DelegateSpreadCommand("FontCommand",
            (p, s) => p != null && !(p is double && ((double)p < 1 || (double)p > 409)) && s.ActiveSheet != null && !s.IsEditing,
            (p, s) => ChangeSelection(s, range => ApplyFormatValue(range, p)));

        public static readonly SpreadCommand FontBoldCommand = new DelegateSpreadCommand("FontBoldCommand",
            (p, s) => s.ActiveSheet != null && !s.IsEditing,
            (p, s) => ChangeSelection(s, range => range.Font.Bold = p is bool ? (bool)p : !(range.Font.Bold == true)));

        public static readonly SpreadCommand FontItalicCommand = new DelegateSpreadCommand("FontItalicCommand",
            (p, s) => s.ActiveSheet != null && !s.IsEditing,
            (p, s) => ChangeSelection(s, range => range.Font.Italic = p is bool ? (bool)p : !(range.Font.Italic == true)));

        /// <summary>
        /// Sets the underline given (an <see cref="UnderlineStyle"/>), or switches a single
        /// underline on and off.
        /// </summary>
        public static readonly SpreadCommand FontUnderlineCommand = new DelegateSpreadCommand("FontUnderlineCommand",
            (p, s) => s.ActiveSheet != null && !s.IsEditing,
            (p, s) => ChangeSelection(s, range =>
            {
                range.Font.Underline = p is UnderlineStyle ? (UnderlineStyle)p
                    : (range.Font.Underline == UnderlineStyle.None ? UnderlineStyle.Single : UnderlineStyle.None);
            }));

        /// <summary>
        /// Sets the alignment given (a horizontal or a vertical one) on the selection.
        /// </summary>
        public static readonly SpreadCommand AlignCells = new DelegateSpreadCommand("AlignCells",
            (p, s) => s.ActiveSheet != null && !s.IsEditing,
            (p, s) => ChangeSelection(s, range =>
            {
                if (p is GrapeCity.Spreadsheet.HorizontalAlignment)
                {
                    range.HorizontalAlignment = (GrapeCity.Spreadsheet.HorizontalAlignment)p;
                }
                else if (p is GrapeCity.Spreadsheet.VerticalAlignment)
                {
                    range.VerticalAlignment = (GrapeCity.Spreadsheet.VerticalAlignment)p;
                }
            }));

        /// <summary>
        /// Increases the indent by one (parameter true) or decreases it (false), between 0 and 15; a
        /// mixed indent counts as 0.
        /// </summary>
        public static readonly SpreadCommand InsertIndent = new DelegateSpreadCommand("InsertIndent",
            (p, s) => p is bool && s.ActiveSheet != null && !s.IsEditing,
            (p, s) => ChangeSelection(s, range =>
            {
                object current = range.IndentLevel;
                int indent = current is int ? (int)current : 0;
                range.IndentLevel = Math.Max(0, Math.Min(15, indent + ((bool)p ? 1 : -1)));
            }));

        /// <summary>
        /// Sets the number format given as a <see cref="NumberFormat"/> or a format code.
        /// </summary>
        public static readonly SpreadCommand NumberFormat = new DelegateSpreadCommand("NumberFormat",
            (p, s) => (p is GrapeCity.Spreadsheet.NumberFormat || p is string) && s.ActiveSheet != null && !s.IsEditing,
            (p, s) => ChangeSelection(s, range => range.NumberFormat = p is string ? (string)p : ((GrapeCity.Spreadsheet.NumberFormat)p).FormatCode));

        /// <summary>
        /// Applies a built-in cell style (a <see cref="BuiltInStyle"/>, such as Percent or Comma), by
        /// the style's name.
        /// </summary>
        public static readonly SpreadCommand ApplyBuiltInCellStyle = new DelegateSpreadCommand("ApplyBuiltInCellStyle",
            (p, s) => p is BuiltInStyle && s.ActiveSheet != null && !s.IsEditing,
            (p, s) => Run(s.ActiveSheet, CellStyleCommand.Apply(s.ActiveSheet, BuiltInDialogs.SelectedRanges(s), ((BuiltInStyle)p).ToString())));

        /// <summary>
        /// Opens Format Cells for the selection. The parameter is (command, tab): the tab as a
        /// <see cref="FormatCellsTabs"/>, or a number category index to open the Number tab on;
        /// the command runs after the format is applied. On OK the format is applied to the
        /// selection.
        /// </summary>
        public static readonly SpreadCommand FormatCells = new DelegateSpreadCommand("FormatCells",
            (p, s) => s.ActiveSheet != null && !s.IsEditing,
            (p, s) => ShowFormatCells(p, s));

        private static void ShowFormatCells(object parameter, BelnoRex spread)
        {
            ICommand after = null;
            object tab = parameter;
            var args = parameter as Tuple<ICommand, object>;
            if (args != null)
            {
                after = args.Item1;
                tab = args.Item2;
            }
            IRange range = Selection(spread);
            StyleFormat format = ((Worksheet)range.Worksheet).GetStyleFormat(range.Row, range.Column, true);
            FormatCellsTabs activeTab = tab is FormatCellsTabs ? (FormatCellsTabs)tab : (tab is int ? FormatCellsTabs.Number : spread.FormatCellsRecentTab);
            int numberCategory = tab is int ? (int)tab : 0;
            IDialog dialog = BuiltInDialogs.FormatCells(spread, range, format, activeTab, numberCategory, range.Value);
            if (!dialog.ShowDialog())
            {
                return;
            }
            var control = (FormatCellsControl)((DesignerDialog)dialog).DialogControl;
            if (!ChangeSelection(spread, cells => StyleFormatApplier.Apply(cells, control.ChangedFormat, control.IsMergedCell)))
            {
                return;
            }
            spread.InvalidateLayout();
            if (after != null && after.CanExecute(dialog.Value))
            {
                after.Execute(dialog.Value);
            }
        }

        private static void ApplyFormatValue(IRange range, object value)
        {
            var category = value as Tuple<string, object>;
            if (category != null)
            {
                value = category.Item2;
            }
            if (value is string)
            {
                range.Font.Name = (string)value;
            }
            else if (value is double)
            {
                range.Font.Size = (double)value;
            }
            else if (value is Color)
            {
                range.Font.Color = (Color)value;
            }
            else if (value is Fill)
            {
                range.Interior.ApplyInterior((Fill)value);
            }
            else if (value is Border)
            {
                // No Border (Border.NoBorder, its edges only) takes the lines inside the block away too.
                var border = (Border)value;
                if (border == Border.NoBorder)
                {
                    border.Horizontal = border.Vertical = BorderLine.NoLine;
                }
                range.Borders.ApplyBorder(border);
            }
            else if (value is IList<BorderLineStyle>)
            {
                var styles = (IList<BorderLineStyle>)value;
                BordersIndex[] order = { BordersIndex.DiagonalDown, BordersIndex.DiagonalUp, BordersIndex.EdgeTop, BordersIndex.EdgeRight,
                    BordersIndex.EdgeBottom, BordersIndex.EdgeLeft, BordersIndex.InsideHorizontal, BordersIndex.InsideVertical };
                for (int i = 0; i < order.Length && i < styles.Count; i++)
                {
                    if (styles[i] != BorderLineStyle.None)
                    {
                        range.Borders[order[i]].LineStyle = styles[i];
                    }
                }
            }
        }

        #endregion

        /// <summary>
        /// The selected cells of the active sheet (its active cell when nothing is selected).
        /// </summary>
        private static IRange Selection(BelnoRex spread)
        {
            return spread.ActiveSheet.Range(BuiltInDialogs.SelectedRanges(spread));
        }

        #region Shortcuts

        private static void Bind(SpreadCommandManager manager, ICommand command, Key key, ModifierKeys modifiers, object parameter = null)
        {
            manager.RegisterInputBinding(new InputBinding(command, new KeyGesture(key, modifiers)) { CommandParameter = parameter });
        }

        internal static void RegisterNavigationShortcuts(SpreadCommandManager manager)
        {
            Bind(manager, MoveDown, Key.Enter, ModifierKeys.None);
            Bind(manager, MoveActiveCell, Key.Up, ModifierKeys.None, Direction.Up);
            Bind(manager, MoveActiveCell, Key.Down, ModifierKeys.None, Direction.Down);
            Bind(manager, MoveActiveCell, Key.Left, ModifierKeys.None, Direction.Left);
            Bind(manager, MoveActiveCell, Key.Right, ModifierKeys.None, Direction.Right);
            Bind(manager, CommitAndMoveActiveCell, Key.Tab, ModifierKeys.None, Direction.Right);
            Bind(manager, CommitAndMoveActiveCell, Key.Tab, ModifierKeys.Shift, Direction.Left);
            Bind(manager, CommitAndMoveActiveCell, Key.Enter, ModifierKeys.Shift, Direction.Up);
            foreach (var key in new[] { Tuple.Create(Key.Up, Direction.Up), Tuple.Create(Key.Down, Direction.Down), Tuple.Create(Key.Left, Direction.Left), Tuple.Create(Key.Right, Direction.Right) })
            {
                Bind(manager, JumpActiveCell, key.Item1, ModifierKeys.Control, key.Item2);
                Bind(manager, ExtendSelection, key.Item1, ModifierKeys.Shift, key.Item2);
                Bind(manager, ExtendSelectionToEdge, key.Item1, ModifierKeys.Control | ModifierKeys.Shift, key.Item2);
            }
            Bind(manager, MovePage, Key.PageDown, ModifierKeys.None, Direction.Down);
            Bind(manager, MovePage, Key.PageUp, ModifierKeys.None, Direction.Up);
            Bind(manager, MoveHome, Key.Home, ModifierKeys.None, false);
            Bind(manager, MoveHome, Key.Home, ModifierKeys.Control, true);
            Bind(manager, MoveEnd, Key.End, ModifierKeys.Control);
        }

        internal static void RegisterCellEditModeShortcuts(SpreadCommandManager manager)
        {
            Bind(manager, EditActiveCell, Key.F2, ModifierKeys.None);
            Bind(manager, StopEditing, Key.Escape, ModifierKeys.None, true);
        }

        internal static void RegisterNumberFormattingShortcuts(SpreadCommandManager manager)
        {
            Bind(manager, ApplyBuiltInCellStyle, Key.D5, ModifierKeys.Control | ModifierKeys.Shift, BuiltInStyle.Percent);
            Bind(manager, ApplyBuiltInCellStyle, Key.D1, ModifierKeys.Control | ModifierKeys.Shift, BuiltInStyle.Comma);
        }

        internal static void RegisterFormattingShortcuts(SpreadCommandManager manager)
        {
            Bind(manager, FormatCells, Key.D1, ModifierKeys.Control);
            Bind(manager, FontBoldCommand, Key.B, ModifierKeys.Control);
            Bind(manager, FontItalicCommand, Key.I, ModifierKeys.Control);
            Bind(manager, FontUnderlineCommand, Key.U, ModifierKeys.Control);
        }

        internal static void RegisterSelectionShortcuts(SpreadCommandManager manager)
        {
            Bind(manager, SelectAll, Key.A, ModifierKeys.Control);
        }

        internal static void RegisterGridOperations(SpreadCommandManager manager)
        {
            Bind(manager, Delete, Key.Delete, ModifierKeys.None);
            Bind(manager, ClearAll, Key.Back, ModifierKeys.Control);
        }

        internal static void RegisterFormulasShortcuts(SpreadCommandManager manager)
        {
            Bind(manager, Calculate, Key.F9, ModifierKeys.None);
        }

        internal static void RegisterGeneralShortcuts(SpreadCommandManager manager)
        {
            Bind(manager, CopySelectedCells, Key.C, ModifierKeys.Control);
            Bind(manager, CutSelectedCells, Key.X, ModifierKeys.Control);
            Bind(manager, PasteContentFromClipboard, Key.V, ModifierKeys.Control);
        }

        /// <summary>
        /// Selects every cell of the active sheet.
        /// </summary>
        internal static readonly SpreadCommand SelectAll = new DelegateSpreadCommand("SelectAll",
            (p, s) => s.ActiveSheet != null && !s.IsEditing,
            (p, s) =>
            {
                Worksheet sheet = s.ActiveSheet;
                sheet.View.SetSelection(new Reference(0, 0, sheet.RowCount - 1, sheet.ColumnCount - 1));
                s.OnSelectionChanged(sheet);
                s.InvalidateSelections(false);
            });

        /// <summary>
        /// Recalculates the workbook's formulas.
        /// </summary>
        internal static readonly SpreadCommand Calculate = new DelegateSpreadCommand("Calculate",
            (p, s) => s.Workbook != null,
            (p, s) => s.Workbook.Calculate());

        #endregion
    }
}
