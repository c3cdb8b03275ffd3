// Stands in for the spreadsheet engine, which can't be had: only the members the parts use.
using System;
using System.Collections.Generic;
using System.Linq;
using GrapeCity.Spreadsheet;

namespace GrapeCity.Spreadsheet.Commands
{
    /// <summary>
    /// Sets one format option on the selected cells of a worksheet (the active cell when nothing
    /// is selected), or makes a change (formats, a sort) to the ranges given; undo puts back what
    /// the cells looked like, their gradient fills among it.
    /// </summary>
    public sealed partial class StyleActionsCommand : Command
    {
        private readonly bool? _value;
        private readonly FormatOption _option;
        private readonly Action<IRange> _change;
        private readonly List<CellSnapshot> _saved = new List<CellSnapshot>();
        private List<KeyValuePair<Reference, GradientFillEffect>> _savedGradients;
        private List<(Reference Range, ICellType CellType)> _savedCellTypes;
        private Reference[] _ranges;

        /// <summary>value true turns the option on; false or null turns it off.</summary>
        public StyleActionsCommand(bool? value, Worksheet worksheet, FormatOption option)
            : base(worksheet)
        {
            _value = value;
            _option = option;
        }

        /// <summary>
        /// Makes the change to the ranges as one range. The change's own refusal (a protected
        /// sheet, a locked cell), or a workbook ClosedXML can't calculate with it, puts the cells back and fails the command, its reason in CustomData.
        /// </summary>
        public StyleActionsCommand(Worksheet worksheet, Reference[] ranges, Action<IRange> change)
            : base(worksheet)
        {
            _ranges = ranges;
            _change = change;
        }

        protected override CommandResult CanExecuteCore()
        {
            try
            {
                if (_change == null)
                {
                    Worksheet.CheckFormatEditable();
                }
            }
            catch (InvalidOperationException e)
            {
                return new CommandResult(false, CommandActions.None, Worksheet, null) { CustomData = e.Message };
            }
            return base.CanExecuteCore();
        }

        protected override void SaveUndoStateCore()
        {
            if (_change == null)
            {
                _ranges = Worksheet.View.GetSelections(true);
            }
            if (_ranges == null || _ranges.Length == 0)
            {
                Worksheet.View.GetActiveCell(out int row, out int column);
                _ranges = new[] { new Reference(row, column, row, column) };
            }
            _saved.Clear();
            foreach (Reference r in _ranges)
            {
                // A merged cell the range reaches into is kept whole, as a change may unmerge it (Format Cells).
                _saved.Add(new CellSnapshot(Worksheet, Worksheet.LayoutManager.FindMergedCell(r.Row, r.Column, r.Row2, r.Column2, out Reference whole) ? whole : r));
            }
            _savedGradients = Worksheet.CopyGradients();
            _savedCellTypes = Worksheet.CopyCellTypes();
        }

        protected override void ExecuteCore(ref CommandResult commandResult, bool redo)
        {
            if (_change != null)
            {
                try
                {
                    _change(Worksheet.Range(_ranges));
                }
                catch (InvalidOperationException e)
                {
                    Undo();
                    commandResult = new CommandResult(false, CommandActions.None, Worksheet, null) { CustomData = e.Message };
                    return;
                }
                catch (ArgumentException e)
                {
                    // ClosedXML can't calculate the workbook with the cells so changed: they are put back, as a cell edit's are.
                    Worksheet.Workbook?.FinishCalculation(_ranges.SelectMany(r => Worksheet.Xl.Range(r.Row + 1, r.Column + 1, r.Row2 + 1, r.Column2 + 1).CellsUsed()));
                    Undo();
                    commandResult = new CommandResult(false, CommandActions.None, Worksheet, null) { CustomData = "The workbook can't be calculated with this entry: " + e.Message };
                    return;
                }
            }
            else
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
            }
            // The view draws the changed cells again, as undo does.
            foreach (Reference r in _ranges)
            {
                CellSnapshot.Redraw(Worksheet, r);
            }
            commandResult = new CommandResult(true, CommandActions.None, Worksheet, null) { ActionCategory = UI.ActionCategory.Layout };
        }

        public override CommandResult Undo(bool fireEvent = true)
        {
            // The gradients go back before the cells, whose Restore has the view draw them again.
            foreach (Reference r in _ranges)
            {
                Worksheet.RestoreGradients(r, _savedGradients);
                Worksheet.RestoreCellTypes(r, _savedCellTypes);
            }
            foreach (CellSnapshot s in _saved)
            {
                s.Restore();
            }
            return new CommandResult(true, CommandActions.None, Worksheet, null);
        }
    }
}
