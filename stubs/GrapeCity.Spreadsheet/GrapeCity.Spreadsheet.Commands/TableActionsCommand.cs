// Stands in for the spreadsheet engine, which can't be had: only the members the parts use.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Text.RegularExpressions;
using ClosedXML.Excel;
using GrapeCity.Spreadsheet;

namespace GrapeCity.Spreadsheet.Commands
{
    /// <summary>
    /// Changes a table: shows or hides one of its options, renames it (with the formulas naming it), turns it back into a
    /// plain range, moves rows or columns inside it, makes a table of a range or gives a table
    /// another range. Undo puts back the option, the name (in those formulas too), the cells (and the formulas a move
    /// changed elsewhere) or the table as it was.
    /// </summary>
    public sealed partial class TableActionsCommand : RangeActionsCommand
    {
        private enum Kind
        {
            Toggle,
            Rename,
            ConvertToRange,
            Move,
            Create,
            Resize
        }

        private static readonly Regex NamePattern = new Regex(@"^[A-Za-z_\\][A-Za-z0-9_.\\]*$");
        private static readonly Regex CellPattern = new Regex(@"^([A-Za-z]{1,3}[0-9]+|[Rr][0-9]*[Cc][0-9]*)$");

        /// <summary>A cell or block of cells a formula names, outside quoted text and not another sheet's or a function's name.</summary>
        private static readonly Regex ReferenceText = new Regex(@"""[^""]*""|(?<![A-Za-z0-9_.!$:])\$?([A-Za-z]{1,3})\$?(\d{1,7})(?::\$?([A-Za-z]{1,3})\$?(\d{1,7}))?(?![A-Za-z0-9_(!:])");

        private readonly Kind _kind;
        private readonly TableActions _action;
        private readonly bool _value;
        private readonly string _name;
        private Table _table;
        private bool _oldValue;
        private string _oldName;
        private Reference _oldReference;
        private bool[] _oldOptions;
        private string[] _oldNames;
        private ITableStyle _oldStyle;
        private readonly Reference _range;
        private readonly bool _hasHeaders;
        private readonly bool _inPlace;
        private readonly int _from;
        private readonly int _to;
        private readonly int _count;
        private readonly bool _isRow;
        private CellSnapshot _saved;
        private List<(int Row, int Column, string Formula)> _followed;
        private bool _headerRowPutIn;
        private (XLTotalsRowFunction Function, string Formula, string Label)[] _oldTotals;

        /// <summary>Shows (value true) or hides the table option.</summary>
        public TableActionsCommand(ITable table, TableActions action, bool value)
            : base((Worksheet)table.Worksheet)
        {
            _table = (Table)table;
            _kind = Kind.Toggle;
            _action = action;
            _value = value;
        }

        /// <summary>Renames the table.</summary>
        public TableActionsCommand(ITable table, string name)
            : base((Worksheet)table.Worksheet)
        {
            _table = (Table)table;
            _kind = Kind.Rename;
            _name = name;
        }

        /// <summary>Turns the table into a plain range: the cells stay, the table goes.</summary>
        public TableActionsCommand(ITable table)
            : base((Worksheet)table.Worksheet)
        {
            _table = (Table)table;
            _kind = Kind.ConvertToRange;
        }

        /// <summary>
        /// Moves count rows (isRow) or columns of the table from fromIndex to before toIndex,
        /// indexes being sheet rows or columns; only the table's own cells between them change places.
        /// </summary>
        public TableActionsCommand(ITable table, int fromIndex, int toIndex, int count, bool isRow, ManipulationOptions options, Actions action)
            : base((Worksheet)table.Worksheet,
                  isRow ? fromIndex : ((Table)table).Reference.Row,
                  isRow ? ((Table)table).Reference.Column : fromIndex,
                  isRow ? count : ((Table)table).Reference.Row2 - ((Table)table).Reference.Row + 1,
                  isRow ? ((Table)table).Reference.Column2 - ((Table)table).Reference.Column + 1 : count,
                  (Worksheet)table.Worksheet,
                  isRow ? toIndex : ((Table)table).Reference.Row,
                  isRow ? ((Table)table).Reference.Column : toIndex,
                  options,
                  isRow ? Actions.InsertSplitOverRow : Actions.InsertSplitOverColumn,
                  true)
        {
            _table = (Table)table;
            _kind = Kind.Move;
            _inPlace = toIndex >= fromIndex && toIndex <= fromIndex + count;
            _from = fromIndex;
            _to = toIndex;
            _count = count;
            _isRow = isRow;
        }

        /// <summary>
        /// Makes a table of the range; without headers a header row is put in above it. Undo
        /// takes the table and the row put in away and puts the cells back.
        /// </summary>
        public TableActionsCommand(IRange range, bool hasHeaders)
            : base((Worksheet)range.Worksheet)
        {
            _kind = Kind.Create;
            _range = new Reference(range.Row, range.Column, range.Row2, range.Column2);
            _hasHeaders = hasHeaders;
        }

        /// <summary>Makes the table cover the range instead; undo gives it its old range.</summary>
        public TableActionsCommand(ITable table, IRange range)
            : base((Worksheet)table.Worksheet)
        {
            _table = (Table)table;
            _kind = Kind.Resize;
            _range = new Reference(range.Row, range.Column, range.Row2, range.Column2);
        }

        /// <summary>The table changed; after a run that makes one, the table made.</summary>
        public ITable Table
        {
            get { return _table; }
        }

        protected override CommandResult CanExecuteCore()
        {
            string refusal = null;
            if ((_kind == Kind.Move || _kind == Kind.Resize) && !_table.ShowHeaders)
            {
                // ClosedXML gives a table another range only while it shows its header row.
                refusal = "A table without its header row can't be resized or have its rows or columns moved.";
            }
            else if (_kind == Kind.Move && _isRow && !_inPlace && Math.Min(_from, _to) == _table.Reference.Row
                && RepeatsHeader(new Reference(_to < _from ? _from : _from + _count, _table.Reference.Column, _table.Reference.Row2, _table.Reference.Column2)))
            {
                // The row that comes to the table's top names its columns, and a name may not repeat.
                refusal = "Two header cells hold the same name.";
            }
            else if (_kind == Kind.Move)
            {
                // Rows or columns dropped among themselves stay where they are.
                return _inPlace ? new CommandResult(false, CommandActions.None, Worksheet, null) : base.CanExecuteCore();
            }
            else if (Worksheet.ProtectContents)
            {
                refusal = "The table is on a protected sheet.";
            }
            else if (_kind == Kind.Rename)
            {
                refusal = CheckName(_name);
            }
            else if (_kind == Kind.Resize && (_range.Row != _table.Reference.Row || !_range.IsIntersected(_table.Reference) || (_table.ShowHeaders && _range.Row2 == _range.Row)))
            {
                // A table without a row below its headers can't be saved.
                refusal = "The headers must remain in the same row, with a row below them, and the new range must overlap the table.";
            }
            else if ((_kind == Kind.Create || _kind == Kind.Resize) && Worksheet.Tables.Query(_range.Row, _range.Column, _range.Row2, _range.Column2).Any(t => t != _table))
            {
                refusal = "A table cannot overlap another table.";
            }
            else if ((_kind == Kind.Create && _hasHeaders || _kind == Kind.Resize) && RepeatsHeader(_range))
            {
                // ClosedXML names the columns after the header cells, and a name may not repeat.
                refusal = "Two header cells hold the same name.";
            }
            else if (_kind == Kind.Create && CreatedRow2() >= Worksheet.RowCount)
            {
                refusal = "The table would reach past the sheet's last row.";
            }
            else if (_kind == Kind.Create && Worksheet.Xl.AutoFilter.IsEnabled && Worksheet.Xl.AutoFilter.Range.Intersects(Worksheet.Xl.Range(_range.Row + 1, _range.Column + 1, _range.Row2 + 1, _range.Column2 + 1)))
            {
                refusal = "A table cannot overlap the sheet's filter.";
            }
            else if (_kind == Kind.Create && PutsRowIn() && Worksheet.Tables.Query(_range.Row2 + 1, _range.Column, Worksheet.RowCount - 1, _range.Column2).Any(t => t.Reference.Column < _range.Column || t.Reference.Column2 > _range.Column2))
            {
                // The row put in moves down only the block's columns, which would split a wider table below.
                refusal = "The row put in would move only part of a table below.";
            }
            return refusal == null
                ? new CommandResult(true, CommandActions.None, Worksheet, null)
                : new CommandResult(false, CommandActions.None, Worksheet, null) { CustomData = refusal };
        }

        protected override void SaveUndoStateCore()
        {
            if (_kind == Kind.Create)
            {
                _saved = new CellSnapshot(Worksheet, new Reference(_range.Row, _range.Column, CreatedRow2(), _range.Column2));
                return;
            }
            _oldReference = _table.Reference;
            if (_kind == Kind.Move)
            {
                // The columns' totals, given back on undo: the cells put back land the totals row's labels while the columns are still in the
                // moved order, and a label ClosedXML gives a column takes its function.
                _oldTotals = _table.Xl.Fields.Select(f => _table.ShowTotals ? (f.TotalsRowFunction, f.TotalsRowFunction == XLTotalsRowFunction.Custom ? f.TotalsRowFormulaA1 : null, f.TotalsRowLabel) : (XLTotalsRowFunction.None, null, null)).ToArray();
                base.SaveUndoStateCore();
                return;
            }
            if (_kind == Kind.Resize)
            {
                // The new columns' header cells are given names.
                _saved = new CellSnapshot(Worksheet, _oldReference.Union(_range.Row, _range.Column, _range.Row2, _range.Column2));
                return;
            }
            _oldName = _table.Name;
            _oldStyle = _table.TableStyle;
            _oldOptions = Options(_table);
            _oldNames = _table.Xl.Fields.Select(f => f.Name).ToArray();
            if (_kind == Kind.Toggle)
            {
                _oldValue = Get(_action);
                // A totals row taken away leaves its cells empty when it is shown again; undo puts them back.
                Reference r = _oldReference;
                _saved = _action == TableActions.ToggleTotalRow && _oldValue ? new CellSnapshot(Worksheet, new Reference(r.Row2, r.Column, r.Row2, r.Column2)) : null;
            }
        }

        protected override void ExecuteCore(ref CommandResult commandResult, bool redo)
        {
            switch (_kind)
            {
                case Kind.Move:
                    Reference moved = Reorder();
                    // The header cells put back in another order name the table's columns again.
                    Cover(_oldReference);
                    // The totals row's labels then follow its cells, the columns being named again.
                    LandTotals(_table.Xl);
                    Worksheet.Workbook?.OnCellsChanged();
                    Redraw();
                    commandResult = new CommandResult(true, CommandActions.Select, Worksheet, new[] { moved }) { ActionCategory = UI.ActionCategory.Data | UI.ActionCategory.Layout };
                    return;
                case Kind.Create:
                    Table made = Worksheet.Tables.Add(_range.Row, _range.Column, _range.Row2, _range.Column2, _hasHeaders);
                    // A redo has the table made again stand for the one the commands done after it hold for their redo (a toggle,
                    // rename, resize or style), with the style a new table takes.
                    if (redo)
                    {
                        Worksheet.Tables.Keep(_table, made);
                        _table.TableStyle = made.TableStyle;
                    }
                    else
                    {
                        _table = made;
                    }
                    Redraw();
                    break;
                case Kind.Resize:
                    Cover(_range);
                    Redraw();
                    break;
                case Kind.Toggle:
                    Set(_action, _value);
                    // Headers shown under a row that holds cells (or on the sheet's first row) go on a row ClosedXML puts in,
                    // moving the table's cells down; undo takes that row out again.
                    _headerRowPutIn = _action == TableActions.ToggleHeaderRow && _value && !_oldValue && _table.Reference.Row == _oldReference.Row;
                    Redraw();
                    break;
                case Kind.Rename:
                    _table.Name = _name;
                    Rename(_oldName, _name);
                    break;
                case Kind.ConvertToRange:
                    _table.Delete();
                    Redraw();
                    break;
            }
            commandResult = new CommandResult(true, CommandActions.None, Worksheet, null);
        }

        public override CommandResult Undo(bool fireEvent = true)
        {
            switch (_kind)
            {
                case Kind.Move:
                    CommandResult result = base.Undo(fireEvent);
                    foreach (var (row, column, formula) in _followed)
                    {
                        Worksheet.Xl.Cell(row + 1, column + 1).FormulaA1 = formula;
                    }
                    Cover(_oldReference);
                    // Each column's own function (or formula) again, the label the cells put back gave it gone.
                    foreach (IXLTableField field in _table.Xl.Fields.Where(f => _oldTotals[f.Index].Function != XLTotalsRowFunction.None))
                    {
                        field.TotalsRowLabel = null;
                        if (_oldTotals[field.Index].Function == XLTotalsRowFunction.Custom)
                        {
                            field.TotalsRowFormulaA1 = _oldTotals[field.Index].Formula;
                        }
                        else
                        {
                            field.TotalsRowFunction = _oldTotals[field.Index].Function;
                        }
                    }
                    // A column without a function (a formula typed in its totals cell, or none) has its own label again, its cell's formula kept.
                    foreach (IXLTableField field in _table.Xl.Fields.Where(f => _table.ShowTotals && _oldTotals[f.Index].Function == XLTotalsRowFunction.None && f.TotalsRowLabel != _oldTotals[f.Index].Label).ToList())
                    {
                        IXLCell cell = _table.Xl.TotalsRow().Cell(field.Index + 1);
                        string formula = cell.HasFormula ? cell.FormulaA1 : null;
                        field.TotalsRowLabel = _oldTotals[field.Index].Label;
                        if (formula != null)
                        {
                            cell.FormulaA1 = formula;
                        }
                    }
                    LandTotals(_table.Xl);
                    Worksheet.Workbook?.OnCellsChanged();
                    Redraw();
                    return result;
                case Kind.Create:
                    _table.Delete();
                    if (PutsRowIn())
                    {
                        // The row put in goes again, moving back up what it moved down (the cells, the formulas naming them, tables).
                        int put = _hasHeaders ? _range.Row + 2 : _range.Row + 1;
                        Worksheet.Xl.Range(put, _range.Column + 1, put, _range.Column2 + 1).Delete(XLShiftDeletedCells.ShiftCellsUp);
                    }
                    _saved.Restore();
                    Redraw();
                    break;
                case Kind.Resize:
                    Cover(_oldReference);
                    _saved.Restore();
                    Redraw();
                    break;
                case Kind.Toggle:
                    Set(_action, _oldValue);
                    _saved?.Restore();
                    if (_headerRowPutIn)
                    {
                        Reference put = _oldReference;
                        Worksheet.Xl.Range(put.Row + 1, put.Column + 1, put.Row + 1, put.Column2 + 1).Delete(XLShiftDeletedCells.ShiftCellsUp);
                    }
                    Redraw();
                    break;
                case Kind.Rename:
                    _table.Name = _oldName;
                    Rename(_name, _oldName);
                    break;
                case Kind.ConvertToRange:
                    Reference r = _oldReference;
                    // A table that hid its header row comes back on its block with its columns' names in its first row, which is then
                    // hidden over and given its cells back (ClosedXML's setter would clear that row and take it off the table).
                    CellSnapshot first = _oldOptions[0] ? null : new CellSnapshot(Worksheet, new Reference(r.Row, r.Column, r.Row, r.Column2));
                    for (int i = 0; first != null && i < _oldNames.Length; i++)
                    {
                        Worksheet.Xl.Cell(r.Row + 1, r.Column + i + 1).Value = _oldNames[i];
                    }
                    Worksheet.Tables.Keep(_table, Worksheet.Tables.Add(r.Row, r.Column, r.Row2, r.Column2, true));
                    _table.Name = _oldName;
                    _table.Xl.GetType().GetField("_showHeaderRow", System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.NonPublic).SetValue(_table.Xl, _oldOptions[0]);
                    if (_table.Reference.Row2 > r.Row2)
                    {
                        // The row ClosedXML put below a lone first row (moving the cells below it down) goes again.
                        Worksheet.Xl.Range(r.Row2 + 2, r.Column + 1, r.Row2 + 2, r.Column2 + 1).Delete(XLShiftDeletedCells.ShiftCellsUp);
                    }
                    first?.Restore();
                    // The totals row is shown over the block's last row, where it was (ClosedXML's setter would put one in below it),
                    // its values kept as typed ones are.
                    _table.Xl.GetType().GetField("_showTotalsRow", System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.NonPublic).SetValue(_table.Xl, _oldOptions[1]);
                    LandTotals(_table.Xl);
                    _table.ShowTableStyleRowStripes = _oldOptions[2];
                    _table.ShowTableStyleColumnStripes = _oldOptions[3];
                    _table.ShowTableStyleFirstColumn = _oldOptions[4];
                    _table.ShowTableStyleLastColumn = _oldOptions[5];
                    _table.ShowAutoFilterDropDown = _oldOptions[6];
                    // A table that had no style gets none back, not the default style Add gave it.
                    if (_oldStyle == null)
                    {
                        _table.Xl.Theme = XLTableTheme.None;
                    }
                    _table.TableStyle = _oldStyle;
                    Redraw();
                    break;
            }
            return new CommandResult(true, CommandActions.None, Worksheet, null);
        }

        /// <summary>
        /// Why the name cannot be a table name, or null when it can: it must start with a letter,
        /// an underscore or a backslash, hold no spaces, not look like a cell reference, and no
        /// other table of the workbook may have it (names are compared ignoring case).
        /// </summary>
        private string CheckName(string name)
        {
            if (string.IsNullOrEmpty(name) || !NamePattern.IsMatch(name) || CellPattern.IsMatch(name))
            {
                return "The table name is not valid.";
            }
            bool taken = Worksheet.Workbook.Worksheets.Cast<IWorksheet>().OfType<Worksheet>()
                .SelectMany(ws => ws.Tables.Cast<ITable>())
                .Any(t => t != _table && string.Equals(t.Name, name, StringComparison.OrdinalIgnoreCase));
            return taken ? "Another table already has this name." : null;
        }

        /// <summary>
        /// The formulas of the workbook's cells, and its defined names (of the workbook and of each sheet), that name the
        /// table (from[...], in any case, outside quoted text) name it by its new name, and the workbook recalculates.
        /// </summary>
        private void Rename(string from, string to)
        {
            var named = new Regex(@"""[^""]*""|'[^']*'|(?<![A-Za-z0-9_.\\])" + Regex.Escape(from) + @"(?=\[)", RegexOptions.IgnoreCase);
            MatchEvaluator rename = m => m.Value[0] == '"' || m.Value[0] == '\'' ? m.Value : to;
            foreach (IXLCell cell in Worksheet.Workbook.Xl.Worksheets.SelectMany(ws => ws.CellsUsed(c => c.HasFormula)).ToList())
            {
                string formula = named.Replace(cell.FormulaA1, rename);
                if (formula != cell.FormulaA1 && cell.HasArrayFormula)
                {
                    // An array formula is given its new text over all its cells at once, or the cells would part.
                    cell.Worksheet.Range(cell.FormulaReference).FormulaArrayA1 = formula;
                }
                else if (formula != cell.FormulaA1)
                {
                    cell.FormulaA1 = formula;
                }
            }
            foreach (IXLDefinedName name in Worksheet.Workbook.Xl.DefinedNames.Concat(Worksheet.Workbook.Xl.Worksheets.SelectMany(ws => ws.DefinedNames)).ToList())
            {
                string refersTo = named.Replace(name.RefersTo, rename);
                if (refersTo != name.RefersTo)
                {
                    name.RefersTo = refersTo;
                }
            }
            Worksheet.Workbook.OnCellsChanged();
        }

        /// <summary>
        /// The last row a new table's cells reach: a header row put in above the range (or a row
        /// ClosedXML puts below a lone header row) moves the cells below it in its columns down one row.
        /// </summary>
        private int CreatedRow2()
        {
            return !PutsRowIn() ? _range.Row2 : Math.Max(_range.Row2,
                (Worksheet.Xl.Range(1, _range.Column + 1, Worksheet.RowCount, _range.Column2 + 1).LastRowUsed()?.RowNumber() ?? 0) - 1) + 1;
        }

        /// <summary>Whether a new table puts a row in: a header row above the range, or one ClosedXML puts below a lone header row.</summary>
        private bool PutsRowIn()
        {
            return !_hasHeaders || _range.Row2 == _range.Row;
        }

        /// <summary>Whether two cells of the block's first row hold the same text (a value's as a header cell takes it), in any case.</summary>
        private bool RepeatsHeader(Reference r)
        {
            return Worksheet.Xl.Range(r.Row + 1, r.Column + 1, r.Row + 1, r.Column2 + 1).CellsUsed()
                .Select(c => c.HasFormula ? c.GetString() : CellRange.HeaderValue(c, c.Value).ToString()).Where(n => n.Length > 0).GroupBy(n => n, StringComparer.OrdinalIgnoreCase).Any(g => g.Count() > 1);
        }

        /// <summary>
        /// Moves the rows or columns inside the table's block, the ones they pass over taking their
        /// place; no other cell moves. A formula anywhere on the sheet that names cells all moved, or
        /// all passed over, follows them, so one over a whole column of the table keeps its range; the
        /// formulas changed outside the block are kept for undo. Gives the block moved.
        /// </summary>
        private Reference Reorder()
        {
            int end = _from + _count;
            var moves = new[]
            {
                Move(_from, end - 1, _to < _from ? _to - _from : _to - end),
                _to < _from ? Move(_to, _from - 1, _count) : Move(end, _to - 1, -_count)
            };
            Reference span = Lines(Math.Min(_from, _to), Math.Max(end, _to) - 1);
            IXLWorksheet xl = Worksheet.Xl;
            // Each block is held whole at its own place, so its formulas' references stay as they are until it lands.
            IXLWorksheet[] held = moves.Select(m => Hold(Worksheet, m.Block)).ToArray();
            List<(IXLDataValidation Rule, string[] Addresses)> rules = DataValidationCommand.SaveRules(xl);
            _followed = new List<(int Row, int Column, string Formula)>();
            foreach (IXLCell cell in xl.CellsUsed(c => c.HasFormula).ToList())
            {
                int row = cell.Address.RowNumber - 1, column = cell.Address.ColumnNumber - 1;
                string formula = Follow(cell.FormulaA1, moves);
                if (!span.Contains(row, column) && formula != cell.FormulaA1)
                {
                    _followed.Add((row, column, cell.FormulaA1));
                    cell.FormulaA1 = formula;
                }
            }
            xl.Range(span.Row + 1, span.Column + 1, span.Row2 + 1, span.Column2 + 1).Clear();
            for (int i = 0; i < moves.Length; i++)
            {
                var (block, rows, columns) = moves[i];
                IXLRange cells = held[i].Range(block.Row + 1, block.Column + 1, block.Row2 + 1, block.Column2 + 1);
                IXLCell target = xl.Cell(block.Row + rows + 1, block.Column + columns + 1);
                cells.CopyTo(target);
                foreach (IXLCell cell in cells.CellsUsed(c => c.HasFormula))
                {
                    target.CellBelow(cell.Address.RowNumber - 1 - block.Row).CellRight(cell.Address.ColumnNumber - 1 - block.Column).FormulaA1 = Follow(cell.FormulaA1, moves);
                }
            }
            LandRules(rules, moves.Select(m => (m.Block, m.Block.Row + m.Rows, m.Block.Column + m.Columns)));
            // The cell types and style names go with their cells.
            Worksheet.MoveLines(span, _isRow, i => i + moves.Where(m => _isRow ? m.Block.Row <= i && i <= m.Block.Row2 : m.Block.Column <= i && i <= m.Block.Column2).Sum(m => m.Rows + m.Columns));
            Reference moved = moves[0].Block;
            moved.Offset(moves[0].Rows, moves[0].Columns);
            return moved;
        }

        /// <summary>The table's rows (or columns) from first to last, as a block.</summary>
        private Reference Lines(int first, int last)
        {
            Reference t = _oldReference;
            return _isRow ? new Reference(first, t.Column, last, t.Column2) : new Reference(t.Row, first, t.Row2, last);
        }

        /// <summary>The table's rows (or columns) from first to last, with the rows (or columns) they move by.</summary>
        private (Reference Block, int Rows, int Columns) Move(int first, int last, int by)
        {
            return (Lines(first, last), _isRow ? by : 0, _isRow ? 0 : by);
        }

        /// <summary>The formula with each cell or block it names that lies all in one moved block moved with it.</summary>
        private string Follow(string formula, (Reference Block, int Rows, int Columns)[] moves)
        {
            return ReferenceText.Replace(formula, m =>
            {
                if (!m.Groups[1].Success)
                {
                    return m.Value;
                }
                int column = XLHelper.GetColumnNumberFromLetter(m.Groups[1].Value) - 1;
                int row = int.Parse(m.Groups[2].Value, CultureInfo.InvariantCulture) - 1;
                int column2 = m.Groups[3].Success ? XLHelper.GetColumnNumberFromLetter(m.Groups[3].Value) - 1 : column;
                int row2 = m.Groups[3].Success ? int.Parse(m.Groups[4].Value, CultureInfo.InvariantCulture) - 1 : row;
                foreach (var (block, rows, columns) in moves)
                {
                    if (block.Contains(row, column, row2, column2))
                    {
                        return FormatCondition.MoveReferences(m.Value, rows, columns, block);
                    }
                }
                return m.Value;
            });
        }

        /// <summary>Makes the table cover the block, the values in its header row naming its columns by the text they show.</summary>
        private void Cover(Reference r)
        {
            Tables.ShowAsText(Worksheet.Xl.Range(r.Row + 1, r.Column + 1, r.Row2 + 1, r.Column2 + 1).FirstRow());
            _table.Xl.Resize(Worksheet.Xl.Range(r.Row + 1, r.Column + 1, r.Row2 + 1, r.Column2 + 1));
        }

        /// <summary>The view draws the sheet again, the table's cells and style where they now are.</summary>
        private void Redraw()
        {
            Worksheet.WorkbookSet?.UIManager?.DataChanged(Worksheet, -1, -1, -1, -1, UI.ActionCategory.InvalidateAll);
        }

        private static bool[] Options(Table t)
        {
            return new[]
            {
                t.ShowHeaders, t.ShowTotals, t.ShowTableStyleRowStripes, t.ShowTableStyleColumnStripes,
                t.ShowTableStyleFirstColumn, t.ShowTableStyleLastColumn, t.ShowAutoFilterDropDown
            };
        }

        private bool Get(TableActions action)
        {
            return Options(_table)[(int)action];
        }

        private void Set(TableActions action, bool value)
        {
            switch (action)
            {
                case TableActions.ToggleHeaderRow:
                    _table.ShowHeaders = value;
                    break;
                case TableActions.ToggleTotalRow:
                    _table.ShowTotals = value;
                    break;
                case TableActions.ToggleBandedRows:
                    _table.ShowTableStyleRowStripes = value;
                    break;
                case TableActions.ToggleBandedColumns:
                    _table.ShowTableStyleColumnStripes = value;
                    break;
                case TableActions.ToggleFirstColumn:
                    _table.ShowTableStyleFirstColumn = value;
                    break;
                case TableActions.ToggleLastColumn:
                    _table.ShowTableStyleLastColumn = value;
                    break;
                case TableActions.ToggleFilterButton:
                    _table.ShowAutoFilterDropDown = value;
                    break;
            }
        }
    }
}
