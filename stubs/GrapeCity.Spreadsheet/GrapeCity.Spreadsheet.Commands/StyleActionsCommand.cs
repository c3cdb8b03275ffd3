// Stands in for the spreadsheet engine, which can't be had: only the members the parts use.
using System;
using System.Collections.Generic;
using GrapeCity.Spreadsheet;

namespace GrapeCity.Spreadsheet.Commands
{
    /// <summary>
    /// Sets one format option on the selected cells of a worksheet (the active cell when nothing
    /// is selected); undo puts back what the cells looked like.
    /// </summary>
    public sealed partial class StyleActionsCommand : Command
    {
        private readonly bool? _value;
        private readonly FormatOption _option;
        private readonly List<CellSnapshot> _saved = new List<CellSnapshot>();
        private Reference[] _ranges;

        /// <summary>value true turns the option on; false or null turns it off.</summary>
        public StyleActionsCommand(bool? value, Worksheet worksheet, FormatOption option)
            : base(worksheet)
        {
            _value = value;
            _option = option;
        }

        protected override CommandResult CanExecuteCore()
        {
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
            _ranges = Worksheet.View.GetSelections(true);
            if (_ranges == null || _ranges.Length == 0)
            {
                Worksheet.View.GetActiveCell(out int row, out int column);
                _ranges = new[] { new Reference(row, column, row, column) };
            }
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
                IRange range = Worksheet.Range(r.Row, r.Column, r.Row2, r.Column2);
                switch (_option)
                {
                    case FormatOption.WrapText:
                        range.WrapText = _value == true;
                        break;
                }
            }
            commandResult = new CommandResult(true, CommandActions.None, Worksheet, null) { ActionCategory = UI.ActionCategory.Layout };
        }

        public override CommandResult Undo(bool fireEvent = true)
        {
            foreach (CellSnapshot s in _saved)
            {
                s.Restore();
            }
            return new CommandResult(true, CommandActions.None, Worksheet, null);
        }
    }
}
