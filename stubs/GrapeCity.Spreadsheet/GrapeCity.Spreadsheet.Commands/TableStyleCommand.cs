// Stands in for the spreadsheet engine, which can't be had: only the members the parts use.
using System;
using System.Collections.Generic;
using GrapeCity.Spreadsheet;

namespace GrapeCity.Spreadsheet.Commands
{
    /// <summary>
    /// Gives tables a table style: Apply keeps the cells' own formats, Replace clears them so the
    /// style shows alone. An empty name takes the style away. Undo puts back each table's style
    /// and, after Replace, its cells. Made with a workbook, it defines a table style instead: a
    /// new one, or a custom one changed (and renamed when a new name is given), each element
    /// given its format and stripe size; it can make the style the workbook's default. Undo takes
    /// a new style away, or puts back the old elements and name, and the old default.
    /// </summary>
    public sealed partial class TableStyleCommand : Command
    {
        private readonly Table[] _tables;
        private readonly string _styleName;
        private readonly bool _clearFormats;
        private readonly List<ITableStyle> _oldStyles = new List<ITableStyle>();
        private readonly List<CellSnapshot> _saved = new List<CellSnapshot>();

        private TableStyleCommand(Table[] tables, string styleName, bool clearFormats)
            : base(tables.Length > 0 ? (Worksheet)tables[0].Worksheet : null)
        {
            _tables = tables;
            _styleName = styleName;
            _clearFormats = clearFormats;
        }

        private readonly Workbook _workbook;
        private readonly Dictionary<TableStyleElementType, Tuple<StyleFormat, int>> _formats;
        private readonly bool _createNew;
        private readonly bool _setDefault;
        private readonly string _newName;
        private TableStyle _defined;
        private TableStyleElements _oldElements;
        private ITableStyle _oldDefault;

        public TableStyleCommand(Workbook workbook, string styleName, Dictionary<TableStyleElementType, Tuple<StyleFormat, int>> formats, bool createNew, bool setDefault, string newName)
            : base(workbook.ActiveSheet)
        {
            _workbook = workbook;
            _tables = new Table[0];
            _styleName = styleName;
            _formats = formats ?? new Dictionary<TableStyleElementType, Tuple<StyleFormat, int>>();
            _createNew = createNew;
            _setDefault = setDefault;
            _newName = newName;
        }

        public static TableStyleCommand Apply(Table[] tables, string styleName)
        {
            return new TableStyleCommand(tables, styleName, false);
        }

        public static TableStyleCommand Replace(Table[] tables, string styleName)
        {
            return new TableStyleCommand(tables, styleName, true);
        }

        protected override CommandResult CanExecuteCore()
        {
            if (_workbook != null)
            {
                return CanDefine();
            }
            if (_tables.Length == 0)
            {
                return new CommandResult(false, CommandActions.None, Worksheet, null);
            }
            if (!string.IsNullOrEmpty(_styleName) && Worksheet.Workbook.TableStyles[_styleName] == null)
            {
                return new CommandResult(false, CommandActions.None, Worksheet, null) { CustomData = "There is no table style named " + _styleName + "." };
            }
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
            if (_workbook != null)
            {
                _oldDefault = _workbook.DefaultTableStyle;
                var existing = _createNew ? null : _workbook.TableStyles[_styleName] as TableStyle;
                _oldElements = existing == null ? null : new TableStyleElements(existing.TableStyleElements);
                return;
            }
            _oldStyles.Clear();
            _saved.Clear();
            foreach (Table table in _tables)
            {
                _oldStyles.Add(table.TableStyle);
                if (_clearFormats)
                {
                    _saved.Add(new CellSnapshot((Worksheet)table.Worksheet, table.Reference));
                }
            }
        }

        protected override void ExecuteCore(ref CommandResult commandResult, bool redo)
        {
            if (_workbook != null)
            {
                Define();
                commandResult = new CommandResult(true, CommandActions.None, Worksheet, null) { ActionCategory = UI.ActionCategory.Layout };
                return;
            }
            ITableStyle style = string.IsNullOrEmpty(_styleName) ? null : Worksheet.Workbook.TableStyles[_styleName];
            foreach (Table table in _tables)
            {
                if (_clearFormats)
                {
                    Reference r = table.Reference;
                    ((Worksheet)table.Worksheet).Xl.Range(r.Row + 1, r.Column + 1, r.Row2 + 1, r.Column2 + 1).Clear(ClosedXML.Excel.XLClearOptions.AllFormats);
                }
                if (style == null)
                {
                    table.Xl.Theme = ClosedXML.Excel.XLTableTheme.None;
                }
                table.TableStyle = style;
                CellSnapshot.Redraw((Worksheet)table.Worksheet, table.Reference);
            }
            commandResult = new CommandResult(true, CommandActions.None, Worksheet, null) { ActionCategory = UI.ActionCategory.Layout };
        }

        public override CommandResult Undo(bool fireEvent = true)
        {
            if (_workbook != null)
            {
                UndoDefine();
                return new CommandResult(true, CommandActions.None, Worksheet, null);
            }
            foreach (CellSnapshot s in _saved)
            {
                s.Restore();
            }
            for (int i = 0; i < _tables.Length; i++)
            {
                if (_oldStyles[i] == null)
                {
                    _tables[i].Xl.Theme = ClosedXML.Excel.XLTableTheme.None;
                }
                _tables[i].TableStyle = _oldStyles[i];
                CellSnapshot.Redraw((Worksheet)_tables[i].Worksheet, _tables[i].Reference);
            }
            return new CommandResult(true, CommandActions.None, Worksheet, null);
        }

        /// <summary>A new style needs a free name; a changed one must be a custom style, and a new name must be free.</summary>
        private CommandResult CanDefine()
        {
            string error = null;
            ITableStyle existing = _workbook.TableStyles[_styleName];
            if (string.IsNullOrEmpty(_styleName))
            {
                error = "A table style needs a name.";
            }
            else if (_createNew && existing != null)
            {
                error = "A table style named " + _styleName + " already exists.";
            }
            else if (!_createNew && (existing == null || existing.BuiltIn))
            {
                error = "There is no custom table style named " + _styleName + ".";
            }
            else if (!_createNew && !string.IsNullOrEmpty(_newName) && !string.Equals(_newName, _styleName, StringComparison.OrdinalIgnoreCase) && _workbook.TableStyles[_newName] != null)
            {
                error = "A table style named " + _newName + " already exists.";
            }
            if (error != null)
            {
                return new CommandResult(false, CommandActions.None, Worksheet, null) { CustomData = error };
            }
            return new CommandResult(true, CommandActions.None, Worksheet, null);
        }

        private void Define()
        {
            _defined = _createNew ? (TableStyle)_workbook.TableStyles.Add(_styleName) : (TableStyle)_workbook.TableStyles[_styleName];
            foreach (KeyValuePair<TableStyleElementType, Tuple<StyleFormat, int>> pair in _formats)
            {
                TableStyleElement element = _defined[pair.Key];
                StyleFormat f = pair.Value.Item1 ?? StyleFormat.Empty;
                element.Formatting = new DifferentialFormat { NumberFormat = f.NumberFormat, Font = f.Font, Fill = f.Fill, Border = f.Border, Alignment = f.Alignment, Protection = f.Protection };
                element.StripeSize = pair.Value.Item2;
            }
            if (!_createNew && !string.IsNullOrEmpty(_newName))
            {
                _defined.Name = _newName;
            }
            if (_setDefault)
            {
                _workbook.DefaultTableStyle = _defined;
            }
            RedrawTables();
        }

        private void UndoDefine()
        {
            if (_defined == null)
            {
                return;
            }
            if (_createNew)
            {
                _defined.Delete();
            }
            else
            {
                foreach (TableStyleElement old in _oldElements)
                {
                    TableStyleElement element = _defined[old.ElementType];
                    element.Formatting = old.Formatting;
                    element.StripeSize = old.StripeSize;
                }
                _defined.Name = _styleName;
            }
            _workbook.DefaultTableStyle = _oldDefault;
            RedrawTables();
        }

        /// <summary>Has the view draw again the cells of each table that uses the defined style, as a pick does.</summary>
        private void RedrawTables()
        {
            foreach (Worksheet sheet in _workbook.Worksheets)
            {
                foreach (Table table in sheet.Tables)
                {
                    if (table.TableStyle == _defined)
                    {
                        CellSnapshot.Redraw(sheet, table.Reference);
                    }
                }
            }
        }
    }
}
