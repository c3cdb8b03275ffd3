// Stands in for the spreadsheet engine, which can't be had: only the members the parts use.
using System;
using System.Collections.Generic;
using GrapeCity.Spreadsheet;

namespace GrapeCity.Spreadsheet.Commands
{
    /// <summary>Gives cells a named cell style; undo puts back what the cells looked like.</summary>
    public sealed partial class CellStyleCommand : Command
    {
        /// <summary>Which parts of a cell style a style takes from its format.</summary>
        [Flags]
        public enum IncludeStyle
        {
            None = 0,
            Number = 1,
            Font = 2,
            Alignment = 4,
            Border = 8,
            Patterns = 16,
            Protection = 32
        }

        private readonly Reference[] _ranges;
        private readonly string _styleName;
        private readonly List<CellSnapshot> _saved = new List<CellSnapshot>();

        private CellStyleCommand(Worksheet worksheet, Reference[] ranges, string styleName)
            : base(worksheet)
        {
            _ranges = ranges;
            _styleName = styleName;
        }

        /// <summary>A command that gives the ranges the named style.</summary>
        public static CellStyleCommand Apply(Worksheet worksheet, Reference[] ranges, string styleName)
        {
            return new CellStyleCommand(worksheet, ranges, styleName);
        }

        protected override CommandResult CanExecuteCore()
        {
            if (Worksheet.Workbook.Styles[_styleName] == null)
            {
                return new CommandResult(false, CommandActions.None, Worksheet, null) { CustomData = "There is no cell style named " + _styleName + "." };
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
            _saved.Clear();
            foreach (Reference r in _ranges)
            {
                _saved.Add(new CellSnapshot(Worksheet, r));
            }
        }

        protected override void ExecuteCore(ref CommandResult commandResult, bool redo)
        {
            foreach (Reference r in _ranges)
            {
                Worksheet.Range(r.Row, r.Column, r.Row2, r.Column2).ApplyStyle(_styleName);
            }
            commandResult = new CommandResult(true, CommandActions.None, Worksheet, _ranges);
        }

        public override CommandResult Undo(bool fireEvent = true)
        {
            foreach (CellSnapshot s in _saved)
            {
                s.Restore();
            }
            return new CommandResult(true, CommandActions.Select, Worksheet, _ranges);
        }
    }
}
