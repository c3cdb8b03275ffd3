// Stands in for the spreadsheet engine, which can't be had: only the members the parts use.
using System;
using System.Collections.Generic;
using System.Linq;
using ClosedXML.Excel;
using GrapeCity.Spreadsheet;

namespace GrapeCity.Spreadsheet.Commands
{
    /// <summary>
    /// Changes rows or columns of a worksheet: sizes them, fits them to their contents, groups
    /// or ungroups them, opens or closes an outline group, or shows an outline level. Before it
    /// runs it keeps the size, hidden flag and outline level of every row or column it may touch,
    /// and undo puts them back. A protected sheet refuses it unless formatting rows (columns) is
    /// allowed.
    /// </summary>
    public sealed partial class RowColumnActionsCommand : Command
    {
        /// <summary>What the command does.</summary>
        public enum Actions
        {
            Resize,
            AutoFit,
            Group,
            Ungroup,
            Expand,
            Collapse,
            ShowLevel
        }

        private readonly Actions _action;
        private readonly bool _isColumn;
        private readonly int _start;
        private readonly int _end;
        private readonly int _level;
        private readonly Reference[] _ranges;
        private readonly List<Tuple<Reference[], int>> _sizes;
        private readonly List<Tuple<int, double, bool, int>> _saved = new List<Tuple<int, double, bool, int>>();

        /// <summary>
        /// Opens or closes the outline group whose summary row (column &lt; 0) or summary column
        /// (row &lt; 0) is given: collapse hides the group's detail rows or columns, expand shows them.
        /// </summary>
        public RowColumnActionsCommand(Worksheet worksheet, int row, int column, int row2, int column2, bool collapse)
            : base(worksheet)
        {
            _isColumn = row < 0;
            _start = _isColumn ? column : row;
            _end = _isColumn ? column2 : row2;
            _action = collapse ? Actions.Collapse : Actions.Expand;
        }

        /// <summary>Shows the outline down to the given level (1 shows only the outermost summaries).</summary>
        public RowColumnActionsCommand(bool isColumn, Worksheet worksheet, int level)
            : base(worksheet)
        {
            _isColumn = isColumn;
            _level = level;
            _action = Actions.ShowLevel;
        }

        /// <summary>Groups (group true) or ungroups the rows or columns from start to end, one outline level.</summary>
        public RowColumnActionsCommand(bool isColumn, Worksheet worksheet, int start, int end, bool group)
            : base(worksheet)
        {
            _isColumn = isColumn;
            _start = start;
            _end = end;
            _action = group ? Actions.Group : Actions.Ungroup;
        }

        /// <summary>Does the action (AutoFit) on the rows or columns of the ranges.</summary>
        public RowColumnActionsCommand(Actions action, bool isColumn, Worksheet worksheet, Reference[] ranges)
            : base(worksheet)
        {
            _action = action;
            _isColumn = isColumn;
            _ranges = ranges;
        }

        /// <summary>
        /// Sizes rows or columns: each change gives ranges and a size in pixels at 100 % zoom; 0
        /// hides them. paneIndex is the pane the user dragged in; the sizes do not depend on it.
        /// </summary>
        public RowColumnActionsCommand(bool isColumn, Worksheet worksheet, int paneIndex, List<Tuple<Reference[], int>> changes)
            : base(worksheet)
        {
            _action = Actions.Resize;
            _isColumn = isColumn;
            _sizes = changes;
        }

        /// <summary>
        /// A protected sheet refuses changes to its rows (columns) unless its protection allows
        /// formatting them, and says why in CustomData.
        /// </summary>
        protected override CommandResult CanExecuteCore()
        {
            IXLWorksheet xl = Worksheet.Xl;
            XLSheetProtectionElements allowed = _isColumn ? XLSheetProtectionElements.FormatColumns : XLSheetProtectionElements.FormatRows;
            if (xl.IsProtected && !xl.Protection.AllowedElements.HasFlag(allowed))
            {
                return new CommandResult(false, CommandActions.None, Worksheet, null) { CustomData = "The sheet '" + Worksheet.Name + "' is protected." };
            }
            return base.CanExecuteCore();
        }

        protected override void SaveUndoStateCore()
        {
            _saved.Clear();
            IXLWorksheet xl = Worksheet.Xl;
            foreach (int index in Touched())
            {
                if (_isColumn)
                {
                    IXLColumn c = xl.Column(index + 1);
                    _saved.Add(Tuple.Create(index, c.Width, c.IsHidden, c.OutlineLevel));
                }
                else
                {
                    IXLRow r = xl.Row(index + 1);
                    _saved.Add(Tuple.Create(index, r.Height, r.IsHidden, r.OutlineLevel));
                }
            }
        }

        protected override void ExecuteCore(ref CommandResult commandResult, bool redo)
        {
            IXLWorksheet xl = Worksheet.Xl;
            switch (_action)
            {
                case Actions.Resize:
                    foreach (Tuple<Reference[], int> change in _sizes)
                    {
                        foreach (Reference r in change.Item1)
                        {
                            for (int i = First(r); i <= Last(r); i++)
                            {
                                SetSize(xl, i, change.Item2);
                            }
                        }
                    }
                    break;
                case Actions.AutoFit:
                    foreach (Reference r in _ranges)
                    {
                        Worksheet.AutoFit(_isColumn, First(r), Last(r));
                    }
                    break;
                case Actions.Group:
                case Actions.Ungroup:
                    for (int i = _start; i <= _end; i++)
                    {
                        int level = Level(xl, i) + (_action == Actions.Group ? 1 : -1);
                        SetLevel(xl, i, Math.Max(0, Math.Min(7, level)));
                    }
                    break;
                case Actions.Expand:
                case Actions.Collapse:
                    foreach (int i in Details(xl))
                    {
                        SetHidden(xl, i, _action == Actions.Collapse);
                    }
                    break;
                case Actions.ShowLevel:
                    foreach (int i in Touched())
                    {
                        SetHidden(xl, i, Level(xl, i) >= _level);
                    }
                    break;
            }
            CellsChanged();
            LayoutChanged();
            commandResult = new CommandResult(true, CommandActions.None, Worksheet, null) { ActionCategory = UI.ActionCategory.Layout | UI.ActionCategory.InvalidateLayout };
        }

        /// <summary>
        /// Recalculates (hidden rows change what SUBTOTAL gives). Should ClosedXML throw at the recalculation (which holds a formula
        /// giving NaN at #NUM! itself), that was there before, as a size or outline makes none: the round is finished, as a refused entry's is.
        /// </summary>
        private void CellsChanged()
        {
            try
            {
                Worksheet.Workbook?.OnCellsChanged();
            }
            catch (ArgumentException)
            {
                Worksheet.Workbook?.FinishCalculation(new IXLCell[0]);
            }
        }

        /// <summary>Tells the view that the rows or columns the command touched changed size or visibility.</summary>
        private void LayoutChanged()
        {
            UI.UIManager uiManager = Worksheet.WorkbookSet?.UIManager;
            if (uiManager == null || _saved.Count == 0)
            {
                return;
            }
            int first = int.MaxValue, last = -1;
            foreach (Tuple<int, double, bool, int> s in _saved)
            {
                first = Math.Min(first, s.Item1);
                last = Math.Max(last, s.Item1);
            }
            uiManager.RowColumnLayoutChanged(Worksheet, _isColumn, first, last);
        }

        public override CommandResult Undo(bool fireEvent = true)
        {
            IXLWorksheet xl = Worksheet.Xl;
            foreach (Tuple<int, double, bool, int> s in _saved)
            {
                if (_isColumn)
                {
                    IXLColumn c = xl.Column(s.Item1 + 1);
                    c.Width = s.Item2;
                    c.OutlineLevel = s.Item4;
                    if (s.Item3) c.Hide(); else c.Unhide();
                }
                else
                {
                    IXLRow r = xl.Row(s.Item1 + 1);
                    r.Height = s.Item2;
                    r.OutlineLevel = s.Item4;
                    if (s.Item3) r.Hide(); else r.Unhide();
                }
            }
            CellsChanged();
            LayoutChanged();
            return new CommandResult(true, CommandActions.None, Worksheet, null);
        }

        /// <summary>Every row or column index the command may change.</summary>
        private IEnumerable<int> Touched()
        {
            switch (_action)
            {
                case Actions.Resize:
                    foreach (Tuple<Reference[], int> change in _sizes)
                        foreach (Reference r in change.Item1)
                            for (int i = First(r); i <= Last(r); i++)
                                yield return i;
                    break;
                case Actions.AutoFit:
                    foreach (Reference r in _ranges)
                        for (int i = First(r); i <= Last(r); i++)
                            yield return i;
                    break;
                case Actions.Group:
                case Actions.Ungroup:
                    for (int i = _start; i <= _end; i++)
                        yield return i;
                    break;
                case Actions.Expand:
                case Actions.Collapse:
                    foreach (int i in Details(Worksheet.Xl))
                        yield return i;
                    break;
                default:
                    // Every grouped row or column, also those past the used cells (grouped empty rows).
                    IXLWorksheet xl = Worksheet.Xl;
                    foreach (int number in (_isColumn ? xl.Columns().Select(c => c.ColumnNumber()) : xl.Rows().Select(r => r.RowNumber())).ToList())
                        if (Level(xl, number - 1) > 0)
                            yield return number - 1;
                    break;
            }
        }

        /// <summary>
        /// The detail rows or columns of the group the summary at _start heads: the run next to it
        /// (before it when summaries follow their details, as Excel places them by default) whose
        /// outline level is deeper than the summary's. A grouped row or column that heads no group
        /// (the Data tab's Show and Hide Detail on the grouped rows themselves) gives the run of
        /// the group it lies in.
        /// </summary>
        private List<int> Details(IXLWorksheet xl)
        {
            var details = new List<int>();
            int summaryLevel = Level(xl, _start);
            bool after = _isColumn ? !xl.Outline.SummaryHLocation.Equals(XLOutlineSummaryHLocation.Right) : !xl.Outline.SummaryVLocation.Equals(XLOutlineSummaryVLocation.Bottom);
            int step = after ? 1 : -1;
            for (int i = _start + step; i >= 0 && Level(xl, i) > summaryLevel; i += step)
            {
                details.Add(i);
            }
            if (details.Count == 0 && summaryLevel > 0)
            {
                int first = _start, last = _start, count = _isColumn ? Worksheet.ColumnCount : Worksheet.RowCount;
                while (first > 0 && Level(xl, first - 1) >= summaryLevel) first--;
                while (last + 1 < count && Level(xl, last + 1) >= summaryLevel) last++;
                for (int i = first; i <= last; i++) details.Add(i);
            }
            return details;
        }

        private int First(Reference r)
        {
            return _isColumn ? r.Column : r.Row;
        }

        private int Last(Reference r)
        {
            return _isColumn ? r.Column2 : r.Row2;
        }

        private int Level(IXLWorksheet xl, int index)
        {
            return _isColumn ? xl.Column(index + 1).OutlineLevel : xl.Row(index + 1).OutlineLevel;
        }

        private void SetLevel(IXLWorksheet xl, int index, int level)
        {
            if (_isColumn) xl.Column(index + 1).OutlineLevel = level;
            else xl.Row(index + 1).OutlineLevel = level;
        }

        private void SetHidden(IXLWorksheet xl, int index, bool hidden)
        {
            if (_isColumn)
            {
                if (hidden) xl.Column(index + 1).Hide(); else xl.Column(index + 1).Unhide();
            }
            else
            {
                if (hidden) xl.Row(index + 1).Hide(); else xl.Row(index + 1).Unhide();
            }
        }

        /// <summary>Pixels at 96 dpi: a row height is kept in points, a column width in characters of 7 pixels plus 5 pixels of padding.</summary>
        private void SetSize(IXLWorksheet xl, int index, int pixels)
        {
            SetHidden(xl, index, pixels <= 0);
            if (pixels <= 0)
            {
                return;
            }
            if (_isColumn)
            {
                xl.Column(index + 1).Width = Math.Max(0, (pixels - 5) / 7.0);
            }
            else
            {
                xl.Row(index + 1).Height = pixels * 72.0 / 96.0;
            }
        }
    }
}
