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
    /// Moves, copies, fills, merges or clears cells (copying or clearing what the manipulation options name). Before it runs it keeps a copy of every cell it may
    /// change (values, formulas, formats and merges, and the sheet's cell types, gradient fills and validation rules) and undo puts that copy
    /// back; cell types and gradients only in the cells the command changed, so those given since to other cells stay. Copied,
    /// cut or moved cells take their validation rules only where they land, and the workbook's formulas naming cut or moved
    /// cells follow them; a cut or move (of rows or columns too) takes the tables it holds whole along. On a protected sheet it refuses to
    /// change locked cells, and it refuses to land cells past the sheet's last row or column, to leave two header cells of a
    /// table holding the same name or to take a table where it can't go; it says why in CustomData.
    /// </summary>
    public partial class RangeActionsCommand : Command
    {
        /// <summary>What a relocation does with the source cells.</summary>
        public enum Actions
        {
            Copy,
            Cut,
            Move,
            InsertSplitOverRow,
            InsertSplitOverColumn
        }

        /// <summary>How cells are merged.</summary>
        public enum MergeOption
        {
            Cells,
            MergeCenter,
            Across,
            Unmerge
        }

        private readonly Worksheet _source;
        private readonly Reference _sourceRange;
        private readonly int _targetRow;
        private readonly int _targetColumn;
        private readonly Actions? _action;
        private readonly ManipulationOptions _options;
        private readonly bool _copyStyle;
        private readonly Reference[] _ranges;
        private readonly MergeOption _merge;
        private readonly ManipulationOptions _clear;
        private readonly Reference? _fill;
        private CellSnapshot _saved;
        private CellSnapshot _savedSource;
        private List<(Reference Range, ICellType CellType)> _savedCellTypes;
        private List<(Reference Range, ICellType CellType)> _savedSourceCellTypes;
        private List<KeyValuePair<Reference, GradientFillEffect>> _savedGradients;
        private List<(IXLDataValidation Rule, string[] Addresses)> _savedRules;
        private List<(IXLDataValidation Rule, string[] Addresses)> _savedSourceRules;
        private List<(IXLWorksheet Sheet, int Row, int Column, string Formula)> _followed;
        private List<(IXLDefinedName Name, string RefersTo)> _names;
        private Reference _printArea;
        private List<(Table Table, Reference From)> _movedTables;
        private List<(Table Table, Reference From, List<(string Name, XLTotalsRowFunction Function, string Formula)> Fields)> _shiftedTables;
        private List<(string Table, int Index, string Name)> _named;

        /// <summary>A cell or block a formula names, and the sheet it names it through, outside quoted text and not a function's name.</summary>
        private static readonly Regex SheetReferenceText = new Regex(@"""[^""]*""|(?<![\w.!$:'])(?:(?<sheet>'(?:[^']|'')+'|[\w.]+)!)?(?<cells>\$?(?<c1>[A-Za-z]{1,3})\$?(?<r1>\d{1,7})(?::\$?(?<c2>[A-Za-z]{1,3})\$?(?<r2>\d{1,7}))?)(?![\w(!:])");

        public RangeActionsCommand(Worksheet sourceWorksheet, int sourceRow, int sourceColumn, int rowCount, int columnCount,
            Worksheet targetWorksheet, int targetRow, int targetColumn, ManipulationOptions options, Actions actions, bool copyStyle)
            : base(targetWorksheet)
        {
            _source = sourceWorksheet;
            _sourceRange = new Reference(sourceRow, sourceColumn, sourceRow + rowCount - 1, sourceColumn + columnCount - 1);
            _targetRow = targetRow;
            _targetColumn = targetColumn;
            _action = actions;
            _options = options;
            _copyStyle = copyStyle;
        }

        /// <summary>
        /// Fills the block beside the source (below, above, right or left of it) with the source
        /// repeated over it, copied as a copy is (formulas' relative references moved); a repeat at the
        /// block's far end is cut short. Like a move, it needs the source editable too.
        /// </summary>
        public RangeActionsCommand(Worksheet worksheet, Reference sourceRange, Reference fillRange)
            : this(worksheet, sourceRange.Row, sourceRange.Column, sourceRange.RowCount, sourceRange.ColumnCount,
                worksheet, fillRange.Row, fillRange.Column, ManipulationOptions.All, Actions.Copy, true)
        {
            _fill = fillRange;
        }

        /// <summary>For a derived command that changes something other than cells.</summary>
        protected RangeActionsCommand(Worksheet worksheet)
            : base(worksheet)
        {
            _ranges = new Reference[0];
        }

        public RangeActionsCommand(Worksheet worksheet, Reference[] ranges, MergeOption option)
            : base(worksheet)
        {
            // The ranges take in whole every merged cell they reach into (the active cell alone, when nothing is selected), as a
            // selection does: a merge or unmerge then keeps them for undo.
            _ranges = ranges.Select(r => worksheet.LayoutManager.FindMergedCell(r.Row, r.Column, r.Row2, r.Column2, out Reference whole) ? whole : r).ToArray();
            _merge = option;
        }

        /// <summary>
        /// Clears from the ranges what the options name: Value the values, Formulas the formulas,
        /// Formatting the formats, gradient fills among them (number formats kept unless NumberFormat is named too),
        /// NumberFormat the number formats, CellType the cell types.
        /// </summary>
        public RangeActionsCommand(Worksheet worksheet, Reference[] ranges, ManipulationOptions clear)
            : base(worksheet)
        {
            _ranges = ranges;
            _clear = clear;
        }

        /// <summary>Whether the user started the command with the mouse or keyboard, rather than code.</summary>
        public bool IsUIAction { get; set; }

        protected override CommandResult CanExecuteCore()
        {
            try
            {
                foreach (Reference r in Changed())
                {
                    // A block a copy, cut or move would land past the sheet's last row or column has no cells to land in.
                    if ((_action == Actions.Copy || _action == Actions.Cut || _action == Actions.Move) && (r.Row2 >= Worksheet.RowCount || r.Column2 >= Worksheet.ColumnCount))
                    {
                        return new CommandResult(false, CommandActions.None, Worksheet, null) { CustomData = "The cells would reach past the sheet's last row or column." };
                    }
                    Worksheet.CheckCellsEditable(r.Row, r.Column, r.Row2, r.Column2);
                }
                if ((_clear & (ManipulationOptions.Formatting | ManipulationOptions.NumberFormat)) != 0)
                {
                    // Clearing formats (Clear All) changes formats, which a protected sheet refuses as Clear Formats does.
                    Worksheet.CheckFormatEditable();
                }
                if (_action == Actions.Cut || _action == Actions.Move || _fill.HasValue)
                {
                    _source.CheckCellsEditable(_sourceRange.Row, _sourceRange.Column, _sourceRange.Row2, _sourceRange.Column2);
                }
            }
            catch (InvalidOperationException e)
            {
                return new CommandResult(false, CommandActions.None, Worksheet, null) { CustomData = e.Message };
            }
            // ClosedXML's copy leaves a table's column named as it was: a file whose header cells repeat a name can't be saved once opened
            // again, and a name left for a column whose header cell went elsewhere (cut A1 onto B1) fails the undo of a later edit there.
            string refusal = _action == Actions.Copy || _action == Actions.Cut || _action == Actions.Move ? CellEditCommand.RepeatsHeader(Worksheet, Headers()) : null;
            bool isRow = _action == Actions.InsertSplitOverRow, shifted = isRow || _action == Actions.InsertSplitOverColumn;
            Table[] moved = refusal == null ? MovedTables(shifted) : new Table[0];
            foreach (Table table in moved)
            {
                // A table the cut or move takes along keeps to the rules of a table's place (see TableActionsCommand); one a move of rows
                // (columns) takes along can't land inside another table, which the rows (columns) put in there would widen.
                Reference to = Moved(table.Reference);
                refusal = !table.ShowHeaders ? "A table without its header row can't be moved."
                    : shifted ? (Worksheet.Tables.Cast<Table>().Any(t => !moved.Contains(t) && (isRow ? t.Reference.Row < _targetRow && _targetRow <= t.Reference.Row2
                        : t.Reference.Column < _targetColumn && _targetColumn <= t.Reference.Column2)) ? "A table cannot overlap another table." : null)
                    : table.ShowTotals && to.Row2 != table.Reference.Row2 ? "A table showing its totals row can't be moved to other rows."
                    : Worksheet.Tables.Query(to.Row, to.Column, to.Row2, to.Column2).Any(t => !moved.Contains(t)) ? "A table cannot overlap another table."
                    : Worksheet.Xl.AutoFilter.IsEnabled && Worksheet.Xl.AutoFilter.Range.Intersects(Worksheet.Xl.Range(to.Row + 1, to.Column + 1, to.Row2 + 1, to.Column2 + 1)) ? "A table cannot overlap the sheet's filter."
                    : null;
                if (refusal != null)
                {
                    break;
                }
            }
            // A move of rows that takes a table's header row out of it, or the totals row it shows anywhere, without the whole table leaves the
            // table with a block ClosedXML can't save, or its totals formula reading #REF! where it lands and undo a row short (see TableActionsCommand for rows moved within a table).
            Table cut = isRow && refusal == null ? _source.Tables.Query(_sourceRange.Row, _sourceRange.Column, _sourceRange.Row2, _sourceRange.Column2).FirstOrDefault(t => !moved.Contains(t)
                && (t.ShowHeaders && (_targetRow < t.Reference.Row || _targetRow > t.Reference.Row2 + 1) && _sourceRange.Contains(t.Reference.Row, t.Reference.Column) || t.ShowTotals && _sourceRange.Contains(t.Reference.Row2, t.Reference.Column))) : null;
            refusal = cut == null ? refusal : cut.ShowTotals && _sourceRange.Contains(cut.Reference.Row2, cut.Reference.Column) ? "A table showing its totals row can't be moved to other rows." : "A table without its header row can't be moved.";
            if (refusal != null)
            {
                return new CommandResult(false, CommandActions.None, Worksheet, null) { CustomData = refusal };
            }
            return base.CanExecuteCore();
        }

        protected override void SaveUndoStateCore()
        {
            _saved = _ranges != null && _ranges.Length == 0 ? null : new CellSnapshot(Worksheet, Area());
            // A cut or move from another sheet also empties the source block there.
            _savedSource = _source != Worksheet && (_action == Actions.Cut || _action == Actions.Move)
                ? new CellSnapshot(_source, _sourceRange) : null;
            _savedCellTypes = Worksheet.CopyCellTypes();
            _savedGradients = Worksheet.CopyGradients();
            _savedSourceCellTypes = _source != null ? _source.CopyCellTypes() : null;
            _savedRules = DataValidationCommand.SaveRules(Worksheet.Xl);
            _savedSourceRules = _savedSource != null ? DataValidationCommand.SaveRules(_source.Xl) : null;
            _followed = new List<(IXLWorksheet Sheet, int Row, int Column, string Formula)>();
            // A move of rows (columns) takes lines out of the tables it passes and puts none in (ClosedXML's delete and insert): their blocks and columns are kept for undo.
            _shiftedTables = _action == Actions.InsertSplitOverRow || _action == Actions.InsertSplitOverColumn
                ? Worksheet.Tables.Cast<Table>().Select(t => (t, t.Reference, Fields(t.Xl))).ToList() : null;
            _printArea = Worksheet.PageSetup.PrintArea;
        }

        protected override void ExecuteCore(ref CommandResult commandResult, bool redo)
        {
            IXLWorksheet xl = Worksheet.Xl;
            Reference selection;
            if (_action.HasValue)
            {
                selection = Relocate(xl);
            }
            else if (_clear != ManipulationOptions.None)
            {
                foreach (Reference r in _ranges)
                {
                    Clear(r);
                }
                selection = _ranges.Length > 0 ? _ranges[0] : Reference.Empty;
            }
            else
            {
                foreach (Reference r in _ranges)
                {
                    Merge(xl.Range(r.Row + 1, r.Column + 1, r.Row2 + 1, r.Column2 + 1));
                }
                selection = _ranges.Length > 0 ? _ranges[0] : Reference.Empty;
            }
            try
            {
                Worksheet.Workbook?.OnCellsChanged();
            }
            catch (Exception e) when (e is NotImplementedException || e is ArgumentException)
            {
                // ClosedXML can't calculate the workbook with a formula brought here: the cells are put back, as a cell edit's are.
                Reference area = Area();
                Worksheet.Workbook?.FinishCalculation(xl.Range(area.Row + 1, area.Column + 1, area.Row2 + 1, area.Column2 + 1).CellsUsed());
                Undo();
                commandResult = new CommandResult(false, CommandActions.None, Worksheet, null) { CustomData = "The workbook can't be calculated with this entry: " + e.Message };
                return;
            }
            if (redo)
            {
                // A redo is drawn again as its undo is: the blocks it changed.
                Redrawn(Worksheet, _saved == null ? Reference.Empty : Area());
                Redrawn(_source, _savedSource == null ? Reference.Empty : _sourceRange);
            }
            commandResult = new CommandResult(true, CommandActions.Select, Worksheet, selection.IsEmpty() ? null : new[] { selection }) { ActionCategory = UI.ActionCategory.Data | UI.ActionCategory.Layout };
        }

        public override CommandResult Undo(bool fireEvent = true)
        {
            // The tables a move of rows (columns) cut short or took along take their blocks back first, as ClosedXML's resize moves formulas and names
            // (one whose every line it took out it leaves with no block, which it can't resize).
            foreach (var (table, from, fields) in (_shiftedTables ?? new List<(Table, Reference, List<(string, XLTotalsRowFunction, string)>)>())
                .Where(t => t.Table.Xl.RangeAddress.IsValid && !t.Table.Reference.Equals(t.From)))
            {
                Place(new List<(Table Table, Reference Block)> { (table, from) }, Worksheet, new[] { fields }.ToList());
            }
            // The formulas and defined names that followed cut or moved cells name them where they were again.
            foreach (var (sheet, row, column, formula) in _followed)
            {
                sheet.Cell(row, column).FormulaA1 = formula;
            }
            _names?.ForEach(n => n.Name.RefersTo = n.RefersTo);
            // The print area ClosedXML's delete of the moved rows (columns) cut short or lost.
            if (_shiftedTables != null && !Worksheet.PageSetup.PrintArea.Equals(_printArea))
            {
                Worksheet.PageSetup.PrintArea = _printArea;
            }
            // The gradients a clear took and the cell types (which draw a cell too) go back before the cells, whose Restore has the view draw them again.
            if ((_clear & ManipulationOptions.Formatting) != 0)
            {
                foreach (Reference r in _ranges)
                {
                    Worksheet.RestoreGradients(r, _savedGradients);
                }
            }
            // A copy, cut or move gives the target cells types and takes them from cut or moved cells; a clear takes what it names.
            if (_action == Actions.Copy || _action == Actions.Cut || _action == Actions.Move || (_clear & ManipulationOptions.CellType) != 0 || _shiftedTables != null)
            {
                foreach (Reference r in _shiftedTables != null ? new[] { Passed() } : Changed())
                {
                    Worksheet.RestoreCellTypes(r, _savedCellTypes);
                }
            }
            if (_action == Actions.Cut || _action == Actions.Move)
            {
                _source.RestoreCellTypes(_sourceRange, _savedSourceCellTypes);
            }
            // The tables a cut or move took along go back before their cells.
            if (_movedTables != null)
            {
                Place(_movedTables, _source);
            }
            // The columns the command named take their names back (which ClosedXML writes in their header cells) before the cells go
            // back: a header cell put back blank or holding a formula names none.
            var named = (_named ?? new List<(string Table, int Index, string Name)>()).Select(n => (Field: ((Table)Worksheet.Tables[n.Table]).Xl.Field(n.Index), n.Name)).ToList();
            named.ForEach(f => f.Field.Name = Guid.NewGuid().ToString("N"));
            named.ForEach(f => f.Field.Name = f.Name);
            _saved?.Restore();
            _savedSource?.Restore();
            Refilter(true);
            // The sheets' validation rules go back as they were, each on the cells it was on.
            DataValidationCommand.RestoreRules(Worksheet.Xl, _savedRules);
            if (_savedSourceRules != null)
            {
                DataValidationCommand.RestoreRules(_source.Xl, _savedSourceRules);
            }
            // An undone paste selects the block it had filled; a move, cut or fill, the block the cells went back to or came from.
            Reference selection = !_action.HasValue ? _ranges[0] : _action == Actions.Copy && !_fill.HasValue ? new List<Reference>(Changed())[0] : _sourceRange;
            return new CommandResult(true, CommandActions.Select, Worksheet, new[] { selection });
        }

        private Reference Relocate(IXLWorksheet xl)
        {
            int rows = _sourceRange.Row2 - _sourceRange.Row + 1;
            int columns = _sourceRange.Column2 - _sourceRange.Column + 1;
            IXLRange source = _source.Xl.Range(_sourceRange.Row + 1, _sourceRange.Column + 1, _sourceRange.Row2 + 1, _sourceRange.Column2 + 1);
            IXLWorksheet held = Hold(_source, _sourceRange);
            List<(IXLDataValidation Rule, string[] Addresses)> sourceRules = DataValidationCommand.SaveRules(_source.Xl);
            // The formulas' results (as the cells show them), for a paste of values, read before a cut empties their cells.
            Dictionary<(int, int), XLCellValue> results = source.CellsUsed(c => c.HasFormula).ToDictionary(c => (c.Address.RowNumber, c.Address.ColumnNumber), c => _source.ValueOf(c));
            // The columns whose header cells take a name first take names no column has, as ClosedXML refuses a name another column
            // still holds (two names swapping); their names are kept for undo.
            _named = new List<(string Table, int Index, string Name)>();
            foreach (var header in (_action == Actions.Copy || _action == Actions.Cut || _action == Actions.Move ? Headers() : new Dictionary<(int Row, int Column), object>())
                .Where(h => CellRange.ToCellValue(h.Value).ToString().Length > 0))
            {
                Table table = Worksheet.Tables.Find(header.Key.Row, header.Key.Column);
                IXLTableField field = table.Xl.Field(header.Key.Column - table.Reference.Column);
                _named.Add((table.Name, field.Index, field.Name));
                field.Name = Guid.NewGuid().ToString("N");
            }
            int targetRow = _targetRow;
            int targetColumn = _targetColumn;
            Action shifted = null;
            // ClosedXML's delete of a merged cell's first row (column) loses it when it was merged again (as undo does): a move of rows (columns)
            // takes apart the merged cells it doesn't hold whole and merges them again where Shift puts their ends.
            bool isRow = _action == Actions.InsertSplitOverRow;
            var merged = isRow || _action == Actions.InsertSplitOverColumn ? xl.MergedRanges.Select(m => m.RangeAddress).Select(a => new Reference(a.FirstAddress.RowNumber - 1,
                a.FirstAddress.ColumnNumber - 1, a.LastAddress.RowNumber - 1, a.LastAddress.ColumnNumber - 1)).Where(m => !_sourceRange.Contains(m)).ToList() : new List<Reference>();
            merged.ForEach(m => xl.Range(m.Row + 1, m.Column + 1, m.Row2 + 1, m.Column2 + 1).Unmerge());
            // The tables a move of rows (columns) holds whole go along with it, their columns and filter read before ClosedXML's delete leaves them with no block.
            var taken = MovedTables(_action == Actions.InsertSplitOverRow || _action == Actions.InsertSplitOverColumn)
                .Select(t => (Table: t, From: t.Reference, Fields: Fields(t.Xl), Filter: t.AutoFilter?.Move(Moved(t.Reference).Column - t.Reference.Column))).ToList();
            // ClosedXML's insert above row 1 (before column A) leaves its index of the rules where they were, which its later clears and adds
            // then miss (a redo kept a rule on part of its cells, another twice): a move of rows (columns) that lands each rule again on all its cells takes them off first.
            if ((isRow || _action == Actions.InsertSplitOverColumn) && _copyStyle && _options == ManipulationOptions.All)
            {
                xl.DataValidations.ToList().ForEach(v => v.ClearRanges());
            }
            switch (_action.Value)
            {
                case Actions.Cut:
                case Actions.Move:
                    Follow();
                    source.Unmerge();
                    source.Clear();
                    // The tables the block holds whole go along with it, before their cells land there.
                    _movedTables = MovedTables().Select(t => (t, t.Reference)).ToList();
                    Place(_movedTables.Select(t => (t.Table, Moved(t.From))).ToList(), Worksheet);
                    break;
                case Actions.InsertSplitOverRow:
                    shifted = Shifted();
                    source.Delete(XLShiftDeletedCells.ShiftCellsUp);
                    if (targetRow > _sourceRange.Row)
                    {
                        targetRow -= rows;
                    }
                    xl.Range(targetRow + 1, targetColumn + 1, targetRow + 1, targetColumn + columns).InsertRowsAbove(rows);
                    break;
                case Actions.InsertSplitOverColumn:
                    shifted = Shifted();
                    source.Delete(XLShiftDeletedCells.ShiftCellsLeft);
                    if (targetColumn > _sourceRange.Column)
                    {
                        targetColumn -= columns;
                    }
                    xl.Range(targetRow + 1, targetColumn + 1, targetRow + rows, targetColumn + 1).InsertColumnsBefore(columns);
                    break;
            }
            shifted?.Invoke();
            if (shifted != null)
            {
                // The cell types and style names of the lines moved or passed go with their cells.
                int first = isRow ? _sourceRange.Row : _sourceRange.Column, last = isRow ? _sourceRange.Row2 : _sourceRange.Column2;
                int by = isRow ? Moved(_sourceRange).Row - _sourceRange.Row : Moved(_sourceRange).Column - _sourceRange.Column;
                Worksheet.MoveLines(Passed(), isRow, i => i >= first && i <= last ? i + by : Shift(i, true));
            }
            foreach (Reference m in merged)
            {
                int row = isRow ? Shift(m.Row, true) : m.Row, row2 = isRow ? Shift(m.Row2, false) : m.Row2;
                int column = isRow ? m.Column : Shift(m.Column, true), column2 = isRow ? m.Column2 : Shift(m.Column2, false);
                if (row < row2 || column < column2)
                {
                    xl.Range(row + 1, column + 1, row2 + 1, column2 + 1).Merge();
                }
            }
            Place(taken.Select(t => (t.Table, Moved(t.From))).ToList(), Worksheet, taken.Select(t => t.Fields).ToList());
            taken.ForEach(t => t.Filter?.Invoke(t.Table.AutoFilter));
            foreach (var (from, row, column) in Blocks(targetRow, targetColumn))
            {
                IXLRange cells = held.Range(from.Row + 1, from.Column + 1, from.Row2 + 1, from.Column2 + 1);
                IXLCell target = xl.Cell(row + 1, column + 1);
                if (_copyStyle && _options == ManipulationOptions.All)
                {
                    IXLRange landed = cells.CopyTo(target);
                    LandTotals(landed);
                    LandHeaders(landed);
                    // Cut or moved cells' formulas still name the cells they named: those moved with them where they went, the
                    // others where they are (onto another sheet, the text naming the others stays as it was).
                    if (_action != Actions.Copy)
                    {
                        foreach (IXLCell cell in cells.CellsUsed(c => c.HasFormula))
                        {
                            target.CellBelow(cell.Address.RowNumber - 1 - from.Row).CellRight(cell.Address.ColumnNumber - 1 - from.Column).FormulaA1 = shifted != null
                                ? Follow(cell.FormulaA1, _source.Xl.Name) : FormatCondition.MoveReferences(cell.FormulaA1, row - from.Row, column - from.Column, _sourceRange);
                        }
                    }
                }
                else
                {
                    // Only what the options name lands (text from the system clipboard brings no formats): a formula, its references
                    // moved as a whole copy or cut moves them, or, without Formulas, its value as it was before a cut.
                    foreach (IXLCell cell in cells.Cells())
                    {
                        IXLCell to = target.CellBelow(cell.Address.RowNumber - 1 - from.Row).CellRight(cell.Address.ColumnNumber - 1 - from.Column);
                        // The format first: a header cell of a table takes a value as the text it then shows.
                        if (_copyStyle && (_options & ManipulationOptions.Formatting) != 0)
                        {
                            to.Style = cell.Style;
                        }
                        else if (_copyStyle && (_options & ManipulationOptions.NumberFormat) != 0)
                        {
                            to.Style.NumberFormat.Format = XlStyles.GetFormatCode(cell.Style.NumberFormat);
                        }
                        if ((_options & (ManipulationOptions.Value | ManipulationOptions.Formulas)) != 0)
                        {
                            if (cell.HasFormula && (_options & ManipulationOptions.Formulas) != 0)
                            {
                                to.FormulaA1 = !_copyStyle ? cell.FormulaA1 : FormatCondition.MoveReferences(cell.FormulaA1, row - from.Row, column - from.Column,
                                    _action == Actions.Copy ? (Reference?)null : _sourceRange);
                            }
                            else
                            {
                                CellRange.SetValue(to, cell.HasFormula ? results[(cell.Address.RowNumber, cell.Address.ColumnNumber)] : cell.Value);
                            }
                        }
                    }
                }
            }
            if (_copyStyle && _options == ManipulationOptions.All)
            {
                // ClosedXML's delete of moved rows (columns) takes away every rule reaching into them: each rule goes back on all its
                // cells, where the move puts them (the lines passed shifted by the moved count, the other cells where they are).
                var blocks = Blocks(targetRow, targetColumn).ToList();
                if (shifted != null)
                {
                    Reference s = _sourceRange, p = Passed();
                    int n = isRow ? s.RowCount : s.ColumnCount, rowEnd = Worksheet.RowCount - 1, columnEnd = Worksheet.ColumnCount - 1;
                    bool down = isRow ? _targetRow > s.Row : _targetColumn > s.Column;
                    Reference between = isRow ? new Reference(down ? s.Row2 + 1 : p.Row, s.Column, down ? p.Row2 : s.Row - 1, s.Column2)
                        : new Reference(s.Row, down ? s.Column2 + 1 : p.Column, s.Row2, down ? p.Column2 : s.Column - 1);
                    blocks.Add((between, between.Row + (isRow ? (down ? -n : n) : 0), between.Column + (isRow ? 0 : (down ? -n : n))));
                    blocks.AddRange(new[] { new Reference(0, 0, p.Row - 1, columnEnd), new Reference(p.Row2 + 1, 0, rowEnd, columnEnd),
                        new Reference(p.Row, 0, p.Row2, p.Column - 1), new Reference(p.Row, p.Column2 + 1, p.Row2, columnEnd) }.Select(r => (r, r.Row, r.Column)));
                    blocks.RemoveAll(b => b.From.Row > b.From.Row2 || b.From.Column > b.From.Column2);
                }
                LandRules(sourceRules, blocks);
            }
            if (_action == Actions.Copy || _action == Actions.Cut || _action == Actions.Move)
            {
                // The cells keep their cell types where they land, when the options name them, and their style names, when their formats
                // land; cut or moved cells leave theirs behind them. All are read before any is written, as the blocks may overlap.
                var styleNames = _source.CopyStyleNames();
                var cellTypes = new ICellType[rows, columns];
                for (int r = 0; r < rows; r++)
                {
                    for (int c = 0; c < columns; c++)
                    {
                        cellTypes[r, c] = _source.GetCellType(_sourceRange.Row + r, _sourceRange.Column + c);
                    }
                }
                if (_action != Actions.Copy)
                {
                    _source.SetCellType(_sourceRange, null);
                    _source.SetStyleName(_sourceRange, "Normal");
                }
                // Each block's (each row's) parts are given together, so that the worksheet joins them.
                var landedNames = new List<List<(Reference Range, string Name)>>();
                var landedTypes = new List<List<(Reference Range, ICellType CellType)>>();
                Reference area = Reference.Empty;
                foreach (var (from, row, column) in Blocks(targetRow, targetColumn))
                {
                    if (_copyStyle && (_options & ManipulationOptions.Formatting) != 0)
                    {
                        area = area.Union(row, column, row + from.RowCount - 1, column + from.ColumnCount - 1);
                        var names = new List<(Reference Range, string Name)> { (new Reference(row, column, row + from.RowCount - 1, column + from.ColumnCount - 1), "Normal") };
                        Reference block = from;
                        foreach (var (range, name) in styleNames.Where(e => e.Range.IsIntersected(block)))
                        {
                            Reference part = range.IntersectWith(ref block);
                            part.Offset(row - from.Row, column - from.Column);
                            names.Add((part, name));
                        }
                        landedNames.Add(names);
                    }
                    for (int r = from.Row; r <= from.Row2; r++)
                    {
                        var types = new List<(Reference Range, ICellType CellType)>();
                        for (int c = from.Column; c <= from.Column2; c++)
                        {
                            ICellType cellType = cellTypes[r - _sourceRange.Row, c - _sourceRange.Column];
                            if (cellType != null && (_options & ManipulationOptions.CellType) != 0)
                            {
                                types.Add((new Reference(row + r - from.Row, column + c - from.Column, row + r - from.Row, column + c - from.Column), cellType));
                            }
                        }
                        landedTypes.Add(types);
                    }
                }
                if (!area.IsEmpty())
                {
                    Worksheet.SetStyleNames(area, landedNames);
                }
                Worksheet.SetCellTypes(landedTypes);
            }
            Refilter(false);
            // A fill selects the source with the block it filled.
            if (_fill.HasValue)
            {
                Reference f = _fill.Value;
                return new Reference(Math.Min(f.Row, _sourceRange.Row), Math.Min(f.Column, _sourceRange.Column),
                    Math.Max(f.Row2, _sourceRange.Row2), Math.Max(f.Column2, _sourceRange.Column2));
            }
            return new Reference(targetRow, targetColumn, targetRow + rows - 1, targetColumn + columns - 1);
        }

        /// <summary>
        /// Makes each formula of the workbook outside the cut or moved block follow the cells it names that all lie
        /// in the block (through the target sheet's name when they go to another sheet); the changed ones are kept for undo.
        /// </summary>
        private void Follow()
        {
            _followed = new List<(IXLWorksheet Sheet, int Row, int Column, string Formula)>();
            foreach (IXLCell cell in _source.Xl.Workbook.Worksheets.SelectMany(s => s.CellsUsed(c => c.HasFormula)).ToList())
            {
                if (cell.Worksheet == _source.Xl && _sourceRange.Contains(cell.Address.RowNumber - 1, cell.Address.ColumnNumber - 1))
                {
                    continue;
                }
                string formula = SheetReferenceText.Replace(cell.FormulaA1, m =>
                {
                    Group sheet = m.Groups["sheet"];
                    if (!m.Groups["cells"].Success || !string.Equals(sheet.Success ? sheet.Value.Trim('\'').Replace("''", "'") : cell.Worksheet.Name, _source.Xl.Name, StringComparison.OrdinalIgnoreCase))
                    {
                        return m.Value;
                    }
                    int column = XLHelper.GetColumnNumberFromLetter(m.Groups["c1"].Value) - 1, row = int.Parse(m.Groups["r1"].Value, CultureInfo.InvariantCulture) - 1;
                    int column2 = m.Groups["c2"].Success ? XLHelper.GetColumnNumberFromLetter(m.Groups["c2"].Value) - 1 : column;
                    int row2 = m.Groups["r2"].Success ? int.Parse(m.Groups["r2"].Value, CultureInfo.InvariantCulture) - 1 : row;
                    if (!_sourceRange.Contains(row, column, row2, column2))
                    {
                        return m.Value;
                    }
                    return (_source == Worksheet ? m.Value.Substring(0, m.Groups["cells"].Index - m.Index) : "'" + Worksheet.Xl.Name.Replace("'", "''") + "'!")
                        + FormatCondition.MoveReferences(m.Groups["cells"].Value, _targetRow - _sourceRange.Row, _targetColumn - _sourceRange.Column, _sourceRange);
                });
                if (formula != cell.FormulaA1)
                {
                    _followed.Add((cell.Worksheet, cell.Address.RowNumber, cell.Address.ColumnNumber, cell.FormulaA1));
                    cell.FormulaA1 = formula;
                }
            }
        }

        /// <summary>
        /// Where a row (column) of the sheet is after a move of rows (columns), done as rows put in at the target, the cells moved there
        /// and the source taken out: a block's first (start) or last line on the source rows ends beside them, as ClosedXML's delete leaves it.
        /// </summary>
        private int Shift(int line, bool start)
        {
            bool isRow = _action == Actions.InsertSplitOverRow;
            int first = isRow ? _sourceRange.Row : _sourceRange.Column, target = isRow ? _targetRow : _targetColumn;
            int count = (isRow ? _sourceRange.Row2 : _sourceRange.Column2) - first + 1;
            int inserted = line >= target ? line + count : line, from = target <= first ? first + count : first;
            return inserted >= from + count ? inserted - count : inserted >= from ? (start ? from : from - 1) : inserted;
        }

        /// <summary>
        /// Reads, before a move of rows (columns), each formula of the workbook outside the moved block and each defined name, and gives
        /// what writes them again, after ClosedXML's delete and insert (which would leave a reference to the moved cells on the rows they
        /// leave), as <see cref="Follow(string, string)"/> gives; the changed ones are kept for undo. Till then the names name a cell: ClosedXML's
        /// delete of columns can't shift a name that names none (a constant).
        /// </summary>
        private Action Shifted()
        {
            bool isRow = _action == Actions.InsertSplitOverRow;
            _followed = new List<(IXLWorksheet Sheet, int Row, int Column, string Formula)>();
            _names = new List<(IXLDefinedName Name, string RefersTo)>();
            var formulas = _source.Xl.Workbook.Worksheets.SelectMany(s => s.CellsUsed(c => c.HasFormula)).Where(c => c.Worksheet != _source.Xl
                || !_sourceRange.Contains(c.Address.RowNumber - 1, c.Address.ColumnNumber - 1)).Select(c => (c.Worksheet, Row: c.Address.RowNumber - 1, Column: c.Address.ColumnNumber - 1, c.FormulaA1)).ToList();
            var names = _source.Xl.Workbook.DefinedNames.Concat(_source.Xl.Workbook.Worksheets.SelectMany(s => s.DefinedNames)).Select(n => (n, n.RefersTo)).ToList();
            names.ForEach(n => n.n.RefersTo = "'" + _source.Xl.Name.Replace("'", "''") + "'!$A$1");
            return () =>
            {
                foreach (var (sheet, row, column, formula) in formulas)
                {
                    bool here = sheet == _source.Xl;
                    string followed = sheet.Cell((here && isRow ? Shift(row, true) : row) + 1, (here && !isRow ? Shift(column, true) : column) + 1).FormulaA1 = Follow(formula, sheet.Name);
                    if (followed != formula)
                    {
                        _followed.Add((sheet, row + 1, column + 1, formula));
                    }
                }
                foreach (var (name, refersTo) in names)
                {
                    if ((name.RefersTo = Follow(refersTo, null)) != refersTo)
                    {
                        _names.Add((name, refersTo));
                    }
                }
            };
        }

        /// <summary>
        /// The formula (of a cell of the sheet named, or a defined name) after a move of rows (columns): a cell or block of the source
        /// sheet it names that lies all in the moved block moves with it, the ends of any other are shifted as <see cref="Shift"/> gives.
        /// </summary>
        private string Follow(string formula, string sheetName)
        {
            bool isRow = _action == Actions.InsertSplitOverRow;
            return SheetReferenceText.Replace(formula, m =>
            {
                Group sheet = m.Groups["sheet"];
                if (!m.Groups["cells"].Success || !string.Equals(sheet.Success ? sheet.Value.Trim('\'').Replace("''", "'") : sheetName, _source.Xl.Name, StringComparison.OrdinalIgnoreCase))
                {
                    return m.Value;
                }
                int column = XLHelper.GetColumnNumberFromLetter(m.Groups["c1"].Value) - 1, row = int.Parse(m.Groups["r1"].Value, CultureInfo.InvariantCulture) - 1;
                int column2 = m.Groups["c2"].Success ? XLHelper.GetColumnNumberFromLetter(m.Groups["c2"].Value) - 1 : column;
                int row2 = m.Groups["r2"].Success ? int.Parse(m.Groups["r2"].Value, CultureInfo.InvariantCulture) - 1 : row;
                string before = m.Value.Substring(0, m.Groups["cells"].Index - m.Index);
                if (_sourceRange.Contains(row, column, row2, column2))
                {
                    int first = isRow ? _sourceRange.Row : _sourceRange.Column, target = isRow ? _targetRow : _targetColumn;
                    int by = (target > first ? target - (isRow ? _sourceRange.RowCount : _sourceRange.ColumnCount) : target) - first;
                    return before + FormatCondition.MoveReferences(m.Groups["cells"].Value, isRow ? by : 0, isRow ? 0 : by, _sourceRange);
                }
                string[] ends = m.Groups["cells"].Value.Split(':');
                string End(string end, int r, int c, bool start) => FormatCondition.MoveReferences(end, isRow ? Shift(r, start) - r : 0, isRow ? 0 : Shift(c, start) - c, new Reference(r, c, r, c));
                return before + End(ends[0], row, column, true) + (ends.Length > 1 ? ":" + End(ends[1], row2, column2, false) : "");
            });
        }

        /// <summary>The lines a move of rows (columns) shifts: the source's and those it passes, across the source's columns (rows).</summary>
        private Reference Passed()
        {
            return _action == Actions.InsertSplitOverRow
                ? new Reference(Math.Min(_sourceRange.Row, _targetRow), _sourceRange.Column, Math.Max(_sourceRange.Row2, _targetRow - 1), _sourceRange.Column2)
                : new Reference(_sourceRange.Row, Math.Min(_sourceRange.Column, _targetColumn), _sourceRange.Row2, Math.Max(_sourceRange.Column2, _targetColumn - 1));
        }

        /// <summary>The tables a cut or move (or, shifted, a move of rows or columns) takes along: those it holds whole.</summary>
        private Table[] MovedTables(bool shifted = false)
        {
            return _action == Actions.Cut || _action == Actions.Move || shifted
                ? _source.Tables.Query(_sourceRange.Row, _sourceRange.Column, _sourceRange.Row2, _sourceRange.Column2).Where(t => _sourceRange.Contains(t.Reference)).ToArray()
                : new Table[0];
        }

        /// <summary>Where a block of the source lands (rows or columns moved down or right, their count nearer, as they are taken out first).</summary>
        private Reference Moved(Reference block)
        {
            int rows = _action == Actions.InsertSplitOverRow && _targetRow > _sourceRange.Row ? _sourceRange.RowCount : 0;
            int columns = _action == Actions.InsertSplitOverColumn && _targetColumn > _sourceRange.Column ? _sourceRange.ColumnCount : 0;
            block.Offset(_targetRow - rows - _sourceRange.Row, _targetColumn - columns - _sourceRange.Column);
            return block;
        }

        /// <summary>
        /// Gives each table the block of the sheet its cells are about to land in (or go back to), its name, style, options and
        /// filter kept (on another sheet, or left with no block by a move of rows or columns, it is made again there, see <see cref="Tables.Take"/>), and has the view lay the tables
        /// out again. ClosedXML's resize keeps a column whose name it reads again
        /// in the header row with the cells it had before, from which it writes the totals row (the save then fails):
        /// so the header cells first hold names no column has (which renames a column of a table still to move whose
        /// header cell is there), and the new columns then take the old ones' names and totals, all read before (or the fields given, kept before a move of rows cut the table short).
        /// </summary>
        private void Place(List<(Table Table, Reference Block)> tables, Worksheet sheet, List<List<(string Name, XLTotalsRowFunction Function, string Formula)>> fields = null)
        {
            fields = fields ?? tables.Select(t => Fields(t.Table.Xl)).ToList();
            for (int i = 0; i < tables.Count; i++)
            {
                var (table, block) = tables[i];
                for (int column = block.Column; column <= block.Column2; column++)
                {
                    sheet.Xl.Cell(block.Row + 1, column + 1).Value = Guid.NewGuid().ToString("N");
                }
                Action<AutoFilter> filter = table.Xl.RangeAddress.IsValid ? table.AutoFilter?.Move(block.Column - table.Reference.Column) : null;
                IXLRange range = sheet.Xl.Range(block.Row + 1, block.Column + 1, block.Row2 + 1, block.Column2 + 1);
                if (table.Worksheet == sheet && table.Xl.RangeAddress.IsValid)
                {
                    // ClosedXML's resize of a table showing its totals row onto other rows puts rows in: the row goes off for it and comes back after.
                    bool totals = table.Xl.ShowTotalsRow && block.Row2 != table.Reference.Row2;
                    table.Xl.ShowTotalsRow = table.Xl.ShowTotalsRow && !totals;
                    table.Xl.Resize(totals ? sheet.Xl.Range(block.Row + 1, block.Column + 1, block.Row2, block.Column2 + 1) : range);
                    table.Xl.ShowTotalsRow = table.Xl.ShowTotalsRow || totals;
                }
                else
                {
                    sheet.Tables.Take(table, range);
                }
                filter?.Invoke(table.AutoFilter);
                foreach (IXLTableField field in table.Xl.Fields)
                {
                    var (name, function, formula) = fields[i][field.Index];
                    field.Name = name;
                    if (function == XLTotalsRowFunction.Custom)
                    {
                        field.TotalsRowFormulaA1 = formula;
                    }
                    else if (function != XLTotalsRowFunction.None)
                    {
                        field.TotalsRowFunction = function;
                    }
                }
            }
            foreach (Worksheet changed in tables.Count > 0 ? new[] { Worksheet, _source }.Distinct() : new Worksheet[0])
            {
                changed.WorkbookSet?.UIManager?.DataChanged(changed, -1, -1, -1, -1, UI.ActionCategory.InvalidateAll);
            }
        }

        /// <summary>A table's columns' names and totals, which <see cref="Place"/> gives the columns again.</summary>
        private static List<(string Name, XLTotalsRowFunction Function, string Formula)> Fields(IXLTable xl)
        {
            return xl.Fields.Select(f => (f.Name, Function: xl.ShowTotalsRow ? f.TotalsRowFunction : XLTotalsRowFunction.None,
                Formula: xl.ShowTotalsRow && f.TotalsRowFunction == XLTotalsRowFunction.Custom ? f.TotalsRowFormulaA1 : null)).ToList();
        }

        /// <summary>
        /// Has each filtering table a cut or move took along (or, back, put back) filter its rows where it now stands, its
        /// cells there, and shows again the rows it hid where it stood. A filter filtering nothing leaves the rows as they are.
        /// </summary>
        private void Refilter(bool back)
        {
            foreach (var (table, from) in (_movedTables ?? new List<(Table Table, Reference From)>()).Where(t => t.Table.AutoFilter != null
                && Enumerable.Range(0, t.From.ColumnCount).Any(i => t.Table.AutoFilter[i].ActiveFilter != null)))
            {
                Reference left = back ? Moved(from) : from;
                (back ? Worksheet : _source).Xl.Rows(left.Row + 2, left.Row2 + 1).Unhide();
                table.AutoFilter.ApplyFilter();
            }
        }

        /// <summary>
        /// What a copy, cut or move puts into the header cells of the sheet's tables (but those it takes along), by row and
        /// column: the value landing there (none for a formula), or none where a cut or moved cell leaves.
        /// </summary>
        private Dictionary<(int Row, int Column), object> Headers()
        {
            var values = new Dictionary<(int Row, int Column), object>();
            foreach (Table table in Worksheet.Tables.Cast<Table>().Where(t => t.ShowHeaders).Except(MovedTables()))
            {
                int top = table.Reference.Row;
                for (int column = table.Reference.Column; column <= table.Reference.Column2; column++)
                {
                    if (_action != Actions.Copy && _source == Worksheet && _sourceRange.Contains(top, column))
                    {
                        values[(top, column)] = null;
                    }
                    foreach (var (from, row, left) in Blocks(_targetRow, _targetColumn).Where(b => (_options & (ManipulationOptions.Value | ManipulationOptions.Formulas)) != 0
                        && b.From.Contains(b.From.Row + top - b.Row, b.From.Column + column - b.Column)))
                    {
                        IXLCell cell = _source.Xl.Cell(from.Row + top - row + 1, from.Column + column - left + 1);
                        // A value as the text a header cell takes it as, by the number format the cell then has.
                        values[(top, column)] = cell.HasFormula && (_options & ManipulationOptions.Formulas) != 0 ? null : (object)CellRange.HeaderValue(
                            _copyStyle && (_options & (ManipulationOptions.Formatting | ManipulationOptions.NumberFormat)) != 0 ? cell : Worksheet.Xl.Cell(top + 1, column + 1), _source.ValueOf(cell));
                    }
                }
            }
            return values;
        }

        /// <summary>
        /// A copy of the block held at its own place, so its formulas' references stay as they are until it
        /// lands. ClosedXML's copy would give the target each rule of the source whole, moved with the cells (off
        /// the sheet for cells that go up or left past its start): the copy keeps no rules, and the cells take
        /// theirs where they land (<see cref="LandRules"/>).
        /// </summary>
        internal static IXLWorksheet Hold(Worksheet sheet, Reference block)
        {
            IXLWorksheet held = new CellSnapshot(sheet, block).Held;
            held.DataValidations.Delete(v => true);
            return held;
        }

        /// <summary>
        /// Puts each cell that landed in a table's totals row there again, as a typed one is: ClosedXML keeps a
        /// value there as its column's totals row label too, which its copy leaves as it was. It can't save the
        /// sheet while a value there has none, and a label left over an emptied cell comes back when the file is opened;
        /// a blank put there again is emptied after, as ClosedXML keeps it as empty text.
        /// </summary>
        internal static void LandTotals(IXLRange landed)
        {
            foreach (IXLTable table in landed.Worksheet.Tables.Where(t => t.ShowTotalsRow))
            {
                foreach (IXLCell cell in table.TotalsRow().Cells(c => !c.HasFormula && landed.Contains(c)).ToList())
                {
                    bool blank = cell.Value.IsBlank;
                    cell.Value = cell.Value;
                    if (blank)
                    {
                        cell.Clear(XLClearOptions.Contents);
                    }
                }
            }
        }

        /// <summary>
        /// Puts each value (formulas aside) that landed in a shown header cell of a table there again as CellRange.SetValue
        /// puts one, as the text the cell shows, which names the column: ClosedXML's copy leaves a raw value there and the
        /// column's name as it was (text too), and the saved file names the column after the cell.
        /// </summary>
        internal static void LandHeaders(IXLRange landed)
        {
            foreach (IXLTable table in landed.Worksheet.Tables.Where(t => t.ShowHeaderRow))
            {
                foreach (IXLCell cell in table.HeadersRow().Cells(c => !c.HasFormula && !c.Value.IsBlank && landed.Contains(c)).ToList())
                {
                    CellRange.SetValue(cell, cell.Value);
                }
            }
        }

        /// <summary>
        /// Gives the cells where each block lands the validation rules of the cells they come from (the
        /// source sheet's rules as they were before the cells left), in place of the rules they had; a rule's
        /// formulas are moved with its first cell, so each cell checks as the cell it comes from did.
        /// </summary>
        internal void LandRules(List<(IXLDataValidation Rule, string[] Addresses)> sourceRules, IEnumerable<(Reference From, int Row, int Column)> blocks)
        {
            IXLWorksheet xl = Worksheet.Xl;
            var landed = new Dictionary<IXLDataValidation, List<string>>();
            foreach (var (from, row, column) in blocks)
            {
                xl.Range(row + 1, column + 1, row + from.Row2 - from.Row + 1, column + from.Column2 - from.Column + 1).Clear(XLClearOptions.DataValidation);
                foreach (var (rule, addresses) in sourceRules)
                {
                    foreach (string address in addresses)
                    {
                        IXLRangeAddress a = xl.Range(address).RangeAddress;
                        int top = Math.Max(a.FirstAddress.RowNumber - 1, from.Row), left = Math.Max(a.FirstAddress.ColumnNumber - 1, from.Column);
                        int bottom = Math.Min(a.LastAddress.RowNumber - 1, from.Row2), right = Math.Min(a.LastAddress.ColumnNumber - 1, from.Column2);
                        if (top <= bottom && left <= right)
                        {
                            if (!landed.ContainsKey(rule))
                            {
                                landed[rule] = new List<string>();
                            }
                            landed[rule].Add(xl.Range(row + top - from.Row + 1, column + left - from.Column + 1, row + bottom - from.Row + 1, column + right - from.Column + 1).RangeAddress.ToString());
                        }
                    }
                }
            }
            foreach (var (source, addresses) in sourceRules)
            {
                // A rule that lost its first cell here (formulas are read from it) goes anew on the cells it kept too.
                if (_source == Worksheet && source.Ranges.Any() && source.Ranges.First().RangeAddress.FirstAddress.ToString() != xl.Range(addresses[0]).RangeAddress.FirstAddress.ToString())
                {
                    landed[source] = landed.ContainsKey(source) ? landed[source] : new List<string>();
                    landed[source].AddRange(source.Ranges.Select(r => r.RangeAddress.ToString()));
                    source.ClearRanges();
                }
                if (!landed.ContainsKey(source))
                {
                    continue;
                }
                IXLDataValidation rule = xl.Ranges(string.Join(",", landed[source])).CreateDataValidation();
                var validation = new BuiltInDataValidation(Worksheet, source);
                if (validation.Type != DataValidationType.List)
                {
                    // A list's source is read as it is for every cell; other formulas are moved for each.
                    IXLAddress was = xl.Range(addresses[0]).RangeAddress.FirstAddress, now = rule.Ranges.First().RangeAddress.FirstAddress;
                    validation.Formula1 = Moved(validation.Formula1, now.RowNumber - was.RowNumber, now.ColumnNumber - was.ColumnNumber);
                    validation.Formula2 = Moved(validation.Formula2, now.RowNumber - was.RowNumber, now.ColumnNumber - was.ColumnNumber);
                }
                validation.CopyTo(rule);
            }
            xl.DataValidations.Delete(v => !v.Ranges.Any());
        }

        private static string Moved(string formula, int rows, int columns)
        {
            return formula != null && formula.StartsWith("=", StringComparison.Ordinal) ? "=" + FormatCondition.MoveReferences(formula.Substring(1), rows, columns) : formula;
        }

        /// <summary>
        /// Where the source goes: all of it to the target cell or, for a fill, a repeat of it at every
        /// multiple of its size from it that meets the fill block, each given as the part of the
        /// source that lands in the block and the cell that part starts at.
        /// </summary>
        private IEnumerable<(Reference From, int Row, int Column)> Blocks(int targetRow, int targetColumn)
        {
            if (!_fill.HasValue)
            {
                yield return (_sourceRange, targetRow, targetColumn);
                yield break;
            }
            Reference s = _sourceRange, f = _fill.Value;
            int rows = s.RowCount, columns = s.ColumnCount;
            for (int r = s.Row + (int)Math.Floor((double)(f.Row - s.Row) / rows) * rows; r <= f.Row2; r += rows)
            {
                for (int c = s.Column + (int)Math.Floor((double)(f.Column - s.Column) / columns) * columns; c <= f.Column2; c += columns)
                {
                    int top = Math.Max(r, f.Row), left = Math.Max(c, f.Column);
                    int bottom = Math.Min(r + rows - 1, f.Row2), right = Math.Min(c + columns - 1, f.Column2);
                    yield return (new Reference(s.Row + top - r, s.Column + left - c, s.Row + bottom - r, s.Column + right - c), top, left);
                }
            }
        }

        private void Clear(Reference r)
        {
            IXLRange range = Worksheet.Xl.Range(r.Row + 1, r.Column + 1, r.Row2 + 1, r.Column2 + 1);
            foreach (IXLCell cell in range.CellsUsed(XLCellsUsedOptions.All))
            {
                if (cell.HasFormula ? (_clear & ManipulationOptions.Formulas) != 0 : (_clear & ManipulationOptions.Value) != 0)
                {
                    cell.Clear(XLClearOptions.Contents);
                }
                if ((_clear & ManipulationOptions.Formatting) != 0)
                {
                    string numberFormat = cell.Style.NumberFormat.Format;
                    int numberFormatId = cell.Style.NumberFormat.NumberFormatId;
                    cell.Clear(XLClearOptions.NormalFormats);
                    if ((_clear & ManipulationOptions.NumberFormat) == 0)
                    {
                        if (string.IsNullOrEmpty(numberFormat))
                        {
                            cell.Style.NumberFormat.NumberFormatId = numberFormatId;
                        }
                        else
                        {
                            cell.Style.NumberFormat.Format = numberFormat;
                        }
                    }
                }
                else if ((_clear & ManipulationOptions.NumberFormat) != 0)
                {
                    cell.Style.NumberFormat.NumberFormatId = 0;
                }
            }
            if ((_clear & ManipulationOptions.Formatting) != 0)
            {
                new CellRange(Worksheet, r.Row, r.Column, r.Row2, r.Column2).ClearWholeStyle();
                Worksheet.SetGradient(r, null);
                Worksheet.SetStyleName(r, "Normal");
            }
            if ((_clear & ManipulationOptions.CellType) != 0)
            {
                Worksheet.SetCellType(r, null);
            }
        }

        private void Merge(IXLRange range)
        {
            switch (_merge)
            {
                case MergeOption.Unmerge:
                    // ClosedXML unmerges only a merged cell given exactly.
                    foreach (IXLRange merged in range.Worksheet.MergedRanges.Where(m => m.Intersects(range)).ToList())
                    {
                        merged.Unmerge();
                    }
                    break;
                case MergeOption.Across:
                    foreach (IXLRangeRow row in range.Rows())
                    {
                        row.AsRange().Merge();
                    }
                    break;
                case MergeOption.MergeCenter:
                    range.Merge();
                    // Whole columns, rows or the sheet are centred as ClosedXML's columns, rows or sheet (see CellRange.XlStyle):
                    // styling the block would make every cell of it (seconds for a column, without end for the sheet).
                    IXLAddress first = range.RangeAddress.FirstAddress, last = range.RangeAddress.LastAddress;
                    new CellRange(Worksheet, first.RowNumber - 1, first.ColumnNumber - 1, last.RowNumber - 1, last.ColumnNumber - 1).XlStyle.Alignment.Horizontal = XLAlignmentHorizontalValues.Center;
                    break;
                default:
                    range.Merge();
                    break;
            }
        }

        /// <summary>The cells the command writes to.</summary>
        private IEnumerable<Reference> Changed()
        {
            if (!_action.HasValue)
            {
                return _ranges;
            }
            if (_fill.HasValue)
            {
                return new[] { _fill.Value };
            }
            int rows = _sourceRange.Row2 - _sourceRange.Row;
            int columns = _sourceRange.Column2 - _sourceRange.Column;
            return new[] { new Reference(_targetRow, _targetColumn, _targetRow + rows, _targetColumn + columns) };
        }

        private static void Redrawn(Worksheet sheet, Reference area)
        {
            if (!area.IsEmpty())
            {
                CellSnapshot.Redraw(sheet, area);
            }
        }

        /// <summary>
        /// The block to keep for undo: every range merged, or the source and target together, with the merged cells they reach into; an
        /// insert also shifts the cells after it, so the block runs on to the last cell in use.
        /// </summary>
        private Reference Area()
        {
            var parts = new List<Reference>(Changed());
            if (_action.HasValue && _source == Worksheet)
            {
                parts.Add(_sourceRange);
            }
            int row = int.MaxValue, column = int.MaxValue, row2 = 0, column2 = 0;
            foreach (Reference r in parts)
            {
                row = Math.Min(row, r.Row);
                column = Math.Min(column, r.Column);
                row2 = Math.Max(row2, r.Row2);
                column2 = Math.Max(column2, r.Column2);
            }
            IXLCell last = Worksheet.Xl.LastCellUsed();
            if (last != null && _action == Actions.InsertSplitOverRow)
            {
                row2 = Math.Max(row2, last.Address.RowNumber - 1);
            }
            if (last != null && _action == Actions.InsertSplitOverColumn)
            {
                column2 = Math.Max(column2, last.Address.ColumnNumber - 1);
            }
            // A merged cell the block reaches into is kept whole: landing cells there unmerges it.
            return Worksheet.LayoutManager.FindMergedCell(row, column, row2, column2, out Reference whole) ? whole : new Reference(row, column, row2, column2);
        }
    }
}
