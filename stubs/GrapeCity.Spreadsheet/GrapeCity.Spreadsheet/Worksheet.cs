// Stands in for the spreadsheet engine, which cannot be had: only what the parts call.
using System;
using System.Collections.Generic;
using System.Linq;
using ClosedXML.Excel;

namespace GrapeCity.Spreadsheet
{
    /// <summary>
    /// A worksheet. Cells are kept in the ClosedXML worksheet it is bound to. When the sheet is
    /// protected, cells whose locked flag is set refuse changes; unlocked cells accept them.
    /// </summary>
    public partial class Worksheet : WorksheetBase, IWorksheet, ISheet
    {
        public const int MaxRowCount = 1048576;
        public const int MaxColumnCount = 16384;

        private readonly WorksheetType _type;
        private readonly Factory _factory;
        private string _name;
        private Workbook _workbook;
        private IXLWorksheet _xl;

        public Worksheet(string name, WorksheetType sheetType, Factory factory)
        {
            _name = name;
            _type = sheetType;
            _factory = factory;
            RowCount = MaxRowCount;
            ColumnCount = MaxColumnCount;
        }

        internal IXLWorksheet Xl
        {
            get { return _xl ?? (_xl = new XLWorkbook().AddWorksheet(string.IsNullOrEmpty(_name) ? "Sheet1" : _name)); }
        }

        internal void Attach(Workbook workbook, IXLWorksheet xl)
        {
            _workbook = workbook;
            _xl = xl;
            _name = xl.Name;
        }

        public string Name
        {
            get { return _name; }
            set
            {
                if (value == _name)
                {
                    return;
                }
                _workbook?.CheckStructureEditable();
                if (_xl != null)
                {
                    _xl.Name = value;
                    // ClosedXML renames the sheet in cell formulas and defined names only; the
                    // validation rules and conditional formats naming it are given the new name too (quoted text is left).
                    string renamed = "'" + value.Replace("'", "''") + "'!";
                    Func<string, string> rename = f => f == null ? null : System.Text.RegularExpressions.Regex.Replace(f, @"""(?:[^""]|"""")*""|'((?:[^']|'')+)'!|([\w.]+)!",
                        m => string.Equals(m.Groups[1].Success ? m.Groups[1].Value.Replace("''", "'") : m.Groups[2].Value, _name, StringComparison.OrdinalIgnoreCase) ? renamed : m.Value);
                    foreach (Worksheet sheet in _workbook?.Worksheets.Cast<Worksheet>() ?? new[] { this })
                    {
                        foreach (IXLDataValidation rule in sheet.Xl.DataValidations)
                        {
                            rule.MinValue = rename(rule.MinValue);
                            rule.MaxValue = rename(rule.MaxValue);
                        }
                        sheet.FormatConditionList.ForEach(c => (c.Formula1, c.Formula2) = (rename(c.Formula1), rename(c.Formula2)));
                    }
                }
                _name = value;
            }
        }

        public WorksheetType Type
        {
            get { return _type; }
        }

        public Factory Factory
        {
            get { return _factory; }
        }

        public virtual Workbook Workbook
        {
            get { return _workbook; }
        }

        IWorkbook IWorksheet.Workbook
        {
            get { return Workbook; }
        }

        IWorkbook ISheet.Workbook
        {
            get { return Workbook; }
        }

        public WorkbookSet WorkbookSet
        {
            get { return Workbook?.WorkbookSet; }
        }

        public int Index
        {
            get { return _workbook == null ? -1 : _workbook.Worksheets.IndexOf(this); }
        }

        public IRange Cells
        {
            get { return new CellRange(this, 0, 0, RowCount - 1, ColumnCount - 1); }
        }

        /// <summary>All rows; index it by row.</summary>
        public IRange Rows
        {
            get { return Cells.Rows; }
        }

        /// <summary>All columns; index it by column.</summary>
        public IRange Columns
        {
            get { return Cells.Columns; }
        }

        /// <summary>The block from the first to the last cell holding anything, or A1 on an empty sheet.</summary>
        public IRange UsedRange
        {
            get
            {
                var used = Xl.RangeUsed();
                if (used == null)
                {
                    return Range(0, 0, 0, 0);
                }
                var address = used.RangeAddress;
                return Range(address.FirstAddress.RowNumber - 1, address.FirstAddress.ColumnNumber - 1, address.LastAddress.RowNumber - 1, address.LastAddress.ColumnNumber - 1);
            }
        }

        public IRange Range(string reference)
        {
            return Cells[reference];
        }

        /// <summary>A range of several blocks (-1 bounds: whole rows or columns).</summary>
        public IRange Range(Reference[] references)
        {
            if (references == null || references.Length == 0)
            {
                throw new ArgumentException("No block was given.", nameof(references));
            }
            return new CellRange(this, references);
        }

        /// <summary>The block (-1 bounds: whole rows or columns).</summary>
        public IRange Range(Reference reference)
        {
            return Range(new[] { reference });
        }

        public IRange Range(int row, int column, int row2, int column2)
        {
            return new CellRange(this, row, column, row2, column2);
        }

        /// <summary>The value of a cell; a formula cell gives its result. A row outside the sheet (the new data row) holds none.</summary>
        public object GetValue(int row, int column)
        {
            if (row < 0 || row >= RowCount)
            {
                return null;
            }
            XLCellValue value = ValueOf(Xl.Cell(row + 1, column + 1));
            return KeptValue(row, column, value) ?? CellRange.ToObject(value);
        }

        #region Values the file can't hold
        // Values the file can't hold (an image, a byte array), kept as themselves while the
        // workbook is open; their cells hold their text, the last given last.
        private readonly List<(Reference Range, object Value)> _keptValues = new List<(Reference, object)>();

        /// <summary>Keeps the value for the block, whose cells have just been given its text.</summary>
        internal void KeepValue(Reference range, object value)
        {
            _keptValues.RemoveAll(entry => range.Contains(entry.Range));
            _keptValues.Add((range, value));
        }

        /// <summary>The value kept for a cell that still holds its text; null once the cell holds anything else.</summary>
        private object KeptValue(int row, int column, XLCellValue value)
        {
            for (int i = _keptValues.Count - 1; i >= 0; i--)
            {
                if (_keptValues[i].Range.Contains(row, column))
                {
                    object kept = _keptValues[i].Value;
                    return value.IsText && value.GetText() == kept.ToString() ? kept : null;
                }
            }
            return null;
        }
        #endregion

        /// <summary>
        /// A cell's value; ClosedXML evaluates a formula as it is read, so under manual calculation a
        /// formula cell gives its last calculated result instead, until the workbook or sheet is calculated.
        /// ClosedXML can't evaluate a formula while the workbook holds a circular reference, or one it can't
        /// calculate (a 3D reference, a range intersection, as a file made elsewhere may hold, or one giving NaN:
        /// a file's =A1^0.5 with A1 -4); it gives its last result then too.
        /// </summary>
        internal XLCellValue ValueOf(IXLCell cell)
        {
            try
            {
                return cell.HasFormula && WorkbookSet?.CalculationEngine.Calculation == Calculation.Manual ? cell.CachedValue : cell.Value;
            }
            catch (Exception e) when (e is InvalidOperationException || e is NotImplementedException || e is ArgumentException)
            {
                return cell.CachedValue;
            }
        }

        /// <summary>
        /// Under manual calculation, calculates a formula just entered in a cell, so it shows its
        /// result. ClosedXML brings every formula up to date when it evaluates one, so the others
        /// (array formulas aside) get their last calculated results back.
        /// </summary>
        internal void CalculateEntered(int row, int column)
        {
            if (WorkbookSet?.CalculationEngine.Calculation != Calculation.Manual)
            {
                return;
            }
            IXLCell entered = Xl.Cell(row + 1, column + 1);
            var others = Xl.Workbook.Worksheets
                .SelectMany(s => s.CellsUsed(c => c.HasFormula && !c.HasArrayFormula))
                .Where(c => c.Worksheet != Xl || c.Address.RowNumber != row + 1 || c.Address.ColumnNumber != column + 1)
                .ToDictionary(c => c, c => c.CachedValue);
            try
            {
                _ = entered.Value;
            }
            catch (Exception e) when (e is InvalidOperationException || e is NotImplementedException)
            {
                // A formula in a circular reference, or one ClosedXML can't calculate, has no result.
            }
            catch (ArgumentException)
            {
                // ClosedXML stopped at a formula giving NaN (this one, or one made so under manual calculation): this one is
                // calculated alone, and shows #NUM! when it gives NaN.
                string formula = entered.FormulaA1;
                XLCellValue value = XLError.NumberInvalid;
                try
                {
                    value = Xl.Evaluate(formula, entered.Address.ToString());
                }
                catch (ArgumentException)
                {
                }
                CellRange.SetValue(entered, value);
                entered.FormulaA1 = formula;
            }
            foreach (var other in others.Where(o => !o.Key.CachedValue.Equals(o.Value)))
            {
                string formula = other.Key.FormulaA1;
                CellRange.SetValue(other.Key, other.Value);
                other.Key.FormulaA1 = formula;
            }
        }

        #region Protection
        private string _password;

        public bool ProtectContents
        {
            get { return Xl.IsProtected; }
        }

        public void Protect(string password)
        {
            if (Xl.IsProtected)
            {
                // The protection is taken off with the password it was given; ClosedXML takes no
                // null password, and no password is the empty one.
                Xl.Unprotect(_password ?? string.Empty);
            }
            _password = string.IsNullOrEmpty(password) ? null : password;
            Xl.Protect(_password);
        }

        /// <summary>Throws when the sheet is protected and a cell of the block is locked.</summary>
        internal void CheckCellsEditable(int row, int column, int row2, int column2)
        {
            if (!Xl.IsProtected)
            {
                return;
            }
            var range = Xl.Range(row + 1, column + 1, row2 + 1, column2 + 1);
            // A large block is checked on its written cells and its corners; cells never written
            // carry the style of their row or column, which the corners show.
            long count = (long)(row2 - row + 1) * (column2 - column + 1);
            var cells = count <= 65536 ? range.Cells(false) : range.Cells(true);
            foreach (var cell in cells)
            {
                if (IsLocked(cell))
                {
                    throw Locked(cell.Address.ToStringRelative());
                }
            }
            if (count > 65536 && (IsLocked(row, column) || IsLocked(row2, column2)))
            {
                throw Locked(range.RangeAddress.ToStringRelative());
            }
        }

        private Exception Locked(string address)
        {
            return new InvalidOperationException("The cell " + address + " is locked on the protected sheet '" + _name + "'.");
        }

        /// <summary>Throws when the sheet is protected: formats cannot change then.</summary>
        internal void CheckFormatEditable()
        {
            if (Xl.IsProtected && !Xl.Protection.AllowedElements.HasFlag(XLSheetProtectionElements.FormatCells))
            {
                throw new InvalidOperationException("The sheet '" + _name + "' is protected.");
            }
        }

        internal bool IsLocked(int row, int column)
        {
            return IsLocked(Xl.Cell(row + 1, column + 1));
        }

        private static bool IsLocked(IXLCell cell)
        {
            return cell.Style.Protection.Locked;
        }

        #endregion

        #region View and layout
        private WorksheetView _view;
        private LayoutManager _layoutManager;
        private SubWorksheet _rowHeader;
        private SubWorksheet _columnHeader;
        private SubWorksheet _columnFooter;

        public WorksheetView View
        {
            get { return _view ?? (_view = new WorksheetView(this)); }
        }

        public LayoutManager LayoutManager
        {
            get { return _layoutManager ?? (_layoutManager = new LayoutManager(this)); }
        }

        /// <summary>The header column(s) left of the cells.</summary>
        public SubWorksheet RowHeader
        {
            get { return _rowHeader ?? (_rowHeader = new SubWorksheet(this, WorksheetSubType.RowHeader, RowCount, 1)); }
        }

        /// <summary>The header row(s) above the cells.</summary>
        public SubWorksheet ColumnHeader
        {
            get { return _columnHeader ?? (_columnHeader = new SubWorksheet(this, WorksheetSubType.ColumnHeader, 1, ColumnCount)); }
        }

        /// <summary>The footer row(s) below the cells; hidden until shown.</summary>
        public SubWorksheet ColumnFooter
        {
            get { return _columnFooter ?? (_columnFooter = new SubWorksheet(this, WorksheetSubType.ColumnFooter, 1, ColumnCount) { Visible = false }); }
        }

        public virtual WorksheetSubType SubType
        {
            get { return WorksheetSubType.None; }
        }

        /// <summary>True for this sheet and for its header and footer sheets.</summary>
        public bool Contains_ReCheck(Worksheet worksheet)
        {
            return worksheet == this || (worksheet is SubWorksheet sub && sub.Owner == this);
        }

        /// <summary>Host data attached to the sheet.</summary>
        public object Tag { get; set; }

        /// <summary>Sizes rows to their content: the height the styles give each cell's font (as the view measures it), or more where its content needs it.</summary>
        protected virtual bool AutoFitRow(int row, int row2, bool includeCustomSize, bool includeHidden = true)
        {
            bool changed = false;
            for (int r = row; r <= row2; r++)
            {
                var xlRow = Xl.Row(r + 1);
                if ((!includeHidden && xlRow.IsHidden) || (!includeCustomSize && xlRow.Height != Xl.RowHeight))
                {
                    continue;
                }
                int size = 0;
                foreach (var cell in xlRow.CellsUsed())
                {
                    var cfResult = CfExecutedResult.Empty;
                    cfResult.Format = GetStyleFormat(r, cell.Address.ColumnNumber - 1, true);
                    size = Math.Max(size, Workbook.Styles.GetAutoFitRowHeight(cfResult.Format.Font));
                    size = Math.Max(size, GetPreferredCellSize(r, cell.Address.ColumnNumber - 1, ref cfResult, CellRange.ToObject(cell.Value), LayoutManager.GetColumnWidth(cell.Address.ColumnNumber - 1), true));
                }
                if (size > 0)
                {
                    xlRow.Height = LayoutManager.PixelsToPoints(size);
                    changed = true;
                }
            }
            return changed;
        }

        /// <summary>Sizes columns to their content, measured with each cell's format.</summary>
        protected virtual bool AutoFitColumn(int column, int column2, bool includeCustomSize, bool includeHidden = true)
        {
            bool changed = false;
            for (int c = column; c <= column2; c++)
            {
                var xlColumn = Xl.Column(c + 1);
                if (!includeHidden && xlColumn.IsHidden)
                {
                    continue;
                }
                int size = 0;
                foreach (var cell in xlColumn.CellsUsed())
                {
                    var cfResult = CfExecutedResult.Empty;
                    cfResult.Format = GetStyleFormat(cell.Address.RowNumber - 1, c, true);
                    size = Math.Max(size, GetPreferredCellSize(cell.Address.RowNumber - 1, c, ref cfResult, CellRange.ToObject(cell.Value), LayoutManager.GetRowHeight(cell.Address.RowNumber - 1), false));
                }
                if (size > 0)
                {
                    xlColumn.Width = LayoutManager.PixelsToCharacters(size);
                    changed = true;
                }
            }
            return changed;
        }

        /// <summary>
        /// The pixel size a cell's content needs (its height when preferHeight, else its width);
        /// the base measures text at 7 pixels a character and 20 pixels a line.
        /// </summary>
        protected virtual int GetPreferredCellSize(int row, int column, ref CfExecutedResult cfResult, object cellValue, double fixedSize, bool preferHeight)
        {
            var text = NumberFormatter.CellText(Xl.Cell(row + 1, column + 1));
            if (string.IsNullOrEmpty(text))
            {
                return 0;
            }
            var lines = text.Split('\n');
            return preferHeight ? lines.Length * LayoutManager.GetRowHeight(-1) : lines.Max(l => l.Length) * 7 + 10;
        }
        #endregion

        #region Cell content
        /// <summary>True when the cell holds neither a value nor a formula.</summary>
        public bool IsEmpty(int row, int column)
        {
            var cell = Xl.Cell(row + 1, column + 1);
            return !cell.HasFormula && cell.Value.IsBlank;
        }

        /// <summary>The formula of a cell, or null.</summary>
        public GrapeCity.CalcEngine.Expression GetExpression(int row, int column)
        {
            var cell = Xl.Cell(row + 1, column + 1);
            return cell.HasFormula ? new GrapeCity.CalcEngine.Expression(cell.FormulaA1, row, column) : null;
        }

        /// <summary>The formula of a cell, or null; isSpilled tells whether the cell only shows part of another cell's array result.</summary>
        public GrapeCity.CalcEngine.Expression GetExpression2(int row, int column, out bool isSpilled)
        {
            var cell = Xl.Cell(row + 1, column + 1);
            isSpilled = cell.HasArrayFormula && cell.FormulaReference != null
                && (cell.FormulaReference.FirstAddress.RowNumber != row + 1 || cell.FormulaReference.FirstAddress.ColumnNumber != column + 1);
            return cell.HasFormula ? new GrapeCity.CalcEngine.Expression(cell.FormulaA1, row, column) : null;
        }

        /// <summary>The cell's value as its number format shows it.</summary>
        public string GetFormattedValue(int row, int column)
        {
            return NumberFormatter.CellText(Xl.Cell(row + 1, column + 1));
        }

        /// <summary>The cell's number format (a built-in one by its code) and cell type.</summary>
        public NumberFormat GetNumberFormat(int row, int column)
        {
            return new NumberFormat(XlStyles.GetFormatCode(new CellRange(this, row, column, row, column).FirstStyle.NumberFormat)) { CellType = GetCellType(row, column) };
        }

        /// <summary>The block an array formula at the cell fills, or Empty.</summary>
        public Reference GetDynamicArrayRange(int row, int column, bool direct, bool includeSpill)
        {
            var cell = Xl.Cell(row + 1, column + 1);
            if (!cell.HasArrayFormula || cell.FormulaReference == null)
            {
                return Reference.Empty;
            }
            var address = cell.FormulaReference;
            return new Reference(address.FirstAddress.RowNumber - 1, address.FirstAddress.ColumnNumber - 1, address.LastAddress.RowNumber - 1, address.LastAddress.ColumnNumber - 1);
        }

        /// <summary>
        /// Where a jump (Ctrl+arrow) down the column from row stops: from a filled cell (filled)
        /// whose neighbour is filled too, the last cell of that filled run; otherwise the next
        /// filled cell; -1 when there is none.
        /// </summary>
        public int NextNonEmptyRowInColumn(int column, int row, bool filled)
        {
            return JumpStop(Xl.Column(column + 1).CellsUsed(c => c.Address.RowNumber - 1 > row && Holds(c, true)).Select(c => c.Address.RowNumber - 1).OrderBy(r => r), row, 1, filled);
        }

        public int PreviousNonEmptyRowInColumn(int column, int row, bool filled)
        {
            return JumpStop(Xl.Column(column + 1).CellsUsed(c => c.Address.RowNumber - 1 < row && Holds(c, true)).Select(c => c.Address.RowNumber - 1).OrderByDescending(r => r), row, -1, filled);
        }

        /// <summary>As <see cref="NextNonEmptyRowInColumn"/> along a row; -1 for a row outside the sheet (the new data row).</summary>
        public int NextNonEmptyColumnInRow(int row, int column, bool filled)
        {
            if (row < 0 || row >= RowCount)
            {
                return -1;
            }
            return JumpStop(Xl.Row(row + 1).CellsUsed(c => c.Address.ColumnNumber - 1 > column && Holds(c, true)).Select(c => c.Address.ColumnNumber - 1).OrderBy(c => c), column, 1, filled);
        }

        public int PreviousNonEmptyColumnInRow(int row, int column, bool filled, bool includeHidden)
        {
            if (row < 0 || row >= RowCount)
            {
                return -1;
            }
            return JumpStop(Xl.Row(row + 1).CellsUsed(c => c.Address.ColumnNumber - 1 < column && Holds(c, true)
                && (includeHidden || !Xl.Column(c.Address.ColumnNumber).IsHidden)).Select(c => c.Address.ColumnNumber - 1).OrderByDescending(c => c), column, -1, filled);
        }

        /// <summary>
        /// The stop of a jump over the filled indexes met from start (in the order met, step apart
        /// when adjacent): the end of the run next to a filled start, or else the first one met.
        /// </summary>
        private static int JumpStop(IEnumerable<int> filledIndexes, int start, int step, bool filled)
        {
            int last = -1;
            foreach (int index in filledIndexes)
            {
                if (!filled || index != (last < 0 ? start : last) + step)
                {
                    return last < 0 ? index : last;
                }
                last = index;
            }
            return last;
        }

        private static bool Holds(IXLCell cell, bool notBlank)
        {
            if (cell.HasFormula)
            {
                return !notBlank || !(cell.Value.IsText && cell.Value.GetText().Length == 0);
            }
            return !cell.Value.IsBlank && (!notBlank || !(cell.Value.IsText && cell.Value.GetText().Length == 0));
        }

        /// <summary>
        /// Copies a block (contents and formats, as options say) to another place, in this sheet
        /// or another.
        /// </summary>
        public void Copy(int fromRow, int fromColumn, int toRow, int toColumn, int rowCount, int columnCount, ManipulationOptions options, Worksheet destination = null)
        {
            destination = destination ?? this;
            destination.CheckCellsEditable(toRow, toColumn, toRow + rowCount - 1, toColumn + columnCount - 1);
            for (int r = 0; r < rowCount; r++)
            {
                for (int c = 0; c < columnCount; c++)
                {
                    var source = Xl.Cell(fromRow + r + 1, fromColumn + c + 1);
                    var target = destination.Xl.Cell(toRow + r + 1, toColumn + c + 1);
                    if ((options & (ManipulationOptions.Value | ManipulationOptions.Formulas)) != 0)
                    {
                        if (source.HasFormula && (options & ManipulationOptions.Formulas) != 0)
                        {
                            target.FormulaA1 = source.FormulaA1;
                        }
                        else
                        {
                            target.Value = source.Value;
                        }
                    }
                    if ((options & ManipulationOptions.Formatting) != 0)
                    {
                        target.Style = source.Style;
                    }
                    if ((options & ManipulationOptions.CellType) != 0)
                    {
                        var cellType = GetCellType(fromRow + r, fromColumn + c);
                        if (cellType != null)
                        {
                            destination.SetCellType(new Reference(toRow + r, toColumn + c, toRow + r, toColumn + c), cellType);
                        }
                    }
                }
            }
            destination.Workbook?.OnCellsChanged();
        }

        /// <summary>Recalculates the sheet's formulas; those of the other sheets are left as they are.</summary>
        public void Calculate()
        {
            var formulas = Xl.CellsUsed(c => c.HasFormula).ToDictionary(c => c, c => c.CachedValue);
            try
            {
                Xl.RecalculateAllFormulas();
                if (formulas.Keys.Any(c => c.NeedsRecalculation))
                {
                    // A new chain, as at Calculate Now.
                    Xl.Workbook.AddWorksheet().Delete();
                    Xl.RecalculateAllFormulas();
                }
            }
            catch (InvalidOperationException)
            {
                // ClosedXML stops at a circular reference; the formulas before it keep their results.
            }
            catch (Exception e) when (e is NotImplementedException || e is ArgumentException)
            {
                // A formula it can't calculate (a 3D reference, a range intersection) is held as its last result, and one
                // giving NaN (a file's =A1^0.5 with A1 -4) as #NUM!, as after input.
                _workbook?.CalculateHolding(formulas, Xl);
            }
            WorkbookSet?.UIManager?.DataChanged(this, -1, -1, -1, -1, UI.ActionCategory.Data);
        }

        /// <summary>
        /// Inserts empty rows before row, moving the rows below (and their formulas' references) down;
        /// the sheet's row count grows by them, up to the sheet's last row.
        /// </summary>
        public void InsertRows(int row, int count)
        {
            if (Xl.IsProtected && !Xl.Protection.AllowedElements.HasFlag(XLSheetProtectionElements.InsertRows))
            {
                throw new InvalidOperationException("Rows cannot be inserted on the protected sheet '" + _name + "'.");
            }
            if (row < 0 || count <= 0)
            {
                return;
            }
            if (row == 0)
            {
                Xl.Row(1).InsertRowsAbove(count);
            }
            else
            {
                Xl.Row(row).InsertRowsBelow(count);
            }
            RowCount = Math.Min(RowCount + count, MaxRowCount);
            _workbook?.OnCellsChanged();
        }

        /// <summary>True when an array formula covers any cell of the block.</summary>
        public bool ContainsArrayFormula(Reference reference)
        {
            var range = Xl.Range(Math.Max(0, reference.Row) + 1, Math.Max(0, reference.Column) + 1,
                (reference.Row2 < 0 ? RowCount - 1 : reference.Row2) + 1, (reference.Column2 < 0 ? ColumnCount - 1 : reference.Column2) + 1);
            return range.CellsUsed(c => c.HasArrayFormula).Any();
        }

        /// <summary>
        /// The format of a cell; its number format carries the cell's type either way, as
        /// GetNumberFormat's does (the designer's Cell Type buttons read it with includeCellType false).
        /// </summary>
        public StyleFormat GetStyleFormat(int row, int column, bool includeCellType)
        {
            var format = XlStyles.ToStyleFormat(Xl.Cell(row + 1, column + 1).Style);
            if (GetGradient(row, column) != null)
            {
                format.Fill = new Fill(GetGradient(row, column));
            }
            format.StyleName = GetStyleName(row, column);
            format.NumberFormat = new NumberFormat(format.NumberFormat.FormatCode) { CellType = GetCellType(row, column) };
            return format;
        }

        /// <summary>
        /// Copies worksheets (cells, formats, merges, sizes, charts and selection) into a workbook,
        /// inserting them from position index on; a name already there gets " (2)", " (3)", ... added.
        /// </summary>
        public static void Copy(int index, Workbook target, Worksheet[] worksheets)
        {
            target.CheckStructureEditable();
            for (int i = 0; i < worksheets.Length; i++)
            {
                var source = worksheets[i];
                var name = source.Name;
                for (int n = 2; target.Worksheets[name] != null; n++)
                {
                    name = source.Name + " (" + n + ")";
                }
                var copy = target.Worksheets.Attach(source.Xl.CopyTo(target.Xl, name));
                target.Worksheets.Move(copy, Math.Min(index + i, target.Worksheets.Count - 1));
                copy.RowCount = source.RowCount;
                copy.ColumnCount = source.ColumnCount;
                copy.CopyChartsAndSelection(source);
            }
        }

        /// <summary>Makes the sheet the active one.</summary>
        public void Select()
        {
            Activate();
        }

        /// <summary>Removes the sheet from its workbook.</summary>
        public void Delete(bool force = false)
        {
            _workbook?.Worksheets.Remove(this);
        }
        #endregion

        private AutoFilter _autoFilter;

        /// <summary>The sheet's filter, or null when it has none.</summary>
        public AutoFilter AutoFilter
        {
            get
            {
                if (!Xl.AutoFilter.IsEnabled)
                {
                    return null;
                }
                return _autoFilter ?? (_autoFilter = new AutoFilter(this));
            }
        }

        private Outline _outline;

        /// <summary>The row outline; its summary settings cover columns too.</summary>
        public Outline Outline
        {
            get { return _outline ?? (_outline = new Outline(this)); }
        }

        private Outline _columnOutline;

        /// <summary>The column outline; its summary settings are the row outline's.</summary>
        public Outline ColumnOutline
        {
            get { return _columnOutline ?? (_columnOutline = new Outline(this, true)); }
        }

        private Tables _tables;

        public Tables Tables
        {
            get { return _tables ?? (_tables = new Tables(this)); }
        }

        ITables IWorksheet.Tables
        {
            get { return Tables; }
        }

        #region Cell types and named styles
        private readonly System.Collections.Generic.List<(Reference Range, ICellType CellType)> _cellTypes = new System.Collections.Generic.List<(Reference, ICellType)>();
        private readonly System.Collections.Generic.List<(Reference Range, string Name)> _styleNames = new System.Collections.Generic.List<(Reference, string)>();

        /// <summary>The cell type last given to a block holding the cell, or null.</summary>
        internal ICellType GetCellType(int row, int column)
        {
            for (int i = _cellTypes.Count - 1; i >= 0; i--)
            {
                if (_cellTypes[i].Range.Contains(row, column))
                {
                    return _cellTypes[i].CellType;
                }
            }
            return null;
        }

        internal void SetCellType(Reference range, ICellType cellType)
        {
            _cellTypes.RemoveAll(entry => range.Contains(entry.Range));
            _cellTypes.Add((range, cellType));
        }

        /// <summary>A copy of the cell types given so far, for RestoreCellTypes.</summary>
        internal System.Collections.Generic.List<(Reference Range, ICellType CellType)> CopyCellTypes()
        {
            return new System.Collections.Generic.List<(Reference, ICellType)>(_cellTypes);
        }

        /// <summary>Gives the cells of the area the cell types a copy held for them; the cells outside it keep theirs.</summary>
        internal void RestoreCellTypes(Reference area, System.Collections.Generic.List<(Reference Range, ICellType CellType)> cellTypes)
        {
            if (_cellTypes.Exists(entry => entry.Range.IsIntersected(area)))
            {
                SetCellType(area, null);
            }
            foreach (var entry in cellTypes)
            {
                if (entry.Range.IsIntersected(area))
                {
                    SetCellType(entry.Range.IntersectWith(ref area), entry.CellType);
                }
            }
        }

        /// <summary>
        /// Gives the cell types and style names of the block's rows (columns) to the lines the given one takes each to, as a move
        /// of rows (columns) takes their cells; all are read before any is written.
        /// </summary>
        internal void MoveLines(Reference block, bool isRow, Func<int, int> to)
        {
            var cellTypes = CopyCellTypes();
            var styleNames = CopyStyleNames();
            if (cellTypes.Exists(entry => entry.Range.IsIntersected(block)))
            {
                SetCellType(block, null);
            }
            // Each line's parts, by the line they go to, in the order the lines and then their entries were read.
            IEnumerable<List<(Reference Range, T Value)>> Lines<T>(List<(Reference Range, T Value)> entries)
            {
                var parts = new List<(int To, int From, int Entry, Reference Range, T Value)>();
                for (int k = 0; k < entries.Count; k++)
                {
                    if (!entries[k].Range.IsIntersected(block))
                    {
                        continue;
                    }
                    Reference part = entries[k].Range.IntersectWith(ref block);
                    for (int i = isRow ? part.Row : part.Column; i <= (isRow ? part.Row2 : part.Column2); i++)
                    {
                        int moved = to(i);
                        parts.Add((moved, i, k, isRow ? new Reference(moved, part.Column, moved, part.Column2) : new Reference(part.Row, moved, part.Row2, moved), entries[k].Value));
                    }
                }
                return parts.OrderBy(p => p.To).ThenBy(p => p.From).ThenBy(p => p.Entry).GroupBy(p => p.To).Select(g => g.Select(p => (p.Range, p.Value)).ToList());
            }
            SetCellTypes(Lines(cellTypes));
            SetStyleNames(block, Lines(styleNames));
        }

        /// <summary>
        /// Gives cells cell types as SetCellType would part after part, the blocks' parts given block by block (the blocks lie
        /// apart), each cut where a later one of its block lies over it and adjacent parts of a type joined; the cells with no
        /// type are left out, as they are to have none already.
        /// </summary>
        internal void SetCellTypes(IEnumerable<List<(Reference Range, ICellType CellType)>> blocks)
        {
            foreach (var (range, cellType) in Join(blocks.Select(parts =>
            {
                var types = new List<(Reference Range, ICellType CellType)>();
                parts.ForEach(p => NameStyle(types, p.Range, p.CellType));
                return types;
            })))
            {
                SetCellType(range, cellType);
            }
        }

        /// <summary>
        /// Names the styles of the area's cells as SetStyleName would part after part, the area's names taken first and the
        /// blocks' parts given block by block (the blocks lie apart in the area), adjacent parts of a name joined.
        /// </summary>
        internal void SetStyleNames(Reference area, IEnumerable<List<(Reference Range, string Name)>> blocks)
        {
            SetStyleName(area, "Normal");
            _styleNames.Remove((area, "Normal"));
            _styleNames.AddRange(Join(blocks.Select(parts =>
            {
                var names = new List<(Reference Range, string Name)>();
                parts.ForEach(p => NameStyle(names, p.Range, p.Name));
                return names;
            })));
        }

        /// <summary>
        /// The blocks' parts (lying apart), block after block, each joined to one before it just above (left of) it with the
        /// same value and columns (rows), short of the sheet's last row and column (ReapplyStyle tells blocks reaching them
        /// apart); a null one is left out.
        /// </summary>
        private List<(Reference Range, T Value)> Join<T>(IEnumerable<List<(Reference Range, T Value)>> blocks)
        {
            var joined = new List<(Reference Range, T Value)>();
            // Where a part joins an entry: (true, the row below it, its columns) or (false, the column right of it, its rows).
            var ends = new Dictionary<(bool, int, int, int), int>();
            foreach (var parts in blocks)
            {
                for (int i = 0; i < parts.Count; i++)
                {
                    var (r, value) = parts[i];
                    if (value == null)
                    {
                        continue;
                    }
                    bool Joins(int k) => Equals(joined[k].Value, value) && (joined[k].Range.Row2 + 1 == r.Row && joined[k].Range.Column == r.Column && joined[k].Range.Column2 == r.Column2
                        || joined[k].Range.Column2 + 1 == r.Column && joined[k].Range.Row == r.Row && joined[k].Range.Row2 == r.Row2);
                    if (r.Row2 < RowCount - 1 && r.Column2 < ColumnCount - 1
                        && (ends.TryGetValue((true, r.Row, r.Column, r.Column2), out int at) && Joins(at) || ends.TryGetValue((false, r.Column, r.Row, r.Row2), out at) && Joins(at)))
                    {
                        r = joined[at].Range.Union(r.Row, r.Column, r.Row2, r.Column2);
                        joined[at] = (r, value);
                    }
                    else
                    {
                        at = joined.Count;
                        joined.Add((r, value));
                    }
                    ends[(true, r.Row2 + 1, r.Column, r.Column2)] = at;
                    ends[(false, r.Column2 + 1, r.Row, r.Row2)] = at;
                }
            }
            return joined;
        }

        /// <summary>The named style last applied to a block holding the cell; "Normal" when none was.</summary>
        internal string GetStyleName(int row, int column)
        {
            for (int i = _styleNames.Count - 1; i >= 0; i--)
            {
                if (_styleNames[i].Range.Contains(row, column))
                {
                    return _styleNames[i].Name;
                }
            }
            return "Normal";
        }

        /// <summary>
        /// Gives the cells that use a named style its (changed) format again. A block of styled whole columns (rows) running
        /// from above the middle of the sheet down to its last row (from left of the middle to its last column) gives it to
        /// the columns' (rows') style, which its cells and those made later take; the cells above (left of) it keep theirs.
        /// </summary>
        internal void ReapplyStyle(Style style)
        {
            foreach (var entry in _styleNames)
            {
                if (entry.Name == style.Name)
                {
                    var r = entry.Range;
                    bool down = r.Row > 0 && r.Row < RowCount / 2 && r.Row2 >= RowCount - 1
                        && Xl.Columns().Count(c => c.ColumnNumber() > r.Column && c.ColumnNumber() <= r.Column2 + 1 && !c.Style.Equals(Xl.Style)) > r.Column2 - r.Column;
                    bool right = !down && r.Column > 0 && r.Column < ColumnCount / 2 && r.Column2 >= ColumnCount - 1
                        && Xl.Rows().Count(x => x.RowNumber() > r.Row && x.RowNumber() <= r.Row2 + 1 && !x.Style.Equals(Xl.Style)) > r.Row2 - r.Row;
                    var kept = down || right ? Xl.Range(down ? 1 : r.Row + 1, right ? 1 : r.Column + 1, down ? r.Row : r.Row2 + 1, right ? r.Column : r.Column2 + 1).Cells().ToList() : new List<IXLCell>();
                    IXLWorksheet held = kept.Count > 0 ? new XLWorkbook().AddWorksheet() : null;
                    for (int i = 0; i < kept.Count; i++)
                    {
                        held.Cell(i + 1, 1).Style = kept[i].Style;
                    }
                    XlStyles.Apply(style.IncludedFormat(false), new CellRange(this, down ? 0 : r.Row, right ? 0 : r.Column, r.Row2, r.Column2).XlStyle);
                    for (int i = 0; i < kept.Count; i++)
                    {
                        kept[i].Style = held.Cell(i + 1, 1).Style;
                    }
                }
            }
        }

        /// <summary>A copy of the named styles applied so far, for RestoreStyleNames.</summary>
        internal System.Collections.Generic.List<(Reference Range, string Name)> CopyStyleNames()
        {
            return new System.Collections.Generic.List<(Reference, string)>(_styleNames);
        }

        internal void RestoreStyleNames(System.Collections.Generic.List<(Reference Range, string Name)> styleNames)
        {
            _styleNames.Clear();
            _styleNames.AddRange(styleNames);
        }

        /// <summary>
        /// Names the style of a block; a block named before keeps the name only for its cells outside it, so a changed
        /// style (ReapplyStyle) reaches only the cells still using it.
        /// </summary>
        internal void SetStyleName(Reference range, string name)
        {
            NameStyle(_styleNames, range, name);
        }

        private static void NameStyle<T>(List<(Reference Range, T Name)> styleNames, Reference range, T name)
        {
            foreach (var (r, old) in styleNames.Where(entry => entry.Range.IsIntersected(range)).ToList())
            {
                styleNames.Remove((r, old));
                int top = Math.Max(r.Row, range.Row), bottom = Math.Min(r.Row2, range.Row2);
                foreach (Reference rest in new[] { new Reference(r.Row, r.Column, range.Row - 1, r.Column2), new Reference(range.Row2 + 1, r.Column, r.Row2, r.Column2),
                    new Reference(top, r.Column, bottom, range.Column - 1), new Reference(top, range.Column2 + 1, bottom, r.Column2) }.Where(b => b.Row <= b.Row2 && b.Column <= b.Column2))
                {
                    styleNames.Add((rest, old));
                }
            }
            styleNames.Add((range, name));
        }
        #endregion

        #region Selection
        /// <summary>The first selection range.</summary>
        public IRange Selection
        {
            get
            {
                var view = View;
                if (view.SelectionCount == 0)
                {
                    return ActiveCell;
                }
                var r = view.GetSelection(0);
                return Range(Math.Max(0, r.Row), Math.Max(0, r.Column), r.Row2 < 0 ? RowCount - 1 : r.Row2, r.Column2 < 0 ? ColumnCount - 1 : r.Column2);
            }
        }

        public IRange ActiveCell
        {
            get
            {
                View.GetActiveCell(out int row, out int column);
                return Range(row, column, row, column);
            }
        }
        #endregion

        /// <summary>
        /// Makes this the workbook's active sheet; the view is told before (it may refuse) and
        /// after, so it shows the sheet.
        /// </summary>
        public void Activate()
        {
            if (_workbook == null || _workbook.ActiveSheet == this)
            {
                return;
            }
            var ui = WorkbookSet?.UIManager;
            if (ui != null && !ui.ActivatingSheet(this))
            {
                return;
            }
            _workbook.ActiveSheet = this;
            ui?.SheetActivated(this);
        }
    }
}
