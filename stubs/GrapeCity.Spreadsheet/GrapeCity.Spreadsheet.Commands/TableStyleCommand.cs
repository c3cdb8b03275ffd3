// Stands in for the spreadsheet engine, which can't be had: only the members the parts use.
using System;
using System.Collections.Generic;
using GrapeCity.Spreadsheet;

namespace GrapeCity.Spreadsheet.Commands
{
    /// <summary>
    /// Gives tables a table style: Apply keeps the cells' own formats, Replace clears them so the
    /// style shows alone. An empty name takes the style away. Undo puts back each table's style
    /// and, after Replace, its cells.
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
            }
            commandResult = new CommandResult(true, CommandActions.None, Worksheet, null);
        }

        public override CommandResult Undo(bool fireEvent = true)
        {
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
            }
            return new CommandResult(true, CommandActions.None, Worksheet, null);
        }
    }
}
