// Stands in for the spreadsheet engine, which can't be had: only the members the parts use.
using System;
using System.Linq;
using ClosedXML.Excel;
using GrapeCity.Spreadsheet.Commands;

namespace GrapeCity.Spreadsheet
{
    /// <summary>
    /// Filters one column of a filter (counted from its first column) to the values set in
    /// Values, or, made with clear, shows the column's rows again. Undo puts back the values the
    /// column showed before (or no criterion). Refused on a protected sheet.
    /// </summary>
    public partial class RangeFilterCommand : Command
    {
        private readonly AutoFilter _autoFilter;
        private readonly int _columnIndex;
        private readonly bool _clear;
        private string[] _oldValues;

        public RangeFilterCommand(AutoFilter autoFilter, int columnIndex, bool clear)
            : base(autoFilter.Worksheet)
        {
            _autoFilter = autoFilter;
            _columnIndex = columnIndex;
            _clear = clear;
        }

        /// <summary>The values the column is to show (as the cells show them).</summary>
        public string[] Values { get; set; }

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
            _oldValues = _autoFilter[_columnIndex].ActiveFilter?.Values;
        }

        protected override void ExecuteCore(ref CommandResult commandResult, bool redo)
        {
            Apply(_clear ? null : Values);
            commandResult = new CommandResult(true, CommandActions.None, Worksheet, new[] { _autoFilter.Range }) { ActionCategory = UI.ActionCategory.Layout };
        }

        public override CommandResult Undo(bool fireEvent = true)
        {
            Apply(_oldValues);
            return new CommandResult(true, CommandActions.None, Worksheet, new[] { _autoFilter.Range }) { ActionCategory = UI.ActionCategory.Layout };
        }

        /// <summary>Shows only the rows whose cell in the column shows one of the values; null shows every row.</summary>
        private void Apply(string[] values)
        {
            IXLAutoFilter xl = _autoFilter.XlFilter;
            IXLFilterColumn column = xl.Column(_columnIndex + 1);
            column.Clear();
            if (values != null)
            {
                foreach (string value in values.Distinct())
                {
                    column.AddFilter(value);
                }
            }
            xl.Reapply();
        }
    }
}
