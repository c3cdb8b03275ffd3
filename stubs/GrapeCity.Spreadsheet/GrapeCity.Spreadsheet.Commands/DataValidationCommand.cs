// Stands in for the spreadsheet engine, which can't be had: only the members the parts use.
using System;
using System.Collections.Generic;
using System.Linq;
using ClosedXML.Excel;
using GrapeCity.Spreadsheet;

namespace GrapeCity.Spreadsheet.Commands
{
    /// <summary>
    /// Puts a validation rule on the cells of the ranges in place of the rules they had, or (with
    /// no rule) takes their rules away. The rules are kept in the ClosedXML sheet, so they are
    /// saved with the file; undo puts back the sheet's rules as they were.
    /// </summary>
    public sealed partial class DataValidationCommand : Command
    {
        private readonly Reference[] _ranges;
        private readonly BuiltInDataValidation _validation;
        private List<(IXLDataValidation Rule, string[] Addresses)> _saved;

        public DataValidationCommand(Worksheet worksheet, Reference[] ranges, BuiltInDataValidation validation)
            : base(worksheet)
        {
            _ranges = ranges ?? new Reference[0];
            _validation = validation;
        }

        /// <summary>The file keeps at most 255 characters of each of a rule's values; a longer one is refused and CustomData says why.</summary>
        protected override CommandResult CanExecuteCore()
        {
            if (_validation != null && Math.Max(_validation.FileValue1.Length, BuiltInDataValidation.ToFile(_validation.Formula2).Length) > 255)
            {
                return new CommandResult(false, CommandActions.None, Worksheet, null) { CustomData = "A validation rule's source, formula or value can't be longer than 255 characters." };
            }
            return base.CanExecuteCore();
        }

        protected override void SaveUndoStateCore()
        {
            _saved = SaveRules(Worksheet.Xl);
        }

        protected override void ExecuteCore(ref CommandResult commandResult, bool redo)
        {
            IXLRange[] ranges = _ranges.Select(ToXl).ToArray();
            if (_validation != null && ranges.Length > 0)
            {
                _validation.CopyTo(Worksheet.Xl.Ranges(string.Join(",", ranges.Select(r => r.RangeAddress.ToString()))).CreateDataValidation());
            }
            else
            {
                foreach (IXLRange range in ranges)
                {
                    range.Clear(XLClearOptions.DataValidation);
                }
                Worksheet.Xl.DataValidations.Delete(v => !v.Ranges.Any());
            }
            Changed();
            commandResult = new CommandResult(true, CommandActions.None, Worksheet, _ranges);
        }

        public override CommandResult Undo(bool fireEvent = true)
        {
            RestoreRules(Worksheet.Xl, _saved);
            Changed();
            return new CommandResult(true, CommandActions.Select, Worksheet, _ranges);
        }

        /// <summary>The sheet's rules, each with the cells it is on.</summary>
        internal static List<(IXLDataValidation Rule, string[] Addresses)> SaveRules(IXLWorksheet xl)
        {
            return xl.DataValidations.Select(v => (v, v.Ranges.Select(r => r.RangeAddress.ToString()).ToArray())).ToList();
        }

        /// <summary>Puts back the sheet's rules as they were saved, each on the cells it was on.</summary>
        internal static void RestoreRules(IXLWorksheet xl, List<(IXLDataValidation Rule, string[] Addresses)> saved)
        {
            xl.DataValidations.Delete(v => true);
            // Each goes back as a new rule: ClosedXML's add takes away every range of a rule a move of rows (columns) has been through.
            foreach (var rule in saved.Where(r => r.Addresses.Length > 0))
            {
                new BuiltInDataValidation(null, rule.Rule).CopyTo(xl.Ranges(string.Join(",", rule.Addresses)).CreateDataValidation());
            }
        }

        /// <summary>A block of cells; a missing row or column stands for all of them.</summary>
        private IXLRange ToXl(Reference r)
        {
            return Worksheet.Xl.Range(Math.Max(0, r.Row) + 1, Math.Max(0, r.Column) + 1,
                (r.Row2 < 0 ? Worksheet.RowCount - 1 : r.Row2) + 1, (r.Column2 < 0 ? Worksheet.ColumnCount - 1 : r.Column2) + 1);
        }

        /// <summary>The view redraws the cells and what it shows of their rules.</summary>
        private void Changed()
        {
            foreach (Reference r in _ranges)
            {
                Worksheet.WorkbookSet?.UIManager?.DataChanged(Worksheet, r.Row, r.Column, r.Row2, r.Column2, UI.ActionCategory.Data);
            }
        }
    }
}
