// Stands in for the spreadsheet engine, which can't be had: only the members the parts use.
using System;
using System.Linq;
using System.Text.RegularExpressions;
using GrapeCity.Spreadsheet;

namespace GrapeCity.Spreadsheet.Commands
{
    /// <summary>
    /// Changes a table: shows or hides one of its options, renames it, turns it back into a
    /// plain range, moves rows or columns inside it, makes a table of a range or gives a table
    /// another range. Undo puts back the option, the name, the cells or the table as it was.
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

        private readonly Kind _kind;
        private readonly TableActions _action;
        private readonly bool _value;
        private readonly string _name;
        private Table _table;
        private bool _oldValue;
        private string _oldName;
        private Reference _oldReference;
        private bool[] _oldOptions;
        private ITableStyle _oldStyle;
        private readonly Reference _range;
        private readonly bool _hasHeaders;
        private readonly bool _inPlace;
        private CellSnapshot _saved;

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
        /// indexes being sheet rows or columns; only the table's own cells shift.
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
        }

        /// <summary>
        /// Makes a table of the range; without headers a header row is put in above it. Undo
        /// takes the table away and puts the cells back.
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
            else if ((_kind == Kind.Create && _hasHeaders || _kind == Kind.Resize) && RepeatsHeader())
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
            if (_kind == Kind.Toggle)
            {
                _oldValue = Get(_action);
            }
        }

        protected override void ExecuteCore(ref CommandResult commandResult, bool redo)
        {
            switch (_kind)
            {
                case Kind.Move:
                    base.ExecuteCore(ref commandResult, redo);
                    // The shifted cells take the table's edges along; the table keeps its range.
                    Cover(_oldReference);
                    return;
                case Kind.Create:
                    _table = Worksheet.Tables.Add(_range.Row, _range.Column, _range.Row2, _range.Column2, _hasHeaders);
                    Redraw();
                    break;
                case Kind.Resize:
                    Cover(_range);
                    Redraw();
                    break;
                case Kind.Toggle:
                    Set(_action, _value);
                    break;
                case Kind.Rename:
                    _table.Name = _name;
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
                    Cover(_oldReference);
                    return result;
                case Kind.Create:
                    _table.Delete();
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
                    break;
                case Kind.Rename:
                    _table.Name = _oldName;
                    break;
                case Kind.ConvertToRange:
                    Reference r = _oldReference;
                    _table = Worksheet.Tables.Add(r.Row, r.Column, r.Row2, r.Column2, true);
                    _table.Name = _oldName;
                    _table.ShowHeaders = _oldOptions[0];
                    _table.ShowTotals = _oldOptions[1];
                    _table.ShowTableStyleRowStripes = _oldOptions[2];
                    _table.ShowTableStyleColumnStripes = _oldOptions[3];
                    _table.ShowTableStyleFirstColumn = _oldOptions[4];
                    _table.ShowTableStyleLastColumn = _oldOptions[5];
                    _table.ShowAutoFilterDropDown = _oldOptions[6];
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
        /// The last row a new table's cells reach: a header row put in above the range (or a row
        /// ClosedXML puts below a lone header row) moves the cells below it in its columns down one row.
        /// </summary>
        private int CreatedRow2()
        {
            return _hasHeaders && _range.Row2 > _range.Row ? _range.Row2 : Math.Max(_range.Row2,
                (Worksheet.Xl.Range(1, _range.Column + 1, Worksheet.RowCount, _range.Column2 + 1).LastRowUsed()?.RowNumber() ?? 0) - 1) + 1;
        }

        /// <summary>Whether two cells of the range's first row hold the same text, in any case.</summary>
        private bool RepeatsHeader()
        {
            return Worksheet.Xl.Range(_range.Row + 1, _range.Column + 1, _range.Row + 1, _range.Column2 + 1).CellsUsed()
                .Select(c => c.GetString()).Where(n => n.Length > 0).GroupBy(n => n, StringComparer.OrdinalIgnoreCase).Any(g => g.Count() > 1);
        }

        /// <summary>Makes the table cover the block.</summary>
        private void Cover(Reference r)
        {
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
