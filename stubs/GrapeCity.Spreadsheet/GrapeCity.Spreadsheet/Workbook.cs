// Stands in for the spreadsheet engine, which cannot be had: only what the parts call.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;
using ClosedXML.Excel;
using GrapeCity.Spreadsheet.IO;
using GrapeCity.Spreadsheet.IO.Exchangeable;
using GrapeCity.Spreadsheet.IO.OpenXml;

namespace GrapeCity.Spreadsheet
{
    /// <summary>
    /// A workbook. Its cells, styles and protection live in a ClosedXML workbook, which reads and
    /// writes the .xlsx package and evaluates the formulas.
    /// </summary>
    public partial class Workbook : IWorkbook, IExtensibleObject<Workbook>
    {
        private readonly WorkbookSet _workbookSet;
        private readonly Worksheets _worksheets;
        private bool _circular;
        private readonly Styles _styles;
        private XLWorkbook _xl;
        private Worksheet _activeSheet;
        private WorkbookLocks _locks;
        private string _lockPassword;

        public Workbook(WorkbookSet workbookSet, bool legacyMode)
        {
            _workbookSet = workbookSet;
            _worksheets = new Worksheets(this);
            _xl = new XLWorkbook();
            _styles = workbookSet.Factory.CreateStyles(this);
        }

        internal XLWorkbook Xl
        {
            get { return _xl; }
        }

        public string Name { get; set; }

        /// <summary>The path the workbook was opened from, if any.</summary>
        public string FullName { get; set; }

        public WorkbookSet WorkbookSet
        {
            get { return _workbookSet; }
        }

        public Styles Styles
        {
            get { return _styles; }
        }

        public Worksheets Worksheets
        {
            get { return _worksheets; }
        }

        IWorksheets IWorkbook.Worksheets
        {
            get { return _worksheets; }
        }

        public Worksheet ActiveSheet
        {
            get { return _activeSheet; }
            set
            {
                if (value != null && value.Workbook != this)
                {
                    throw new ArgumentException("The worksheet does not belong to this workbook.");
                }
                _activeSheet = value;
                if (value != null)
                {
                    value.Xl.SetTabActive();
                }
            }
        }

        IWorksheet IWorkbook.ActiveSheet
        {
            get { return _activeSheet; }
        }

        public WorkbookLocks Locks
        {
            get { return _locks; }
        }

        public ProtectionMode Protection
        {
            get { return (ProtectionMode)(int)_locks; }
        }

        /// <summary>True while sheets cannot be added, removed, renamed or moved.</summary>
        public bool ProtectStructure
        {
            get { return (_locks & WorkbookLocks.Structure) != 0; }
        }

        public Names Names
        {
            get { return new Names(this); }
        }

        public void Protect(WorkbookLocks locks, string password)
        {
            _locks = locks;
            _lockPassword = string.IsNullOrEmpty(password) ? null : password;
            if ((locks & WorkbookLocks.Structure) != 0)
            {
                _xl.Protect(_lockPassword);
            }
        }

        public bool Unprotect(string password)
        {
            if (_lockPassword != null && _lockPassword != password)
            {
                return false;
            }
            if ((_locks & WorkbookLocks.Structure) != 0)
            {
                if (_lockPassword == null && _xl.IsPasswordProtected)
                {
                    // Opened from a file: only ClosedXML knows the password, as a hash, and it
                    // throws on a missing or wrong one, which leaves the structure protected.
                    try
                    {
                        _xl.Unprotect(password ?? string.Empty);
                    }
                    catch (Exception e) when (e is InvalidOperationException || e is ArgumentException)
                    {
                        return false;
                    }
                }
                else
                {
                    // ClosedXML takes no null password; no password is the empty one.
                    _xl.Unprotect(_lockPassword ?? string.Empty);
                }
            }
            _locks = WorkbookLocks.None;
            _lockPassword = null;
            return true;
        }

        internal void CheckStructureEditable()
        {
            if ((_locks & WorkbookLocks.Structure) != 0)
            {
                throw new InvalidOperationException("The workbook structure is protected.");
            }
        }

        /// <summary>Recalculates every formula of the workbook, and the view shows the results.</summary>
        public void Calculate()
        {
            var formulas = _xl.Worksheets.SelectMany(s => s.CellsUsed(c => c.HasFormula)).ToDictionary(c => c, c => c.CachedValue);
            try
            {
                _xl.RecalculateAllFormulas();
                if (formulas.Keys.Any(c => c.NeedsRecalculation))
                {
                    // ClosedXML goes on from where a read stopped it (at a formula giving NaN, read by one entered under manual
                    // calculation), leaving that formula: a sheet added and deleted gives it a new chain.
                    _xl.AddWorksheet().Delete();
                    _xl.RecalculateAllFormulas();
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
                CalculateHolding(formulas);
            }
            _workbookSet?.UIManager?.DataChanged(_activeSheet, -1, -1, -1, -1, UI.ActionCategory.Data);
        }

        #region Settings
        private GrapeCity.Core.Theme _theme = new GrapeCity.Core.Theme();
        private readonly int[] _palette = (int[])Color.Palette.Clone();
        private TableStyles _tableStyles;
        private ITableStyle _defaultTableStyle;
        private ExtensionCollection<Workbook> _extensions;
        private GrapeCity.CalcEngine.FormulaEngine _formulaEngine;

        public GrapeCity.Core.Theme Theme
        {
            get { return _theme; }
            set { _theme = value ?? new GrapeCity.Core.Theme(); }
        }

        /// <summary>Takes over a copy of another theme.</summary>
        public void ApplyTheme(GrapeCity.Core.Theme theme)
        {
            Theme = theme?.Clone();
        }

        internal int[] Palette
        {
            get { return _palette; }
        }

        public IColorPalette Colors
        {
            get { return new ColorPalette(_palette); }
            set
            {
                for (int i = 0; i < _palette.Length && value != null && i < value.Count; i++)
                {
                    _palette[i] = value[i].ToArgb() & 0xFFFFFF;
                }
            }
        }

        public TableStyles TableStyles
        {
            get { return _tableStyles ?? (_tableStyles = new TableStyles()); }
        }

        /// <summary>The style a new table takes: Medium 2 unless another is set and still listed (not deleted since).</summary>
        public ITableStyle DefaultTableStyle
        {
            get { return TableStyles.Contains(_defaultTableStyle) ? _defaultTableStyle : TableStyles["TableStyleMedium2"]; }
            set { _defaultTableStyle = value; }
        }

        public WorkbookFeatures Features { get; } = new WorkbookFeatures();

        public WorkbookFeatures CompatibleFeatures { get; } = new WorkbookFeatures();

        /// <summary>Dates count from 1904 instead of 1900.</summary>
        public bool Date1904
        {
            get { return _xl.Use1904DateSystem; }
            set { _xl.Use1904DateSystem = value; }
        }

        /// <summary>How values are formatted for display and editing in this workbook.</summary>
        public FormatOptions FormatOptions
        {
            get { return Date1904 ? FormatOptions.Date1904Mode : FormatOptions.None; }
        }

        public bool ShowHorizontalScroll { get; set; } = true;

        public bool ShowVerticalScroll { get; set; } = true;

        public bool ShowSheetTabs { get; set; } = true;

        /// <summary>Share of the bottom bar the sheet tabs take (0..1).</summary>
        public double SheetTabRatio { get; set; } = 0.6;

        /// <summary>Index of the first sheet tab shown.</summary>
        public int FirstSheet { get; set; }

        public UpdateLinks UpdateLinks { get; set; }

        public bool SaveLinkValues { get; set; } = true;

        public DocumentProperties BuiltinDocumentProperties
        {
            get { return new DocumentProperties(_xl.Properties); }
            set { value?.CopyTo(_xl.Properties); }
        }

        public Worksheets Sheets
        {
            get { return _worksheets; }
        }

        /// <summary>The blocks cut or copied to the clipboard, or null.</summary>
        public WorksheetReference[] CopyingRanges { get; set; }

        public GrapeCity.CalcEngine.FormulaEngine FormulaEngine
        {
            get { return _formulaEngine ?? (_formulaEngine = new GrapeCity.CalcEngine.FormulaEngine(this)); }
        }

        ExtensionCollection<Workbook> IExtensibleObject<Workbook>.Extensions
        {
            get { return _extensions ?? (_extensions = new ExtensionCollection<Workbook>(this)); }
        }

        /// <summary>
        /// True when the text can name a table or range: it starts with a letter, underscore or
        /// backslash, holds no spaces or operators, and reads as no cell reference.
        /// </summary>
        public static bool IsValidName(string name, IWorksheet sheet, GrapeCity.CalcEngine.ReferenceStyle referenceStyle)
        {
            if (string.IsNullOrEmpty(name) || name.Length > 255)
            {
                return false;
            }
            if (!(char.IsLetter(name[0]) || name[0] == '_' || name[0] == '\\'))
            {
                return false;
            }
            foreach (char c in name)
            {
                if (!(char.IsLetterOrDigit(c) || c == '_' || c == '.' || c == '\\'))
                {
                    return false;
                }
            }
            if (name.Length == 1 && "cCrR".IndexOf(name[0]) >= 0)
            {
                return false;
            }
            var a1 = System.Text.RegularExpressions.Regex.IsMatch(name, "^[A-Za-z]{1,3}[0-9]+$");
            var r1c1 = System.Text.RegularExpressions.Regex.IsMatch(name, "^[Rr][0-9]*([Cc][0-9]*)?$|^[Cc][0-9]*$");
            return !a1 && !r1c1;
        }
        #endregion

        /// <summary>
        /// After input, formulas follow it unless calculation is manual; the view redraws each
        /// formula whose result changed, and is told when a circular reference is made or removed
        /// (ClosedXML stops recalculating at one).
        /// </summary>
        internal void OnCellsChanged()
        {
            if (_workbookSet.CalculationEngine.Calculation != Calculation.Manual)
            {
                var formulas = _xl.Worksheets.SelectMany(s => s.CellsUsed(c => c.HasFormula)).ToDictionary(c => c, c => c.CachedValue);
                bool circular = false;
                try
                {
                    try
                    {
                        _xl.RecalculateAllFormulas();
                    }
                    catch (InvalidOperationException e) when (e.Data.Contains("Chain"))
                    {
                        // The formula it stopped at is gone: see below.
                    }
                    if (formulas.Keys.Any(c => c.NeedsRecalculation))
                    {
                        // ClosedXML goes on from where a read stopped it (at a formula giving NaN, in a circular reference), leaving the
                        // formulas before, or throws once that formula is gone: a sheet added and deleted gives it a new chain.
                        _xl.AddWorksheet().Delete();
                        _xl.RecalculateAllFormulas();
                    }
                }
                catch (InvalidOperationException)
                {
                    circular = true;
                }
                catch (Exception e) when (e is NotImplementedException || e is ArgumentException)
                {
                    // A formula ClosedXML can't calculate (a 3D reference, a range intersection) keeps its last result, and one
                    // giving NaN shows #NUM!, held as that while the formulas after it calculate.
                    circular = CalculateHolding(formulas);
                }
                var ui = _workbookSet.UIManager;
                if (ui == null)
                {
                    return;
                }
                if (circular != _circular)
                {
                    _circular = circular;
                    ui.CircularChanged(circular);
                }
                foreach (Worksheet sheet in _worksheets.Cast<Worksheet>())
                {
                    // One this round left to calculate (a held formula, given back, and those reading it) is drawn again too: read
                    // then, it gives its result.
                    foreach (IXLCell cell in formulas.Keys.Where(c => c.Worksheet == sheet.Xl && (!c.CachedValue.Equals(formulas[c]) || c.NeedsRecalculation)))
                    {
                        ui.FormulaResultChanged(sheet, cell.Address.RowNumber - 1, cell.Address.ColumnNumber - 1);
                    }
                }
            }
        }

        /// <summary>
        /// ClosedXML stops calculating at a formula it throws on and stays there, and throws at every later
        /// recalculation once that formula is taken away: the given cells, that one among them, take a plain value's
        /// formula, which puts them back in its chain, and the workbook (or the one sheet given) is recalculated once, which finishes that round.
        /// </summary>
        internal void FinishCalculation(IEnumerable<IXLCell> cells, IXLWorksheet only = null)
        {
            foreach (IXLCell cell in cells.Where(c => c.HasFormula && !c.HasArrayFormula).ToList())
            {
                cell.FormulaA1 = "0";
            }
            try
            {
                Recalculate(only);
            }
            catch (Exception e) when (e is InvalidOperationException || e is NotImplementedException || e is ArgumentException)
            {
                // A circular reference, or another formula ClosedXML can't calculate, ends the round as before.
            }
        }

        /// <summary>
        /// Recalculates with the formulas ClosedXML can't calculate (tried on empty sheets of the same names) held as
        /// their last results (formulas, by cell), and those giving NaN as #NUM!, so the formulas after them in the workbook (or the one sheet given) calculate; true at a circular reference.
        /// </summary>
        internal bool CalculateHolding(Dictionary<IXLCell, XLCellValue> formulas, IXLWorksheet only = null)
        {
            var held = new Dictionary<IXLCell, string>();
            var arrays = new Dictionary<IXLRange, string>();
            using (var blank = new XLWorkbook())
            {
                foreach (IXLWorksheet sheet in _xl.Worksheets)
                {
                    blank.AddWorksheet(sheet.Name);
                }
                foreach (IXLCell cell in formulas.Keys.Where(c => !c.HasArrayFormula))
                {
                    try
                    {
                        blank.Worksheet(cell.Worksheet.Name).Evaluate(cell.FormulaA1, cell.Address.ToString());
                    }
                    catch (NotImplementedException)
                    {
                        held[cell] = cell.FormulaA1;
                    }
                    catch (ArgumentException)
                    {
                        // On empty cells it may give NaN or infinity, which tells nothing of the workbook's values.
                    }
                }
            }
            FinishCalculation(held.Keys, only);
            foreach (var cell in held)
            {
                CellRange.SetValue(cell.Key, formulas[cell.Key]);
            }
            bool circular = false;
            try
            {
                while (true)
                {
                    try
                    {
                        Recalculate(only);
                        // ClosedXML goes on from after a formula giving NaN that it had stopped at, leaving that one to calculate.
                        if (!formulas.Keys.Any(c => c.NeedsRecalculation && c.Worksheet == (only ?? c.Worksheet)))
                        {
                            break;
                        }
                    }
                    catch (ArgumentException)
                    {
                    }
                    // ClosedXML stopped at a formula giving NaN or infinity (=A1^0.5 with A1 -4), what it reads calculated:
                    // the formulas it had left are held at their last results and each tried on those values; one giving
                    // NaN is held at #NUM!, as a spreadsheet shows it, the others take their formulas back. An array formula
                    // (Ctrl+Shift+Enter) giving NaN is held cell by cell as a plain one, and given back as an array after.
                    foreach (IXLCell cell in formulas.Keys.Where(c => c.NeedsRecalculation && c.HasArrayFormula).ToList().Where(c => c.HasArrayFormula))
                    {
                        try
                        {
                            cell.Worksheet.Evaluate(cell.FormulaA1, cell.Address.ToString());
                        }
                        catch (ArgumentException)
                        {
                            IXLRange range = cell.Worksheet.Range(cell.FormulaReference);
                            arrays[range] = cell.FormulaA1;
                            range.FormulaA1 = arrays[range];
                        }
                    }
                    var waiting = formulas.Keys.Where(c => c.NeedsRecalculation && !c.HasArrayFormula && !held.ContainsKey(c)).ToDictionary(c => c, c => c.FormulaA1);
                    FinishCalculation(waiting.Keys, only);
                    foreach (var cell in waiting)
                    {
                        CellRange.SetValue(cell.Key, formulas[cell.Key]);
                    }
                    foreach (var cell in waiting)
                    {
                        try
                        {
                            cell.Key.Worksheet.Evaluate(cell.Value, cell.Key.Address.ToString());
                            cell.Key.FormulaA1 = cell.Value;
                        }
                        catch (ArgumentException)
                        {
                            CellRange.SetValue(cell.Key, XLError.NumberInvalid);
                            held[cell.Key] = cell.Value;
                        }
                    }
                    if (!waiting.Keys.Any(held.ContainsKey))
                    {
                        break;
                    }
                }
            }
            catch (InvalidOperationException)
            {
                circular = true;
            }
            catch (NotImplementedException)
            {
                // One more that the empty sheets calculate stops it as before.
            }
            finally
            {
                // Also when a value refused (NaN) throws out of it: the held formulas are given back.
                foreach (var cell in held)
                {
                    cell.Key.FormulaA1 = cell.Value;
                }
                foreach (var array in arrays)
                {
                    array.Key.FormulaArrayA1 = array.Value;
                }
            }
            return circular;
        }

        /// <summary>Recalculates the workbook, or the one sheet given.</summary>
        private void Recalculate(IXLWorksheet only)
        {
            if (only == null)
            {
                _xl.RecalculateAllFormulas();
            }
            else
            {
                only.RecalculateAllFormulas();
            }
        }

        /// <summary>
        /// ClosedXML files the cells a formula reads under the sheet the formula names, and throws when it
        /// takes away (overwrites, clears, shifts) a formula naming, itself or through a defined name, a sheet it
        /// never had (a typed =Nope!A1, or a formula an undo puts back naming a sheet renamed since). A sheet of each such name, added and
        /// deleted again, leaves it that place; the formula still reads #REF!. The deletion turns the defined
        /// names naming such a sheet into #REF!, so they are given back what they named.
        /// </summary>
        internal void KeepFormulaSheets()
        {
            var defined = _xl.DefinedNames.Concat(_xl.Worksheets.SelectMany(s => s.DefinedNames)).ToDictionary(d => d, d => d.RefersTo);
            var names = _xl.Worksheets.SelectMany(s => s.CellsUsed(c => c.HasFormula)).Select(c => c.FormulaA1).Concat(defined.Values)
                .SelectMany(f => System.Text.RegularExpressions.Regex.Matches(f, @"'((?:[^']|'')+)'!|([\w.]+)!"))
                .Select(m => m.Groups[1].Success ? m.Groups[1].Value.Replace("''", "'") : m.Groups[2].Value)
                .Where(n => !_xl.Worksheets.Contains(n)).Distinct(StringComparer.OrdinalIgnoreCase).ToList();
            foreach (string name in names)
            {
                try
                {
                    _xl.AddWorksheet(name).Delete();
                }
                catch (ArgumentException)
                {
                    // No sheet can have that name, so the text names no sheet.
                }
            }
            foreach (var d in defined.Where(d => d.Key.RefersTo != d.Value))
            {
                d.Key.RefersTo = d.Value;
            }
        }

        public bool SaveAs(Stream stream, FileFormat fileFormat, Encoding encoding = null, ExportContext exportContext = null)
        {
            if (fileFormat == FileFormat.Csv)
            {
                WriteCsv(stream, encoding ?? Encoding.UTF8);
                return true;
            }
            var sheets = _worksheets.Cast<Worksheet>().ToList();
            exportContext = exportContext ?? new ExportContext(this, null);
            var exported = new System.Collections.Generic.List<(IXLCell Cell, XLCellValue Value, string Formula)>();
            try
            {
                sheets.ForEach(XlConditionalFormats.Write);
                sheets.ForEach(AutoFilter.Write);
                // A print area ClosedXML lost would be written as #REF!, which no reader opens.
                sheets.Where(w => w.Xl.PageSetup.PrintAreas.Any(a => !a.RangeAddress.IsValid)).ToList().ForEach(w => w.PageSetup.PrintArea = w.PageSetup.PrintArea);
                Export(exportContext, exported);
                // The host's extensions and cell types go into a part of their own, added to the
                // package ClosedXML wrote. ClosedXML reads that package again when it next saves,
                // so it stays open.
                var package = new MemoryStream();
                // The set's calculation mode is kept in the file.
                _xl.CalculateMode = _workbookSet.CalculationEngine.Calculation == Calculation.Manual ? XLCalculateMode.Manual : XLCalculateMode.Auto;
                _xl.SaveAs(package, new SaveOptions { EvaluateFormulasBeforeSaving = true });
                // The package keeps the type of the one it was copied from; it is given the one asked for.
                using (var document = DocumentFormat.OpenXml.Packaging.SpreadsheetDocument.Open(package, true))
                {
                    document.ChangeDocumentType(fileFormat == FileFormat.OpenXmlMacroEnabled
                        ? DocumentFormat.OpenXml.SpreadsheetDocumentType.MacroEnabledWorkbook
                        : DocumentFormat.OpenXml.SpreadsheetDocumentType.Workbook);
                    // ClosedXML marks a sheet fitted to pages (a page count given) only where the
                    // package it reads again has no such mark yet: it leaves the mark on a sheet no
                    // longer fitted, which a reader fits to one page, and leaves an emptied mark on
                    // one fitted again, which then opens unfitted.
                    foreach (DocumentFormat.OpenXml.Spreadsheet.Sheet s in document.WorkbookPart.Workbook.Sheets)
                    {
                        var part = document.WorkbookPart.GetPartById(s.Id) as DocumentFormat.OpenXml.Packaging.WorksheetPart;
                        var fit = part?.Worksheet.SheetProperties?.PageSetupProperties;
                        Worksheet sheet = sheets.FirstOrDefault(w => w.Name == s.Name);
                        if (fit != null && sheet != null)
                        {
                            fit.FitToPage = sheet.Xl.PageSetup.PagesWide > 0 || sheet.Xl.PageSetup.PagesTall > 0 ? true : null;
                        }
                        // ClosedXML writes each pane frozen; a split window, whose pane sizes it
                        // doesn't keep, is left out rather than opening again as frozen panes.
                        if (part != null && sheet != null && sheet.View.Split)
                        {
                            part.Worksheet.Descendants<DocumentFormat.OpenXml.Spreadsheet.Pane>().ToList().ForEach(pane => pane.Remove());
                        }
                        // ClosedXML writes no result for a formula it can't calculate (held at its last result, as a 3D
                        // reference is, or in a circular reference), nor for one it can't because of one: each gets the result it shows.
                        var shown = sheet?.Xl.CellsUsed(c => c.NeedsRecalculation && !c.CachedValue.IsBlank).ToDictionary(c => c.Address.ToString(), c => c.CachedValue);
                        if (part != null && shown?.Count > 0)
                        {
                            foreach (var c in part.Worksheet.Descendants<DocumentFormat.OpenXml.Spreadsheet.Cell>().Where(c => shown.ContainsKey(c.CellReference)))
                            {
                                XLCellValue value = shown[c.CellReference];
                                c.CellValue = new DocumentFormat.OpenXml.Spreadsheet.CellValue(value.IsUnifiedNumber ? value.GetUnifiedNumber().ToString(System.Globalization.CultureInfo.InvariantCulture)
                                    : value.IsBoolean ? (value.GetBoolean() ? "1" : "0") : value.ToString(System.Globalization.CultureInfo.InvariantCulture));
                                c.DataType = value.IsBoolean ? DocumentFormat.OpenXml.Spreadsheet.CellValues.Boolean : value.IsText ? DocumentFormat.OpenXml.Spreadsheet.CellValues.String
                                    : value.IsError ? DocumentFormat.OpenXml.Spreadsheet.CellValues.Error : null;
                            }
                        }
                    }
                }
                ExtensionPart.Write(this, package, exportContext);
                package.Position = 0;
                package.CopyTo(stream);
                Workbooks.Saved(stream, this);
            }
            finally
            {
                sheets.ForEach(XlConditionalFormats.Clear);
                sheets.ForEach(AutoFilter.Clear);
                foreach (var (cell, value, formula) in exported)
                {
                    if (formula != null)
                    {
                        cell.FormulaA1 = formula;
                    }
                    else
                    {
                        cell.Value = value;
                    }
                }
            }
            return true;
        }

        /// <summary>
        /// Offers each value the sheets write to the cell exporter of the set's factory; a value it takes is
        /// written as what it gives, put in the cell until the save is done (the cell's own content is kept in exported).
        /// </summary>
        private void Export(ExportContext context, System.Collections.Generic.List<(IXLCell Cell, XLCellValue Value, string Formula)> exported)
        {
            ICellExporter exporter = _workbookSet.Factory.GetCellExporter();
            if (exporter == null)
            {
                return;
            }
            foreach (Worksheet sheet in _worksheets.Cast<Worksheet>())
            {
                exporter.Worksheet = sheet;
                foreach (IXLCell cell in sheet.Xl.CellsUsed(XLCellsUsedOptions.Contents).ToList())
                {
                    int row = cell.Address.RowNumber - 1;
                    int column = cell.Address.ColumnNumber - 1;
                    var result = new GrapeCity.CalcEngine.CellValue();
                    // ClosedXML numbers the cells' styles only as it writes them, so none is given.
                    if (exporter.Export(context, row, column, sheet.GetValue(row, column), sheet.GetExpression(row, column), 0, result))
                    {
                        exported.Add((cell, cell.CachedValue, cell.HasFormula ? cell.FormulaA1 : null));
                        cell.Value = CellRange.ToCellValue(result.Value);
                    }
                }
            }
        }

        private void WriteCsv(Stream stream, Encoding encoding)
        {
            var sheet = _activeSheet;
            var writer = new StreamWriter(stream, encoding, 1024, true);
            var used = sheet?.Xl.RangeUsed();
            if (used != null)
            {
                // From A1, so each value keeps its row and column in the file.
                var last = used.RangeAddress.LastAddress;
                foreach (var row in sheet.Xl.Range(1, 1, last.RowNumber, last.ColumnNumber).Rows())
                {
                    writer.WriteLine(string.Join(",", row.Cells().Select(c => CsvField(NumberFormatter.CellText(c)))));
                }
            }
            writer.Flush();
        }

        private static string CsvField(string text)
        {
            if (text.IndexOfAny(new[] { ',', '"', '\r', '\n' }) < 0)
            {
                return text;
            }
            return "\"" + text.Replace("\"", "\"\"") + "\"";
        }

        public void Close()
        {
            _workbookSet.Workbooks.Remove(this);
        }

        /// <summary>Gives a new workbook its first worksheet.</summary>
        internal void InitializeBlank()
        {
            _worksheets.Add("Sheet1");
        }

        /// <summary>Takes over the sheets of a workbook ClosedXML has read.</summary>
        internal void Load(XLWorkbook xl, ImportContext context)
        {
            _xl = xl;
            _worksheets.Clear();
            Worksheet active = null;
            foreach (var xlSheet in xl.Worksheets)
            {
                var sheet = _worksheets.Attach(xlSheet);
                XlConditionalFormats.Read(sheet);
                if (xlSheet.TabActive && active == null)
                {
                    active = sheet;
                }
            }
            if (_worksheets.Count == 0)
            {
                _worksheets.Add("Sheet1");
            }
            _activeSheet = active ?? _worksheets[0];
            if (xl.IsProtected)
            {
                _locks = WorkbookLocks.Structure;
            }
        }

        internal void RaiseWorksheetCreated(Worksheet worksheet)
        {
            OnWorksheetCreated(worksheet);
        }

        internal void RaiseWorksheetMoved(Worksheet worksheet, int newPosition)
        {
            OnWorksheetMoved(worksheet, newPosition);
        }

        protected virtual void OnWorksheetCreated(Worksheet createdWorksheet, bool init = true, bool createEmptyChart = true)
        {
            if (_activeSheet == null)
            {
                _activeSheet = createdWorksheet;
            }
        }

        protected virtual void OnWorksheetMoved(Worksheet movedWorksheet, int newPosition)
        {
        }

        /// <summary>Starts (cut or copy) or stops (None) the marquee around what was marked for pasting.</summary>
        internal void CopyingUIChanged(Worksheet worksheet, CutCopyMode cutCopyMode)
        {
            ShowCopyingUI(worksheet, cutCopyMode);
        }

        /// <summary>Shows or hides the marquee of a worksheet copied to the clipboard.</summary>
        protected virtual void ShowCopyingUI(Worksheet worksheet, CutCopyMode cutCopyMode)
        {
        }
    }
}
