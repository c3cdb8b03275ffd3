// Stands in for the spreadsheet engine, which can't be had: only the members the parts use.
using System;
using GrapeCity.Spreadsheet.Commands;

namespace GrapeCity.Spreadsheet
{
    /// <summary>
    /// What a filter drop-down does to one column of a filter (counted from its first column):
    /// filters it to the values set in Values or, with another Operator, by Criteria1 and
    /// Criteria2; made with clear, shows the column's rows again; made with a sort order, sorts
    /// the filter's rows by the column (by a color when Operator is CellColor or FontColor and
    /// Criteria1 the color). Made with a range, turns the sheet's filter on or off. Undo puts back
    /// the column's criterion, or the cells and sort as they were, or the filter as it was.
    /// Refused on a protected sheet.
    /// </summary>
    public partial class RangeFilterCommand : Command
    {
        private readonly AutoFilter _autoFilter;
        private readonly int _columnIndex;
        private readonly bool _clear;
        private readonly SortOrder? _sortOrder;
        private readonly bool _caseSensitive;
        private ColumnFilter _oldFilter;
        private CellSnapshot _oldCells;
        private System.Collections.Generic.List<(Reference Range, ICellType CellType)> _oldCellTypes;
        private bool _oldSortSet;
        private SortField _oldSort;
        private readonly Reference? _filterRange;
        private Reference _oldRange;
        private ColumnFilter[] _oldFilters;

        public RangeFilterCommand(AutoFilter autoFilter, int columnIndex, bool clear)
            : base(autoFilter.Worksheet)
        {
            _autoFilter = autoFilter;
            _columnIndex = columnIndex;
            _clear = clear;
        }

        /// <summary>Sorts the filter's data rows by the column; case-sensitive compares texts by case too.</summary>
        public RangeFilterCommand(AutoFilter autoFilter, int columnIndex, SortOrder sortOrder, bool caseSensitive)
            : this(autoFilter, columnIndex, false)
        {
            _sortOrder = sortOrder;
            _caseSensitive = caseSensitive;
        }

        /// <summary>
        /// Turns the sheet's filter on over the range (over the current region of a single cell),
        /// or off when the sheet has one.
        /// </summary>
        public RangeFilterCommand(Worksheet worksheet, Reference range)
            : base(worksheet)
        {
            _filterRange = range;
        }

        /// <summary>The values the column is to show (as the cells show them).</summary>
        public string[] Values { get; set; }

        /// <summary>How the column filters (or, for a sort, whether by a color); Values by default.</summary>
        public AutoFilterOperator Operator { get; set; }

        /// <summary>A criterion such as "&gt;=10" or "a*", the item count for Top10Items, or the color.</summary>
        public object Criteria1 { get; set; }

        /// <summary>The second criterion of And, or null.</summary>
        public object Criteria2 { get; set; }

        protected override CommandResult CanExecuteCore()
        {
            try
            {
                Worksheet.CheckFormatEditable();
            }
            catch (InvalidOperationException e)
            {
                return new CommandResult(false, CommandActions.None, Worksheet, null) { CustomData = e.Message };
            }
            return base.CanExecuteCore();
        }

        protected override void SaveUndoStateCore()
        {
            if (_filterRange.HasValue)
            {
                // The criteria and sort of the filter there was, which turning it off drops.
                AutoFilter filter = Worksheet.AutoFilter;
                if (filter != null)
                {
                    _oldRange = filter.Range;
                    _oldFilters = new ColumnFilter[_oldRange.Column2 - _oldRange.Column + 1];
                    for (int i = 0; i < _oldFilters.Length; i++)
                    {
                        _oldFilters[i] = filter.GetColumnFilter(i);
                    }
                    filter.GetSortState(out _oldSortSet, out _oldSort);
                }
            }
            else if (_sortOrder.HasValue)
            {
                Reference range = _autoFilter.Range;
                _oldCells = range.Row < range.Row2 ? new CellSnapshot(Worksheet, new Reference(range.Row + 1, range.Column, range.Row2, range.Column2)) : null;
                _autoFilter.GetSortState(out _oldSortSet, out _oldSort);
                _oldCellTypes = Worksheet.CopyCellTypes();
            }
            else
            {
                _oldFilter = _autoFilter[_columnIndex].ActiveFilter;
            }
        }

        protected override void ExecuteCore(ref CommandResult commandResult, bool redo)
        {
            if (_filterRange.HasValue)
            {
                Worksheet.Range(_filterRange.Value).AutoFilter();
            }
            else if (_sortOrder.HasValue)
            {
                try
                {
                    _autoFilter.SortRows(_columnIndex, _sortOrder.Value, _caseSensitive, Operator, Criteria1);
                }
                catch (ArgumentException e)
                {
                    // ClosedXML can't calculate the workbook with the rows so sorted: they are put back, as Data → Sort's are.
                    Reference range = _autoFilter.Range;
                    Worksheet.Workbook?.FinishCalculation(Worksheet.Xl.Range(range.Row + 1, range.Column + 1, range.Row2 + 1, range.Column2 + 1).CellsUsed());
                    Undo();
                    commandResult = new CommandResult(false, CommandActions.None, Worksheet, null) { CustomData = "The workbook can't be calculated with this entry: " + e.Message };
                    return;
                }
            }
            else if (_clear || (Operator == AutoFilterOperator.Values && Values == null))
            {
                _autoFilter.SetColumnFilter(_columnIndex, null);
            }
            else
            {
                _autoFilter.SetColumnFilter(_columnIndex, Operator == AutoFilterOperator.Values ? new ColumnFilter(Values) : new ColumnFilter(Operator, Criteria1, Criteria2));
            }
            commandResult = Changed();
        }

        public override CommandResult Undo(bool fireEvent = true)
        {
            if (_filterRange.HasValue)
            {
                // The filter turned on goes; one turned off comes back over its block, with its criteria and sort.
                Worksheet.Range(_oldFilters == null ? _filterRange.Value : _oldRange).AutoFilter();
                for (int i = 0; _oldFilters != null && i < _oldFilters.Length; i++)
                {
                    if (_oldFilters[i] != null)
                    {
                        Worksheet.AutoFilter.SetColumnFilter(i, _oldFilters[i]);
                    }
                }
                Worksheet.AutoFilter?.SetSortState(_oldSortSet, _oldSort);
            }
            else if (_sortOrder.HasValue)
            {
                _oldCells?.Restore();
                Worksheet.RestoreCellTypes(_autoFilter.Range, _oldCellTypes);
                _autoFilter.SetSortState(_oldSortSet, _oldSort);
                _autoFilter.ApplyFilter();
            }
            else
            {
                _autoFilter.SetColumnFilter(_columnIndex, _oldFilter);
            }
            return Changed();
        }

        /// <summary>The rows shown change and are redrawn; the selection stays as it was.</summary>
        private CommandResult Changed()
        {
            return new CommandResult(true, CommandActions.None, Worksheet, null) { ActionCategory = UI.ActionCategory.Layout };
        }
    }
}
