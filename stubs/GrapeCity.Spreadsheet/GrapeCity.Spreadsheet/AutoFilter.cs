// Stands in for the spreadsheet engine, which cannot be had: only what the parts call.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.CompilerServices;
using ClosedXML.Excel;

namespace GrapeCity.Spreadsheet
{
    /// <summary>The filter of a worksheet, kept as the ClosedXML sheet's auto filter.</summary>
    public partial class AutoFilter
    {
        private readonly Worksheet _sheet;
        private readonly IXLAutoFilter _xl;

        private readonly object _container;

        internal AutoFilter(Worksheet sheet, IXLAutoFilter xl = null, object container = null)
        {
            _sheet = sheet;
            _xl = xl;
            _container = container;
        }

        /// <summary>What the filter belongs to: the table (ITable) whose filter it is, or else the worksheet.</summary>
        public object Container
        {
            get { return _container ?? _sheet; }
        }

        private IXLAutoFilter Xl
        {
            get { return _xl ?? _sheet.Xl.AutoFilter; }
        }

        /// <summary>A column of the filter, counted from its first column.</summary>
        public AutoFilterColumn this[int index]
        {
            get
            {
                var range = Range;
                if (index < 0 || index > range.Column2 - range.Column)
                {
                    throw new ArgumentOutOfRangeException(nameof(index));
                }
                return new AutoFilterColumn(this, index);
            }
        }

        /// <summary>The sort the filter keeps, or null when it is not sorted.</summary>
        public Sort Sort
        {
            get
            {
                State state = GetState();
                if (state.SortSet)
                {
                    return state.SortField == null ? null : new Sort(new[] { state.SortField });
                }
                if (!Xl.Sorted)
                {
                    return null;
                }
                int column = Xl.Range.RangeAddress.FirstAddress.ColumnNumber - 1 + Xl.SortColumn - 1;
                return new Sort(new[] { new SortField(column, Xl.SortOrder == XLSortOrder.Descending ? SortOrder.Descending : SortOrder.Ascending) });
            }
        }

        public Worksheet Worksheet
        {
            get { return _sheet; }
        }

        /// <summary>The filtered block, header row included.</summary>
        public Reference Range
        {
            get
            {
                var address = Xl.Range.RangeAddress;
                return new Reference(address.FirstAddress.RowNumber - 1, address.FirstAddress.ColumnNumber - 1, address.LastAddress.RowNumber - 1, address.LastAddress.ColumnNumber - 1);
            }
        }

        /// <summary>Filters the rows again by the current criteria (after the data changed).</summary>
        public void ApplyFilter()
        {
            Evaluate();
        }

        /// <summary>Drops every criterion and shows all rows, keeping the filter buttons.</summary>
        public void ShowAllData()
        {
            var range = Xl.Range;
            GetState().Columns.Clear();
            Xl.Clear();
            range.SetAutoFilter();
            Evaluate();
        }

        /// <summary>What the engine set on a filter: column criteria and the sort.</summary>
        private sealed class State
        {
            internal string Address;
            internal readonly Dictionary<int, ColumnFilter> Columns = new Dictionary<int, ColumnFilter>();
            internal bool SortSet;
            internal SortField SortField;
        }

        // Kept with the ClosedXML filter, since AutoFilter objects are made afresh (a table's on each get).
        private static readonly ConditionalWeakTable<IXLAutoFilter, State> States = new ConditionalWeakTable<IXLAutoFilter, State>();

        /// <summary>The state of the filter; a filter moved to another range starts with none.</summary>
        private State GetState()
        {
            State state = States.GetValue(Xl, _ => new State());
            string address = Xl.Range?.RangeAddress.ToString();
            if (state.Address != address)
            {
                state.Address = address;
                state.Columns.Clear();
                state.SortSet = false;
                state.SortField = null;
            }
            return state;
        }

        /// <summary>
        /// Keeps the criteria and sort of a table's filter when the table moves by the columns given with its cells:
        /// called before the move, it gives back what to call on the table's filter read again after it. A table made
        /// again on another sheet has a filter of its own, which takes them (the sort read from the file too).
        /// </summary>
        internal Action<AutoFilter> Move(int columns)
        {
            State state = GetState();
            SortField sorted = Sort == null ? null : ((ISort)Sort).SortFields[0];
            return moved =>
            {
                States.AddOrUpdate(moved.Xl, state);
                state.Address = moved.Xl.Range?.RangeAddress.ToString();
                state.SortSet |= sorted != null;
                state.SortField = sorted == null ? null : new SortField(sorted.Column + columns, sorted.Order);
            };
        }

        /// <summary>The sheet's filter and those of its tables that show their buttons.</summary>
        private static IEnumerable<AutoFilter> Filters(Worksheet sheet)
        {
            return new[] { sheet.AutoFilter }.Concat(sheet.Tables.OfType<Table>().Select(t => t.AutoFilter)).Where(f => f != null);
        }

        internal static void Write(Worksheet sheet)
        {
            Filters(sheet).ToList().ForEach(Write);
        }

        /// <summary>
        /// Puts the criteria set on a sheet's or table's filter on its ClosedXML filter, for writing: values, custom criteria,
        /// top items and above or below average. A color criterion has no form in ClosedXML's model and is left out.
        /// </summary>
        private static void Write(AutoFilter filter)
        {
            foreach (var pair in filter == null ? new Dictionary<int, ColumnFilter>() : filter.GetState().Columns)
            {
                if (pair.Value.Writable)
                {
                    pair.Value.Write(filter.Xl.Column(pair.Key + 1));
                }
            }
            // ClosedXML writes no column without a filter type (it throws), as one whose criterion was taken off is left: it goes.
            var columns = filter == null ? null : (System.Collections.IDictionary)filter.Xl.GetType().GetField("_columns", System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.NonPublic).GetValue(filter.Xl);
            foreach (int index in columns == null ? new List<int>() : columns.Keys.Cast<int>().Where(k => ((IXLFilterColumn)columns[k]).FilterType == XLFilterType.None).ToList())
            {
                columns.Remove(index);
            }
        }

        /// <summary>Takes the criteria Write put on the ClosedXML filters off them again, so only the engine's filters row.</summary>
        internal static void Clear(Worksheet sheet)
        {
            foreach (AutoFilter filter in Filters(sheet))
            foreach (int index in filter == null ? new List<int>() : filter.GetState().Columns.Where(p => p.Value.Writable).Select(p => p.Key).ToList())
            {
                filter.Xl.Column(index + 1).Clear(false);
            }
        }

        /// <summary>
        /// Takes the criteria of the sheets' and tables' filters in a file (those a ColumnFilter can hold) into those
        /// filters, and off their ClosedXML filters, so the drop-down shows them and Reapply filters by them.
        /// </summary>
        internal static void Read(Workbook workbook, System.IO.Stream package)
        {
            using (var document = DocumentFormat.OpenXml.Packaging.SpreadsheetDocument.Open(package, false))
            {
                foreach (var s in document.WorkbookPart.Workbook.Sheets.Elements<DocumentFormat.OpenXml.Spreadsheet.Sheet>())
                {
                    var part = document.WorkbookPart.GetPartById(s.Id) as DocumentFormat.OpenXml.Packaging.WorksheetPart;
                    var sheet = part == null ? null : workbook.Worksheets[s.Name] as Worksheet;
                    var filters = new List<(DocumentFormat.OpenXml.Spreadsheet.AutoFilter Xml, AutoFilter Filter)> { (part?.Worksheet.GetFirstChild<DocumentFormat.OpenXml.Spreadsheet.AutoFilter>(), sheet?.AutoFilter) };
                    filters.AddRange(sheet == null ? Enumerable.Empty<(DocumentFormat.OpenXml.Spreadsheet.AutoFilter, AutoFilter)>() : part.TableDefinitionParts.Select(t => (t.Table.AutoFilter, (sheet.Tables[t.Table.Name?.Value] as Table)?.AutoFilter)));
                    foreach (var (xml, filter) in filters.Where(f => f.Xml != null && f.Filter != null))
                    foreach (var column in xml.Elements<DocumentFormat.OpenXml.Spreadsheet.FilterColumn>())
                    {
                        ColumnFilter read = ColumnFilter.Read(column);
                        if (read != null)
                        {
                            filter.GetState().Columns[(int)column.ColumnId.Value] = read;
                            filter.Xl.Column((int)column.ColumnId.Value + 1).Clear(false);
                        }
                    }
                }
            }
        }

        internal ColumnFilter GetColumnFilter(int index)
        {
            return GetState().Columns.TryGetValue(index, out ColumnFilter filter) ? filter : null;
        }

        /// <summary>Sets (or with null drops) the criterion of a column and filters the rows again.</summary>
        internal void SetColumnFilter(int index, ColumnFilter filter)
        {
            State state = GetState();
            if (filter == null)
            {
                state.Columns.Remove(index);
            }
            else
            {
                state.Columns[index] = filter;
            }
            Evaluate();
        }

        /// <summary>The sort that Sort reports, e.g. after an undo, and whether one was recorded.</summary>
        internal void GetSortState(out bool set, out SortField field)
        {
            State state = GetState();
            set = state.SortSet;
            field = state.SortField;
        }

        internal void SetSortState(bool set, SortField field)
        {
            State state = GetState();
            state.SortSet = set;
            state.SortField = field;
        }

        /// <summary>
        /// Shows the rows that pass ClosedXML's own criteria (those read from a file that no ColumnFilter holds) and every
        /// criterion set through the engine, hides the others, and tells the view to lay the
        /// rows out again.
        /// </summary>
        private void Evaluate()
        {
            Xl.Reapply();
            State state = GetState();
            var range = Range;
            IXLWorksheet xl = _sheet.Xl;
            var rows = Enumerable.Range(range.Row + 1, Math.Max(0, range.Row2 - range.Row)).ToList();
            foreach (var pair in state.Columns)
            {
                bool[] shown = pair.Value.Evaluate(rows.Select(r => xl.Cell(r + 1, range.Column + pair.Key + 1)).ToList());
                for (int i = 0; i < rows.Count; i++)
                {
                    if (!shown[i])
                    {
                        xl.Row(rows[i] + 1).Hide();
                    }
                }
            }
            // Rows were hidden or shown: the sheet's layout is rebuilt, not only the filter's cells.
            _sheet.WorkbookSet?.UIManager?.DataChanged(_sheet, -1, -1, -1, -1, UI.ActionCategory.Data | UI.ActionCategory.InvalidateLayout);
        }

        /// <summary>
        /// Sorts the data rows by a column (counted from the filter's first column): by its values,
        /// blanks last either way, or with a fill (CellColor) or font color (FontColor) given, the
        /// rows of that color on top keeping their order. Then filters the rows again.
        /// </summary>
        internal void SortRows(int index, SortOrder order, bool caseSensitive, AutoFilterOperator byColor, object color)
        {
            var range = Range;
            int first = range.Row + 1;
            if (first > range.Row2)
            {
                return;
            }
            IXLWorksheet xl = _sheet.Xl;
            int column = range.Column + index;
            int width = range.Column2 - range.Column + 1;
            var cells = Enumerable.Range(first, range.Row2 - first + 1).Select(r => xl.Cell(r + 1, column + 1)).ToList();
            Comparison<int> compare;
            if (byColor == AutoFilterOperator.CellColor || byColor == AutoFilterOperator.FontColor)
            {
                bool[] matches = new ColumnFilter(byColor, color, null).Evaluate(cells);
                compare = (a, b) => matches[b].CompareTo(matches[a]);
            }
            else
            {
                var texts = caseSensitive ? StringComparer.CurrentCulture : StringComparer.CurrentCultureIgnoreCase;
                XLCellValue[] values = cells.Select(c => c.Value).ToArray();
                compare = (a, b) => CompareValues(values[a], values[b], texts, order);
            }
            int[] positions = Enumerable.Range(0, cells.Count).ToArray();
            // A stable sort: equal keys keep their order.
            Array.Sort(positions, (a, b) =>
            {
                int result = compare(a, b);
                return result != 0 ? result : a.CompareTo(b);
            });
            var held = new XLWorkbook().AddWorksheet("held");
            xl.Range(first + 1, range.Column + 1, range.Row2 + 1, range.Column2 + 1).CopyTo(held.Cell(1, 1));
            int[] to = new int[positions.Length];
            for (int i = 0; i < positions.Length; i++)
            {
                held.Range(positions[i] + 1, 1, positions[i] + 1, width).CopyTo(xl.Cell(first + i + 1, range.Column + 1));
                to[positions[i]] = first + i;
            }
            // The cell types and style names kept beside the cells go with their rows.
            _sheet.MoveLines(new Reference(first, range.Column, range.Row2, range.Column2), true, row => to[row - first]);
            SetSortState(true, new SortField(column, order));
            _sheet.Workbook?.OnCellsChanged();
            Evaluate();
        }

        /// <summary>Numbers and dates before texts before the rest; blanks always last.</summary>
        private static int CompareValues(XLCellValue a, XLCellValue b, StringComparer texts, SortOrder order)
        {
            if (a.IsBlank || b.IsBlank)
            {
                return a.IsBlank.CompareTo(b.IsBlank);
            }
            double x = ColumnFilter.Number(a), y = ColumnFilter.Number(b);
            int kindA = !double.IsNaN(x) ? 0 : a.IsText ? 1 : 2;
            int kindB = !double.IsNaN(y) ? 0 : b.IsText ? 1 : 2;
            int result = kindA != kindB ? kindA.CompareTo(kindB)
                : kindA == 0 ? x.CompareTo(y)
                : texts.Compare(a.ToString(), b.ToString());
            return order == SortOrder.Descending ? -result : result;
        }
    }
}
