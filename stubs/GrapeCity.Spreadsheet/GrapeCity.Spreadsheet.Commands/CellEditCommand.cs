// Stands in for the spreadsheet engine, which can't be had: only the members the parts use.
using System;
using System.Collections.Generic;
using ClosedXML.Excel;
using GrapeCity.Spreadsheet;

namespace GrapeCity.Spreadsheet.Commands
{
    /// <summary>
    /// Puts a value or a formula into one cell. Before it runs it keeps what the cell held (its
    /// formula, an array formula of the cell alone as one, or else its value, and its number format) and undo puts that back. On a protected sheet a locked cell
    /// is refused, and so are a formula ClosedXML can't parse or calculate and a value repeating another header of the cell's table; CustomData says why.
    /// </summary>
    public sealed partial class CellEditCommand : Command
    {
        private readonly int _row;
        private readonly int _column;
        private readonly object _value;
        private readonly bool _isFormula;
        private readonly bool _arrayFormula;
        private string _oldFormula;
        private bool _oldArrayFormula;
        private object _oldValue;
        private int _oldNumberFormatId;
        private string _oldNumberFormat;

        /// <summary>With isFormula the value is the formula text ("=..."); arrayFormula enters it as an array formula.</summary>
        public CellEditCommand(Worksheet worksheet, int row, int column, object value, bool isFormula, bool arrayFormula)
            : base(worksheet)
        {
            _row = row;
            _column = column;
            _value = value;
            _isFormula = isFormula;
            _arrayFormula = arrayFormula;
        }

        /// <summary>
        /// The built-in number format a typed value implies (a date's, a time's, a percentage's), which the
        /// cell takes with the value; 0 leaves the cell's format as it is.
        /// </summary>
        public int NumberFormatId { get; set; }

        protected override CommandResult CanExecuteCore()
        {
            try
            {
                Worksheet.CheckCellsEditable(_row, _column, _row, _column);
            }
            catch (InvalidOperationException e)
            {
                return new CommandResult(false, CommandActions.None, Worksheet, null) { CustomData = e.Message };
            }
            if (_isFormula)
            {
                // ClosedXML throws on a formula it can't parse (=SUM( ); such a formula is refused with its reason.
                try
                {
                    ClosedXML.Parser.FormulaConverter.ToR1C1(Convert.ToString(_value).Substring(1), _row + 1, _column + 1);
                }
                catch (ClosedXML.Parser.ParsingException)
                {
                    return new CommandResult(false, CommandActions.None, Worksheet, null) { CustomData = "The formula you typed contains an error." };
                }
                // ClosedXML can't calculate a range intersection, a 3D reference (a formula holding one keeps its last
                // result, which a typed one lacks) or a number past a double's range; tried on empty sheets of the
                // same names, such a formula is refused with its reason.
                try
                {
                    using (var blank = new XLWorkbook())
                    {
                        foreach (IXLWorksheet sheet in Worksheet.Xl.Workbook.Worksheets)
                        {
                            blank.AddWorksheet(sheet.Name);
                        }
                        blank.Worksheet(Worksheet.Xl.Name).Evaluate(Convert.ToString(_value).Substring(1), Worksheet.Xl.Cell(_row + 1, _column + 1).Address.ToString());
                    }
                }
                catch (Exception e) when (e is NotImplementedException || e is ArgumentException)
                {
                    return new CommandResult(false, CommandActions.None, Worksheet, null) { CustomData = "The workbook can't be calculated with this entry: " + e.Message };
                }
            }
            string refusal = _isFormula ? null : RepeatsHeader(Worksheet, new Dictionary<(int Row, int Column), object>
            {
                [(_row, _column)] = CellRange.HeaderValue(Worksheet.Xl.Cell(_row + 1, _column + 1), CellRange.ToCellValue(_value), NumberFormatId)
            });
            if (refusal != null)
            {
                return new CommandResult(false, CommandActions.None, Worksheet, null) { CustomData = refusal };
            }
            return base.CanExecuteCore();
        }

        /// <summary>
        /// Why values put into cells of the sheet (by row and column, each as the text a header cell takes it as; a formula's
        /// cell given none) can't go there, or
        /// null: a shown header cell of a table may not take the text another of its header cells holds then, in any
        /// case, nor the name ClosedXML keeps for another column that takes no name then. ClosedXML names the table's columns
        /// after the values put into the header cells (not after formulas) and refuses one repeating a name it keeps for
        /// another column; a blank or formula leaves the name as it was.
        /// </summary>
        internal static string RepeatsHeader(Worksheet sheet, IDictionary<(int Row, int Column), object> values)
        {
            foreach (var entry in values)
            {
                Table table = sheet.Tables.Find(entry.Key.Row, entry.Key.Column);
                string name = CellRange.ToCellValue(entry.Value).ToString();
                if (table == null || !table.ShowHeaders || table.Reference.Row != entry.Key.Row || name.Length == 0)
                {
                    continue;
                }
                foreach (IXLTableField field in table.Xl.Fields)
                {
                    int column = table.Reference.Column + field.Index;
                    string held = values.TryGetValue((entry.Key.Row, column), out object value) ? CellRange.ToCellValue(value).ToString() : sheet.Xl.Cell(entry.Key.Row + 1, column + 1).GetString();
                    if (column != entry.Key.Column && (string.Equals(held, name, StringComparison.CurrentCultureIgnoreCase) || (value == null || held.Length == 0) && string.Equals(field.Name, name, StringComparison.CurrentCultureIgnoreCase)))
                    {
                        return "Two header cells hold the same name.";
                    }
                }
            }
            return null;
        }

        protected override void SaveUndoStateCore()
        {
            IRange cell = Worksheet.Range(_row, _column, _row, _column);
            string formula = cell.Formula;
            _oldFormula = formula != null && formula.StartsWith("=", StringComparison.Ordinal) ? formula : null;
            _oldValue = _oldFormula == null ? cell.Value : null;
            // An array formula of this cell alone (Ctrl+Shift+Enter) comes back as one.
            IXLCell xlCell = Worksheet.Xl.Cell(_row + 1, _column + 1);
            _oldArrayFormula = xlCell.HasArrayFormula && xlCell.FormulaReference.NumberOfCells == 1;
            IXLNumberFormat format = Worksheet.Xl.Cell(_row + 1, _column + 1).Style.NumberFormat;
            _oldNumberFormatId = format.NumberFormatId;
            _oldNumberFormat = format.Format;
        }

        protected override void ExecuteCore(ref CommandResult commandResult, bool redo)
        {
            IRange cell = Worksheet.Range(_row, _column, _row, _column);
            try
            {
                if (_isFormula)
                {
                    string formula = Convert.ToString(_value);
                    if (_arrayFormula)
                    {
                        Worksheet.Xl.Range(_row + 1, _column + 1, _row + 1, _column + 1).FormulaArrayA1 = formula.TrimStart('=');
                        Worksheet.Workbook?.OnCellsChanged();
                    }
                    else
                    {
                        cell.Formula = formula;
                    }
                    Worksheet.CalculateEntered(_row, _column);
                }
                else
                {
                    // The format first: a header cell of a table takes the value as the text it then shows.
                    if (NumberFormatId != 0)
                    {
                        Worksheet.Xl.Cell(_row + 1, _column + 1).Style.NumberFormat.NumberFormatId = NumberFormatId;
                    }
                    cell.Value = _value;
                }
            }
            catch (Exception e) when (e is NotImplementedException || e is ArgumentException)
            {
                // ClosedXML can't calculate the workbook with it (a number past a double's range) and would
                // throw at every later change: its calculation is finished and the cell put back.
                Worksheet.Workbook?.FinishCalculation(new[] { Worksheet.Xl.Cell(_row + 1, _column + 1) });
                Undo();
                commandResult = new CommandResult(false, CommandActions.None, Worksheet, null) { CustomData = "The workbook can't be calculated with this entry: " + e.Message };
                return;
            }
            commandResult = new CommandResult(true, CommandActions.None, Worksheet, new[] { new Reference(_row, _column, _row, _column) }) { ActionCategory = UI.ActionCategory.Data | UI.ActionCategory.InvalidateFormula };
        }

        /// <summary>
        /// The value an edit puts into a column bound to data of the given type: numbers, TRUE/FALSE
        /// and dates are turned into that type (text read as typed by the workbook set's culture;
        /// a date column also takes a serial number), a text column takes the text as typed. A
        /// value that does not turn is given back as it was, for validation to refuse.
        /// </summary>
        public static object TryCorrectValueByColumnType(Worksheet worksheet, CalcEngine.CellValue value, Type columnType, string originalText, int numberFormatId)
        {
            object v = value.Value;
            if (columnType == null || v == null)
            {
                return v;
            }
            Type type = Nullable.GetUnderlyingType(columnType) ?? columnType;
            var culture = worksheet?.WorkbookSet?.Culture ?? System.Globalization.CultureInfo.CurrentCulture;
            if (type.IsInstanceOfType(v))
            {
                return v;
            }
            try
            {
                if (type == typeof(string))
                {
                    return originalText ?? Convert.ToString(v, culture);
                }
                if (type == typeof(DateTime))
                {
                    if (v is double)
                    {
                        return DateTime.FromOADate((double)v);
                    }
                    return DateTime.Parse(Convert.ToString(v, culture), culture);
                }
                if (type == typeof(bool) && v is string)
                {
                    return bool.Parse((string)v);
                }
                if (type.IsEnum)
                {
                    return v is string ? Enum.Parse(type, (string)v, true) : Enum.ToObject(type, Convert.ToInt64(v, culture));
                }
                if (v is DateTime && type != typeof(DateTime))
                {
                    v = ((DateTime)v).ToOADate();
                }
                return Convert.ChangeType(v, type, culture);
            }
            catch (Exception e) when (e is FormatException || e is InvalidCastException || e is OverflowException || e is ArgumentException)
            {
                return value.Value;
            }
        }

        public override CommandResult Undo(bool fireEvent = true)
        {
            IRange cell = Worksheet.Range(_row, _column, _row, _column);
            try
            {
                if (_oldFormula != null && _oldArrayFormula)
                {
                    Worksheet.Xl.Range(_row + 1, _column + 1, _row + 1, _column + 1).FormulaArrayA1 = _oldFormula.TrimStart('=');
                    Worksheet.Workbook?.OnCellsChanged();
                }
                else if (_oldFormula != null)
                {
                    cell.Formula = _oldFormula;
                }
                else
                {
                    cell.Value = _oldValue;
                }
            }
            catch (ArgumentException)
            {
                // ClosedXML threw at the workbook's recalculation (which holds a formula giving NaN at #NUM! itself):
                // the cell is back, and the calculation is finished.
                Worksheet.Workbook?.FinishCalculation(new IXLCell[0]);
            }
            // The number format comes back too: the one the edit gave, or the one ClosedXML gives a General cell taking a date.
            IXLNumberFormat format = Worksheet.Xl.Cell(_row + 1, _column + 1).Style.NumberFormat;
            if (format.NumberFormatId != _oldNumberFormatId || format.Format != _oldNumberFormat)
            {
                if (string.IsNullOrEmpty(_oldNumberFormat))
                {
                    format.NumberFormatId = _oldNumberFormatId;
                }
                else
                {
                    format.Format = _oldNumberFormat;
                }
            }
            return new CommandResult(true, CommandActions.Select, Worksheet, new[] { new Reference(_row, _column, _row, _column) });
        }
    }
}
