// Stands in for the spreadsheet engine, which cannot be had: only what the parts call.
using System;
using System.Linq;
using ClosedXML.Excel;

namespace GrapeCity.Spreadsheet
{
    /// <summary>
    /// A block of cells of one worksheet, read and written through its ClosedXML worksheet.
    /// Indexes are zero-based; ClosedXML's are one-based.
    /// </summary>
    internal sealed partial class CellRange : IRange
    {
        private readonly Worksheet _sheet;
        private readonly int _row;
        private readonly int _column;
        private readonly int _row2;
        private readonly int _column2;

        /// <summary>Rows or Columns of a range: indexing then steps by whole rows or columns.</summary>
        private enum Kind
        {
            Cells,
            Rows,
            Columns,
        }

        private Kind _kind;

        /// <summary>Set when the range has more than one block; the bounds are then the first block's.</summary>
        private Reference[] _areas;

        internal CellRange(Worksheet sheet, Reference[] areas)
            : this(sheet, Math.Max(0, areas[0].Row), Math.Max(0, areas[0].Column), areas[0].Row2 < 0 ? sheet.RowCount - 1 : areas[0].Row2, areas[0].Column2 < 0 ? sheet.ColumnCount - 1 : areas[0].Column2)
        {
            if (areas.Length > 1)
            {
                _areas = areas;
            }
        }

        /// <summary>Each block as a range of its own (whole rows or columns filled in).</summary>
        internal CellRange[] AreaRanges
        {
            get
            {
                if (_areas == null)
                {
                    return new[] { this };
                }
                var ranges = new CellRange[_areas.Length];
                for (int i = 0; i < _areas.Length; i++)
                {
                    ranges[i] = new CellRange(_sheet, new[] { _areas[i] });
                }
                return ranges;
            }
        }

        /// <summary>Runs a change on every block of a range with several; false for a plain range.</summary>
        private bool ForAreas(Action<CellRange> change)
        {
            if (_areas == null)
            {
                return false;
            }
            foreach (var area in AreaRanges)
            {
                change(area);
            }
            return true;
        }

        internal CellRange(Worksheet sheet, int row, int column, int row2, int column2)
        {
            _sheet = sheet;
            _row = Math.Min(row, row2);
            _column = Math.Min(column, column2);
            _row2 = Math.Max(row, row2);
            _column2 = Math.Max(column, column2);
        }

        /// <summary>
        /// A reference such as "B4:B10" or "C3", read relative to this block's first cell. Text
        /// that is no reference of the sheet is refused (ArgumentException), a row past its end or an
        /// end in row 0 (B2:A0) too, and so is one naming another sheet, or a defined name of another
        /// sheet's cells (ClosedXML reads past the sheet name).
        /// </summary>
        public IRange this[string reference]
        {
            get
            {
                IXLRangeAddress address;
                try
                {
                    address = _sheet.Xl.Range(reference).RangeAddress;
                }
                catch (OverflowException e)
                {
                    throw new ArgumentException("'" + reference + "' is not a reference of the sheet.", nameof(reference), e);
                }
                IXLRange named = _sheet.Xl.Workbook.Range(reference);
                if (!address.IsValid || (named != null ? named.Worksheet != _sheet.Xl : reference.IndexOf('!') >= 0))
                {
                    throw new ArgumentException("'" + reference + "' is not a reference of the sheet.", nameof(reference));
                }
                return this[address.FirstAddress.RowNumber - 1, address.FirstAddress.ColumnNumber - 1,
                    address.LastAddress.RowNumber - 1, address.LastAddress.ColumnNumber - 1];
            }
        }

        public IRange this[int index]
        {
            get
            {
                switch (_kind)
                {
                    case Kind.Rows:
                        return new CellRange(_sheet, _row + index, _column, _row + index, _column2) { _kind = Kind.Rows };
                    case Kind.Columns:
                        return new CellRange(_sheet, _row, _column + index, _row2, _column + index) { _kind = Kind.Columns };
                    default:
                        return this[index / ColumnCount, index % ColumnCount];
                }
            }
        }

        public IRange this[int row, int column]
        {
            get { return this[row, column, row, column]; }
        }

        public IRange this[int row, int column, int row2, int column2]
        {
            get { return new CellRange(_sheet, _row + row, _column + column, _row + row2, _column + column2); }
        }

        public IWorksheet Worksheet
        {
            get { return _sheet; }
        }

        public int Row
        {
            get { return _row; }
        }

        public int Column
        {
            get { return _column; }
        }

        public int Row2
        {
            get { return _row2; }
        }

        public int Column2
        {
            get { return _column2; }
        }

        public int RowCount
        {
            get { return _row2 - _row + 1; }
        }

        public int ColumnCount
        {
            get { return _column2 - _column + 1; }
        }

        private IXLCell First
        {
            get { return _sheet.Xl.Cell(_row + 1, _column + 1); }
        }

        internal IXLRange XlRange
        {
            get { return _sheet.Xl.Range(_row + 1, _column + 1, _row2 + 1, _column2 + 1); }
        }

        public object Value
        {
            get { return _sheet.GetValue(_row, _column); }
            set
            {
                if (ForAreas(a => a.Value = value))
                {
                    return;
                }
                _sheet.CheckCellsEditable(_row, _column, _row2, _column2);
                if (value is object[,] values)
                {
                    int rows = Math.Min(values.GetLength(0), RowCount);
                    int columns = Math.Min(values.GetLength(1), ColumnCount);
                    for (int r = 0; r < rows; r++)
                    {
                        for (int c = 0; c < columns; c++)
                        {
                            SetValue(_sheet.Xl.Cell(_row + r + 1, _column + c + 1), ToCellValue(values[r, c]));
                            if (IsKeptValue(values[r, c]))
                            {
                                _sheet.KeepValue(new Reference(_row + r, _column + c, _row + r, _column + c), values[r, c]);
                            }
                        }
                    }
                }
                else
                {
                    foreach (IXLCell cell in XlRange.Cells())
                    {
                        SetValue(cell, ToCellValue(value));
                    }
                    if (IsKeptValue(value))
                    {
                        _sheet.KeepValue(new Reference(_row, _column, _row2, _column2), value);
                    }
                }
                CellsChanged();
            }
        }

        public string Formula
        {
            get
            {
                var cell = First;
                return cell.HasFormula ? "=" + cell.FormulaA1 : cell.Value.ToString();
            }
            set
            {
                if (ForAreas(a => a.Formula = value))
                {
                    return;
                }
                _sheet.CheckCellsEditable(_row, _column, _row2, _column2);
                if (value != null && value.Length > 1 && value[0] == '=')
                {
                    XlRange.FormulaA1 = value.Substring(1);
                }
                else
                {
                    XlRange.Value = string.IsNullOrEmpty(value) ? Blank.Value : ParseInput(value);
                }
                CellsChanged();
            }
        }

        public string Text
        {
            get { return NumberFormatter.CellText(First); }
            set { Formula = value; }
        }

        public string NumberFormat
        {
            get
            {
                var format = First.Style.NumberFormat;
                return string.IsNullOrEmpty(format.Format) && format.NumberFormatId == 0 ? "General" : format.Format;
            }
            set { SetStyle(style => style.NumberFormat.Format = value == "General" ? string.Empty : value); }
        }

        public bool? Locked
        {
            set { SetStyle(style => style.Protection.Locked = value ?? true); }
        }

        public bool? MergeCells
        {
            get { return First.IsMerged(); }
        }

        public void Merge()
        {
            if (ForAreas(a => a.Merge()))
            {
                return;
            }
            _sheet.CheckFormatEditable();
            XlRange.Merge();
        }

        public void UnMerge()
        {
            if (ForAreas(a => a.UnMerge()))
            {
                return;
            }
            _sheet.CheckFormatEditable();
            // ClosedXML unmerges only a merged cell given exactly: every one the range meets is taken apart.
            foreach (IXLRange merged in _sheet.Xl.MergedRanges.Where(m => m.Intersects(XlRange)).ToList())
            {
                merged.Unmerge();
            }
        }

        public void ClearFormats()
        {
            if (ForAreas(a => a.ClearFormats()))
            {
                return;
            }
            _sheet.CheckFormatEditable();
            XlRange.Clear(XLClearOptions.AllFormats);
            ClearWholeStyle();
            _sheet.SetStyleName(new Reference(_row, _column, _row2, _column2), "Normal");
            _sheet.SetGradient(new Reference(_row, _column, _row2, _column2), null);
        }

        /// <summary>
        /// Whole columns, rows or the sheet give up their own style too (Clear Formats, Clear All); the
        /// other cleared cells that a styled sheet, column or row would still style get the normal one.
        /// </summary>
        internal void ClearWholeStyle()
        {
            IXLStyle normal = _sheet.Xl.Workbook.Style;
            if (AllRows && AllColumns)
            {
                _sheet.Xl.Style = normal;
            }
            else if (AllRows)
            {
                _sheet.Xl.Columns(_column + 1, _column2 + 1).Style = normal;
            }
            else if (AllColumns)
            {
                _sheet.Xl.Rows(_row + 1, _row2 + 1).Style = normal;
            }
            else if (!_sheet.Xl.Style.Equals(normal))
            {
                XlRange.Style = normal;
            }
            foreach (int n in _sheet.Xl.Columns().Where(c => c.ColumnNumber() > _column && c.ColumnNumber() <= _column2 + 1 && !c.Style.Equals(normal)).Select(c => c.ColumnNumber()).ToList())
            {
                _sheet.Xl.Range(_row + 1, n, _row2 + 1, n).Style = normal;
            }
            foreach (int n in _sheet.Xl.Rows().Where(r => r.RowNumber() > _row && r.RowNumber() <= _row2 + 1 && !r.Style.Equals(normal)).Select(r => r.RowNumber()).ToList())
            {
                _sheet.Xl.Range(n, _column + 1, n, _column2 + 1).Style = normal;
            }
        }

        public void Copy()
        {
            _sheet.WorkbookSet?.SetClipboard(_sheet, new Reference(_row, _column, _row2, _column2), false);
            PutTextOnClipboard();
        }

        public void Cut()
        {
            _sheet.CheckCellsEditable(_row, _column, _row2, _column2);
            _sheet.WorkbookSet?.SetClipboard(_sheet, new Reference(_row, _column, _row2, _column2), true);
            PutTextOnClipboard();
        }

        /// <summary>
        /// Puts the cells' text on the system clipboard for other programs, cells by tab and rows
        /// by line; a block past the sheet's used cells ends where they do.
        /// </summary>
        private void PutTextOnClipboard()
        {
            IRange used = _sheet.UsedRange;
            int row2 = Math.Max(_row, Math.Min(_row2, used.Row + used.RowCount - 1));
            int column2 = Math.Max(_column, Math.Min(_column2, used.Column + used.ColumnCount - 1));
            var text = new System.Text.StringBuilder();
            for (int r = _row; r <= row2; r++)
            {
                for (int c = _column; c <= column2; c++)
                {
                    if (c > _column)
                    {
                        text.Append('\t');
                    }
                    text.Append(_sheet.GetFormattedValue(r, c));
                }
                text.Append("\r\n");
            }
            try
            {
                System.Windows.Clipboard.SetText(text.ToString());
                if (_sheet.WorkbookSet != null)
                {
                    _sheet.WorkbookSet.ClipboardText = text.ToString();
                }
            }
            catch (System.Runtime.InteropServices.ExternalException)
            {
                // Another program holds the system clipboard: the copy stays within the workbooks.
            }
        }

        /// <summary>
        /// Copies what the options name of the clipboard block here, as one command; a cut block is
        /// cleared at its source by it, the formulas naming the block following it. With
        /// nothing copied in the workbooks, or other text put on the system clipboard since (by
        /// another program), the system clipboard's text is pasted, read as the new data row reads it.
        /// </summary>
        public void Paste(ManipulationOptions options = ManipulationOptions.All)
        {
            var set = _sheet.WorkbookSet;
            if (set == null)
            {
                throw new InvalidOperationException("Nothing has been copied.");
            }
            if (set.ClipboardSheet != null && set.ClipboardText != null)
            {
                string text = Commands.ClipboardPasteCommand.ReadText();
                if (text != null && text != set.ClipboardText)
                {
                    set.ClearClipboard();
                }
            }
            var source = set.ClipboardSheet;
            var block = set.ClipboardReference;
            bool cut = set.ClipboardIsCut;
            if (source == null)
            {
                source = Commands.ClipboardPasteCommand.LoadWorksheetFromClipboard_ReCheck(_sheet, out int row, out int column, out int rowCount, out int columnCount);
                if (source == null)
                {
                    throw new InvalidOperationException("Nothing has been copied.");
                }
                block = new Reference(row, column, row + rowCount - 1, column + columnCount - 1);
            }
            // A paste runs as a command, so it is drawn and can be undone; a refused one throws as the
            // other changes do. Text from the system clipboard brings no formats.
            var command = new Commands.RangeActionsCommand(source, block.Row, block.Column, block.RowCount, block.ColumnCount, _sheet, _row, _column,
                options, cut ? Commands.RangeActionsCommand.Actions.Cut : Commands.RangeActionsCommand.Actions.Copy, set.ClipboardSheet != null);
            var result = set.CommandManager.Execute(command, _sheet.Workbook);
            if (!result.Success)
            {
                throw new InvalidOperationException(result.CustomData as string);
            }
            if (cut)
            {
                set.ClearClipboard();
            }
        }

        public void Sort(SortField[] sortFields, bool hasHeaders, bool caseSensitive)
        {
            if (ForAreas(a => a.Sort(sortFields, hasHeaders, caseSensitive)))
            {
                return;
            }
            // A table's shown header and totals rows the block holds stay where they are, as they do in the table's own sort.
            Table table = _sheet.Tables.Find(_row, _column);
            int first = hasHeaders || (table != null && table.ShowHeaders && table.Range.Row == _row) ? _row + 1 : _row;
            int row2 = table != null && table.ShowTotals && table.Range.Row2 == _row2 ? _row2 - 1 : _row2;
            if (first > row2 || sortFields == null || sortFields.Length == 0)
            {
                return;
            }
            _sheet.CheckCellsEditable(first, _column, row2, _column2);
            // Only the used cells are sorted (ClosedXML takes minutes over whole rows), the blank rows and columns past them staying
            // as they are; the rows are told apart by their cells' values and position-free formulas, so the cell types and style
            // names kept beside the cells go with them.
            IRange used = _sheet.UsedRange;
            int last = Math.Min(row2, used.Row + used.RowCount - 1);
            int column2 = Math.Min(_column2, Math.Max(used.Column + used.ColumnCount - 1, sortFields.Max(f => f.Column)));
            if (last < first || column2 < _column)
            {
                return;
            }
            var range = _sheet.Xl.Range(first + 1, _column + 1, last + 1, column2 + 1);
            range.SortColumns.Clear();
            foreach (var field in sortFields)
            {
                if (field.Column >= _column && field.Column <= column2)
                {
                    range.SortColumns.Add(field.Column - _column + 1, field.Order == SortOrder.Descending ? XLSortOrder.Descending : XLSortOrder.Ascending, true, caseSensitive);
                }
            }
            // Cell by cell: a ClosedXML range a row, or their used cells, take far longer.
            string Key(int row) => string.Join("\t", Enumerable.Range(_column + 1, column2 - _column + 1).Select(n => _sheet.Xl.Cell(row + 1, n))
                .Where(c => !c.IsEmpty(XLCellsUsedOptions.AllContents)).Select(c => c.Address.ColumnNumber + (c.HasFormula ? "=" + c.FormulaR1C1 : ":" + c.Value)));
            var before = Enumerable.Range(first, last - first + 1).GroupBy(Key).ToDictionary(g => g.Key, g => new System.Collections.Generic.Queue<int>(g));
            range.Sort();
            var to = new System.Collections.Generic.Dictionary<int, int>();
            for (int row = first; row <= last; row++)
            {
                if (before.TryGetValue(Key(row), out var rows) && rows.Count > 0)
                {
                    to[rows.Dequeue()] = row;
                }
            }
            _sheet.MoveLines(new Reference(first, _column, last, column2), true, row => to.TryGetValue(row, out int moved) ? moved : row);
            CellsChanged();
        }

        /// <summary>Recalculates and tells the view that the range's cells changed (held back while the set updates).</summary>
        private void CellsChanged()
        {
            _sheet.Workbook?.OnCellsChanged();
            _sheet.WorkbookSet?.UIManager?.DataChanged(_sheet, _row, _column, _row2, _column2, UI.ActionCategory.Data);
        }

        public void AutoFilter()
        {
            _sheet.CheckFormatEditable();
            if (_sheet.Xl.AutoFilter.IsEnabled)
            {
                // Drops the criteria, so the rows they hid show again.
                _sheet.AutoFilter.ShowAllData();
                _sheet.Xl.AutoFilter.Clear();
                _sheet.Xl.AutoFilter.IsEnabled = false;
            }
            else
            {
                var range = RowCount == 1 && ColumnCount == 1 ? _sheet.Xl.Cell(_row + 1, _column + 1).CurrentRegion : XlRange;
                if (AllRows || AllColumns)
                {
                    // Whole columns (rows) are filtered only down to the last used row (column), so
                    // the empty rows below the data are not filtered and hidden.
                    var used = _sheet.Xl.RangeUsed();
                    int lastRow = AllRows ? Math.Max(_row + 1, used?.RangeAddress.LastAddress.RowNumber ?? 0) : _row2 + 1;
                    int lastColumn = AllColumns ? Math.Max(_column + 1, used?.RangeAddress.LastAddress.ColumnNumber ?? 0) : _column2 + 1;
                    range = _sheet.Xl.Range(_row + 1, _column + 1, lastRow, lastColumn);
                }
                range.SetAutoFilter();
            }
            // The filter buttons come or go.
            _sheet.WorkbookSet?.UIManager?.DataChanged(_sheet, -1, -1, -1, -1, UI.ActionCategory.InvalidateLayout);
        }

        /// <summary>Typed input: a number or TRUE/FALSE is kept as such, anything else as text.</summary>
        private XLCellValue ParseInput(string text)
        {
            var culture = _sheet.WorkbookSet?.Culture ?? System.Globalization.CultureInfo.CurrentCulture;
            if (double.TryParse(text, System.Globalization.NumberStyles.Float | System.Globalization.NumberStyles.AllowThousands, culture, out double number))
            {
                return number;
            }
            if (bool.TryParse(text, out bool flag))
            {
                return flag;
            }
            return text;
        }

        #region Formats
        internal IXLStyle FirstStyle
        {
            get { return First.Style; }
        }

        /// <summary>Changes the style of every cell; refused on a protected sheet.</summary>
        internal void SetStyle(Action<IXLStyle> change)
        {
            if (ForAreas(a => a.SetStyle(change)))
            {
                return;
            }
            _sheet.CheckFormatEditable();
            change(XlStyle);
        }

        /// <summary>True when the block runs over every row of the sheet (whole columns).</summary>
        internal bool AllRows
        {
            get { return _row == 0 && _row2 >= _sheet.RowCount - 1; }
        }

        /// <summary>True when the block runs over every column of the sheet (whole rows).</summary>
        internal bool AllColumns
        {
            get { return _column == 0 && _column2 >= _sheet.ColumnCount - 1; }
        }

        /// <summary>
        /// The block's style. Whole columns, whole rows or the whole sheet are styled as
        /// ClosedXML's columns, rows or sheet, which style the cells they have and those made
        /// later, where a range would make every cell of the block.
        /// </summary>
        internal IXLStyle XlStyle
        {
            get
            {
                if (AllRows && AllColumns)
                {
                    return _sheet.Xl.Style;
                }
                if (AllRows)
                {
                    return _sheet.Xl.Columns(_column + 1, _column2 + 1).Style;
                }
                return AllColumns ? _sheet.Xl.Rows(_row + 1, _row2 + 1).Style : XlRange.Style;
            }
        }

        public IFont Font
        {
            get { return new RangeFont(this); }
        }

        public IBorders Borders
        {
            get { return new RangeBorders(this); }
        }

        public IInterior Interior
        {
            get { return new RangeInterior(this); }
        }

        public HorizontalAlignment HorizontalAlignment
        {
            set { SetStyle(style => style.Alignment.Horizontal = XlStyles.ToXLHorizontalAlignment(value)); }
        }

        public VerticalAlignment VerticalAlignment
        {
            set { SetStyle(style => style.Alignment.Vertical = XlStyles.ToXLVerticalAlignment(value)); }
        }

        public bool WrapText
        {
            set { SetStyle(style => style.Alignment.WrapText = value); }
        }

        public bool ShrinkToFit
        {
            set { SetStyle(style => style.Alignment.ShrinkToFit = value); }
        }

        public int IndentLevel
        {
            get { return FirstStyle.Alignment.Indent; }
            set
            {
                // ClosedXML refuses an indent on cells centred, filled or justified: those are indented as left-aligned cells.
                SetStyle(style =>
                {
                    if (value > 0 && style.Alignment.Horizontal != XLAlignmentHorizontalValues.Right && style.Alignment.Horizontal != XLAlignmentHorizontalValues.Distributed)
                    {
                        style.Alignment.Horizontal = XLAlignmentHorizontalValues.Left;
                    }
                    style.Alignment.Indent = value;
                });
            }
        }

        public int Orientation
        {
            set { SetStyle(style => style.Alignment.TextRotation = value); }
        }

        public double RowHeight
        {
            set
            {
                _sheet.CheckFormatEditable();
                _sheet.LayoutManager.SetRowHeight(_row, _row2, (int)Math.Round(value));
            }
        }

        public double ColumnWidth
        {
            set
            {
                _sheet.CheckFormatEditable();
                _sheet.LayoutManager.SetColumnWidth(_column, _column2, (int)Math.Round(value));
            }
        }

        public ICellType CellType
        {
            get { return _sheet.GetCellType(_row, _column); }
            set
            {
                if (ForAreas(a => a.CellType = value))
                {
                    return;
                }
                _sheet.CheckFormatEditable();
                _sheet.SetCellType(new Reference(_row, _column, _row2, _column2), value);
                // The cells are drawn again by their new type.
                _sheet.WorkbookSet?.UIManager?.DataChanged(_sheet, _row, _column, _row2, _column2, UI.ActionCategory.Data);
            }
        }

        public IStyle Style
        {
            get { return _sheet.Workbook?.Styles[_sheet.GetStyleName(_row, _column)]; }
        }

        /// <summary>Gives the cells a named style's format and remembers the name.</summary>
        public void ApplyStyle(string styleName)
        {
            var style = _sheet.Workbook?.Styles[styleName] as Style;
            if (style == null)
            {
                throw new ArgumentException("No style is named '" + styleName + "'.", nameof(styleName));
            }
            SetStyle(xl => XlStyles.Apply(style.IncludedFormat(true), xl));
            foreach (var area in AreaRanges)
            {
                _sheet.SetStyleName(new Reference(area._row, area._column, area._row2, area._column2), style.Name);
            }
        }
        #endregion

        #region Shape
        public IRange Rows
        {
            get { return new CellRange(_sheet, _row, 0, _row2, _sheet.ColumnCount - 1) { _kind = Kind.Rows }; }
        }

        public IRange Columns
        {
            get { return new CellRange(_sheet, 0, _column, _sheet.RowCount - 1, _column2) { _kind = Kind.Columns }; }
        }

        public IFormatConditions FormatConditions
        {
            get { return new RangeFormatConditions(_sheet, AreaRanges.Select(a => new Reference(a._row, a._column, a._row2, a._column2)).ToArray()); }
        }

        public IAreas Areas
        {
            get { return new RangeAreas(AreaRanges); }
        }

        public IRange CurrentArray
        {
            get
            {
                var reference = _sheet.GetDynamicArrayRange(_row, _column, false, false);
                return reference.IsEmpty() ? null : new CellRange(_sheet, reference.Row, reference.Column, reference.Row2, reference.Column2);
            }
        }

        public string Address(bool rowAbsolute, bool columnAbsolute, GrapeCity.CalcEngine.ReferenceStyle referenceStyle, bool external, IRange relativeTo)
        {
            var relation = (rowAbsolute ? GrapeCity.CalcEngine.CellRelation.None : GrapeCity.CalcEngine.CellRelation.Row)
                | (columnAbsolute ? GrapeCity.CalcEngine.CellRelation.None : GrapeCity.CalcEngine.CellRelation.Column);
            string text;
            if (referenceStyle == GrapeCity.CalcEngine.ReferenceStyle.R1C1)
            {
                int baseRow = relativeTo?.Row ?? 0;
                int baseColumn = relativeTo?.Column ?? 0;
                var reference = new GrapeCity.CalcEngine.RangeReference(_row, _column, relation, _row2, _column2, relation)
                    .ToContextWithoutReorder(-baseRow, -baseColumn);
                text = GrapeCity.CalcEngine.FormulaEngine.ToR1C1(reference);
            }
            else
            {
                text = GrapeCity.CalcEngine.FormulaEngine.ToA1(new GrapeCity.CalcEngine.RangeReference(_row, _column, relation, _row2, _column2, relation));
            }
            if (external)
            {
                text = "'" + _sheet.Name.Replace("'", "''") + "'!" + text;
            }
            return text;
        }

        public ITable Table
        {
            get { return _sheet.Tables.Find(_row, _column); }
        }

        public ITable CreateTable(bool hasHeaders)
        {
            return _sheet.Tables.Add(_row, _column, _row2, _column2, hasHeaders);
        }

        public void Select()
        {
            var view = _sheet.View;
            view.ClearSelections(false);
            view.AddSelection(_row, _column, _row2, _column2, false);
            view.SetActiveCell(_row, _column, false, false);
        }
        #endregion

        internal static object ToObject(XLCellValue value)
        {
            switch (value.Type)
            {
                case XLDataType.Blank:
                    return null;
                case XLDataType.Boolean:
                    return value.GetBoolean();
                case XLDataType.Number:
                    return value.GetNumber();
                case XLDataType.Text:
                    return value.GetText();
                case XLDataType.DateTime:
                    return value.GetDateTime();
                case XLDataType.TimeSpan:
                    return value.GetTimeSpan();
                case XLDataType.Error:
                    return (object)GrapeCity.CalcEngine.CalcError.Parse(value.ToString()) ?? value.ToString();
                default:
                    return value.ToString();
            }
        }

        /// <summary>
        /// Whether the file can't hold the value (an image, a byte array): ToCellValue gives its
        /// text, and the sheet keeps the value itself while the workbook is open.
        /// </summary>
        private static bool IsKeptValue(object value)
        {
            return value != null && !(value is IConvertible || value is XLCellValue || value is GrapeCity.CalcEngine.CalcError || value is TimeSpan);
        }

        /// <summary>
        /// Puts a value into a cell. A blank (or empty text) put into a shown header cell of a table empties it as
        /// Delete does, its column keeping its name: ClosedXML names the column after a value put there, and throws
        /// on a second empty name. Any other value goes in there as the text the cell shows (<see cref="HeaderValue"/>),
        /// which names the column: ClosedXML would name it after the raw value (1/5/2024 12:00:00 AM). A value there
        /// repeating the name of another of its columns (in any case) goes in as that text followed by the lowest number
        /// from 2 that no other column is named, which names the column: ClosedXML throws on a repeated name, and a file
        /// whose header cells repeat a text can't be read back.
        /// </summary>
        internal static void SetValue(IXLCell cell, XLCellValue value)
        {
            IXLTable table = cell.Worksheet.Tables.FirstOrDefault(t => t.ShowHeaderRow && t.HeadersRow().Contains(cell));
            if ((value.IsBlank || value.IsText && value.GetText().Length == 0) && table != null)
            {
                cell.Clear(XLClearOptions.Contents);
            }
            else
            {
                if (table != null)
                {
                    value = HeaderValue(cell, value);
                }
                string name = value.ToString(System.Globalization.CultureInfo.CurrentCulture);
                for (int n = 2; table != null && table.Fields.Any(f => f.Index != cell.Address.ColumnNumber - table.RangeAddress.FirstAddress.ColumnNumber
                    && string.Equals(f.Name, value.ToString(System.Globalization.CultureInfo.CurrentCulture), StringComparison.CurrentCultureIgnoreCase)); n++)
                {
                    value = name + n;
                }
                cell.Value = value;
            }
        }

        /// <summary>
        /// What a table's header cell holds for a value: text as it is, any other value as the text the cell shows it as by
        /// its number format, in the current culture (ClosedXML's too); in a General cell a date or a time shows by the format
        /// ClosedXML gives a General cell taking one (m/d/yyyy, m/d/yyyy h:mm with a time of day, [h]:mm:ss). A number format
        /// id other than 0 is the built-in format an edit gives the cell with the value.
        /// </summary>
        internal static XLCellValue HeaderValue(IXLCell cell, XLCellValue value, int numberFormatId = 0)
        {
            if (value.IsBlank || value.IsText)
            {
                return value;
            }
            string code = numberFormatId != 0 ? XlStyles.BuiltInFormat(numberFormatId) : XlStyles.GetFormatCode(cell.Style.NumberFormat);
            if (code == "General" && (value.IsDateTime || value.IsTimeSpan))
            {
                code = XlStyles.BuiltInFormat(value.IsTimeSpan ? 46 : value.GetDateTime().TimeOfDay == TimeSpan.Zero ? 14 : 22);
            }
            return new NumberFormat(code).GetFormatter(System.Globalization.CultureInfo.CurrentCulture)
                .Format(ToObject(value), cell.Worksheet.Workbook.Use1904DateSystem ? FormatOptions.Date1904Mode : FormatOptions.None).Text;
        }

        internal static XLCellValue ToCellValue(object value)
        {
            switch (value)
            {
                case null:
                    return Blank.Value;
                case XLCellValue cellValue:
                    return cellValue;
                case GrapeCity.CalcEngine.CalcError error:
                    return error.ToXLError();
                case string text:
                    return text;
                case bool flag:
                    return flag;
                case DateTime date:
                    return date;
                case TimeSpan time:
                    return time;
                case IConvertible convertible when value is not char:
                    return convertible.ToDouble(System.Globalization.CultureInfo.InvariantCulture);
                default:
                    return value.ToString();
            }
        }

        public void Merge(bool across, bool replaceOverlapping, bool center)
        {
            if (ForAreas(a => a.Merge(across, replaceOverlapping, center)))
            {
                return;
            }
            _sheet.CheckFormatEditable();
            IXLRange range = XlRange;
            System.Collections.Generic.IEnumerable<IXLRange> blocks = across ? range.Rows().Select(r => r.AsRange()) : new[] { range };
            foreach (IXLRange block in blocks)
            {
                block.Merge(replaceOverlapping);
            }
            if (center)
            {
                range.Style.Alignment.Horizontal = XLAlignmentHorizontalValues.Center;
            }
        }
    }
}
