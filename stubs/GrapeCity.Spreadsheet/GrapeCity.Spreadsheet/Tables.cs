// Stands in for the spreadsheet engine, which cannot be had: only what the parts call.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using ClosedXML.Excel;

namespace GrapeCity.Spreadsheet
{
    /// <summary>The tables of a worksheet, over the ClosedXML sheet's tables.</summary>
    public partial class Tables : ITables
    {
        private readonly Worksheet _sheet;
        // ClosedXML's tables compare by their range, which a resize changes: each keeps its wrapper.
        private readonly Dictionary<IXLTable, Table> _wrappers = new Dictionary<IXLTable, Table>(ReferenceEqualityComparer.Instance);

        internal Tables(Worksheet sheet)
        {
            _sheet = sheet;
        }

        private IEnumerable<Table> Items
        {
            get
            {
                foreach (var xl in _sheet.Xl.Tables)
                {
                    if (!_wrappers.TryGetValue(xl, out var table))
                    {
                        _wrappers[xl] = table = new Table(_sheet, xl);
                    }
                    yield return table;
                }
            }
        }

        public int Count
        {
            get { return _sheet.Xl.Tables.Count(); }
        }

        public ITable this[int index]
        {
            get { return Items.ElementAt(index); }
        }

        public ITable this[string name]
        {
            get { return Items.FirstOrDefault(t => string.Equals(t.Name, name, StringComparison.OrdinalIgnoreCase)); }
        }

        /// <summary>True when no table overlaps the block, so a table can go there.</summary>
        public bool IsAvailable(int row, int column, int row2, int column2)
        {
            return Query(row, column, row2, column2).Length == 0;
        }

        /// <summary>The tables overlapping the block (withinOnly: only those holding all of it).</summary>
        public Table[] Query(int row, int column, int row2, int column2, bool withinOnly = false)
        {
            return Items.Where(t => withinOnly ? t.Reference.Contains(row, column, row2, column2) : t.Reference.IsIntersected(row, column, row2, column2)).ToArray();
        }

        /// <summary>The table holding the cell, or null.</summary>
        public Table Find(int row, int column)
        {
            return Items.FirstOrDefault(t => t.Reference.Contains(row, column));
        }

        /// <summary>
        /// Makes a table of the block; without headers a header row is inserted above it. The header row's values
        /// become the text their cells show (<see cref="CellRange.HeaderValue"/>), which names the columns.
        /// </summary>
        public Table Add(int row, int column, int row2, int column2, bool hasHeaders)
        {
            if (!IsAvailable(row, column, row2, column2))
            {
                throw new InvalidOperationException("A table cannot overlap another table.");
            }
            _sheet.CheckFormatEditable();
            var range = _sheet.Xl.Range(row + 1, column + 1, row2 + 1, column2 + 1);
            if (!hasHeaders)
            {
                // A header row is put above the data, which moves down one row.
                range.InsertRowsAbove(1);
                range = _sheet.Xl.Range(row + 1, column + 1, row2 + 2, column2 + 1);
            }
            ForgetRemoved();
            ShowAsText(range.FirstRow());
            var xl = range.CreateTable();
            // The columns are named now, from the header row (ClosedXML names them when first asked, which fails once the undo
            // of Convert to Range has hidden that row).
            xl.Resize(range);
            var table = new Table(_sheet, xl);
            _wrappers[xl] = table;
            // A new table takes the workbook's default table style.
            table.TableStyle = _sheet.Workbook?.DefaultTableStyle;
            return table;
        }

        /// <summary>
        /// Puts the values of a header row that will name a table's columns in as the text their cells show (formulas
        /// aside).
        /// </summary>
        internal static void ShowAsText(IXLRangeRow headers)
        {
            foreach (IXLCell cell in headers.CellsUsed(c => !c.HasFormula && !c.Value.IsText).ToList())
            {
                cell.Value = CellRange.HeaderValue(cell, cell.Value);
            }
        }

        /// <summary>
        /// ClosedXML keeps each table under the block it was made on, also once moved (the moves go through what it keeps), and
        /// hands it back for a table made there. One removed (undone, turned into a range or cut away) would come back under its
        /// old name, and renamed it removes the sheet's table now called so; moved since, it would name its columns after the row
        /// it now stands on, putting that row's values in there as text: it is forgotten. One still on the sheet that has moved
        /// would leave its place: it is kept under the block it stands on.
        /// </summary>
        private void ForgetRemoved()
        {
            BindingFlags flags = BindingFlags.Instance | BindingFlags.NonPublic;
            object ranges = _sheet.Xl.GetType().GetField("_rangeRepository", flags).GetValue(_sheet.Xl);
            var kept = (IDictionary)ranges.GetType().BaseType.BaseType.GetField("_storage", flags).GetValue(ranges);
            foreach (object key in kept.Keys.Cast<object>().ToList())
            {
                if (((WeakReference)kept[key]).Target is IXLTable table && !(_sheet.Xl.Tables.Any(t => t == table) && table.RangeAddress.Equals(key.GetType().GetProperty("RangeAddress").GetValue(key))))
                {
                    kept.Remove(key);
                    if (_sheet.Xl.Tables.Any(t => t == table))
                    {
                        kept[Activator.CreateInstance(key.GetType(), key.GetType().GetProperty("RangeType").GetValue(key), table.RangeAddress)] = new WeakReference(table);
                    }
                }
            }
        }

        /// <summary>
        /// Takes a table of another sheet onto the range here, the table itself kept (so what holds it, and the custom style it keeps, go along): ClosedXML
        /// can't move a table between sheets, so it is made again here under its name (which the workbook's tables share:
        /// it leaves its sheet first) with its options and built-in style; the columns' names and totals are the caller's
        /// to give.
        /// </summary>
        internal void Take(Table table, IXLRange range)
        {
            IXLTable from = table.Xl;
            ((Worksheet)table.Worksheet).Tables._wrappers.Remove(from);
            from.Worksheet.Tables.Remove(from.Name);
            ForgetRemoved();
            var xl = range.CreateTable(from.Name);
            // As ClosedXML's own copy of a table to another sheet (IXLTable.CopyTo) does, the totals row is shown over the range's
            // last row (showing it inserts a row, shifting the cells below; set again, it only lays the filter out).
            BindingFlags flags = BindingFlags.Instance | BindingFlags.NonPublic;
            xl.GetType().GetField("_showTotalsRow", flags).SetValue(xl, from.ShowTotalsRow);
            xl.ShowTotalsRow = from.ShowTotalsRow;
            xl.ShowRowStripes = from.ShowRowStripes;
            xl.ShowColumnStripes = from.ShowColumnStripes;
            xl.EmphasizeFirstColumn = from.EmphasizeFirstColumn;
            xl.EmphasizeLastColumn = from.EmphasizeLastColumn;
            xl.ShowAutoFilter = from.ShowAutoFilter;
            xl.Theme = from.Theme;
            table.MoveTo(_sheet, xl);
            _wrappers[xl] = table;
        }

        /// <summary>
        /// Has the table stand for the one made again where it was turned into a range (the undo of Convert to Range) or made before (the
        /// redo of Create), so the commands holding it for undo and redo (a toggle, resize, style or cut) change the table that is there.
        /// </summary>
        internal void Keep(Table table, Table made)
        {
            _wrappers[made.Xl] = table;
            table.MoveTo(_sheet, made.Xl);
        }

        internal void Remove(Table table)
        {
            _sheet.CheckFormatEditable();
            _wrappers.Remove(table.Xl);
            _sheet.Xl.Tables.Remove(table.Name);
        }

        public IEnumerator<ITable> GetEnumerator()
        {
            return Items.Cast<ITable>().GetEnumerator();
        }

        IEnumerator IEnumerable.GetEnumerator()
        {
            return GetEnumerator();
        }
    }
}
