// Stands in for the spreadsheet engine, which can't be had: only the members the parts use.
using System;
using System.Collections.Generic;
using System.Linq;
using GrapeCity.Spreadsheet;

namespace GrapeCity.Spreadsheet.Commands
{
    /// <summary>
    /// Gives cells a named cell style, or changes a named style (its format and which parts of
    /// it cells take) so that the cells using it change too. Undo puts back the cells, or the
    /// style as it was and the cells using it.
    /// </summary>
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
        private List<(Reference Range, string Name)> _savedStyleNames;
        private readonly Workbook _workbook;
        private readonly string _originalName;
        private readonly StyleFormat _format;
        private readonly IncludeStyle _include;
        private StyleFormat _oldFormat;
        private IncludeStyle _oldInclude;
        private bool _created;

        private CellStyleCommand(Worksheet worksheet, Reference[] ranges, string styleName)
            : base(worksheet)
        {
            _ranges = ranges;
            _styleName = styleName;
        }

        /// <summary>
        /// Changes the style called originalName to the format and the included parts, under
        /// newName; a style of that name is added when there is none. When the names differ
        /// and the old style is not built in, the old style goes.
        /// </summary>
        public CellStyleCommand(IWorkbook workbook, string originalName, StyleFormat format, string newName, IncludeStyle include)
            : base(((Workbook)workbook).ActiveSheet)
        {
            _workbook = (Workbook)workbook;
            _originalName = originalName;
            _format = format;
            _styleName = newName;
            _include = include;
        }

        /// <summary>A command that gives the ranges the named style.</summary>
        public static CellStyleCommand Apply(Worksheet worksheet, Reference[] ranges, string styleName)
        {
            return new CellStyleCommand(worksheet, ranges, styleName);
        }

        protected override CommandResult CanExecuteCore()
        {
            if (_workbook != null)
            {
                return string.IsNullOrEmpty(_styleName)
                    ? new CommandResult(false, CommandActions.None, Worksheet, null) { CustomData = "A cell style needs a name." }
                    : base.CanExecuteCore();
            }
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
            if (_workbook != null)
            {
                Style old = _workbook.Styles[_originalName] as Style;
                _oldFormat = old == null ? null : old.Format.Clone();
                _oldInclude = old == null ? IncludeStyle.None : Included(old);
                _created = _workbook.Styles[_styleName] == null;
                // The style's format writes back only the parts it sets, so undo puts back a copy of the cells using it.
                _saved.Clear();
                foreach ((Worksheet sheet, Reference range) in Styled())
                {
                    _saved.Add(new CellSnapshot(sheet, range));
                }
                return;
            }
            _saved.Clear();
            foreach (Reference r in _ranges)
            {
                _saved.Add(new CellSnapshot(Worksheet, r));
            }
            _savedStyleNames = Worksheet.CopyStyleNames();
        }

        protected override void ExecuteCore(ref CommandResult commandResult, bool redo)
        {
            if (_workbook != null)
            {
                Styles styles = _workbook.Styles;
                Style old = styles[_originalName] as Style;
                // The cells using a style that goes under its new name keep it, and take its new format.
                foreach (Worksheet sheet in _workbook.Worksheets)
                {
                    if (old != null && _originalName != _styleName && !old.BuiltIn)
                    {
                        sheet.RestoreStyleNames(sheet.CopyStyleNames().Select(e => (e.Range, e.Name == _originalName ? _styleName : e.Name)).ToList());
                    }
                }
                // The style takes the parts it includes before its format reaches the cells using it.
                if (styles[_styleName] == null)
                {
                    styles.Add(_styleName);
                }
                Include((Style)styles[_styleName], _include);
                styles.Modify(_styleName, _format, false);
                if (old != null && _originalName != _styleName && !old.BuiltIn)
                {
                    old.Delete();
                }
                foreach ((Worksheet sheet, Reference range) in Styled())
                {
                    CellSnapshot.Redraw(sheet, range);
                }
                commandResult = new CommandResult(true, CommandActions.None, Worksheet, null);
                return;
            }
            foreach (Reference r in _ranges)
            {
                Worksheet.Range(r.Row, r.Column, r.Row2, r.Column2).ApplyStyle(_styleName);
            }
            // The view draws the cells again in their new style, as undo does.
            foreach (Reference r in _ranges)
            {
                CellSnapshot.Redraw(Worksheet, r);
            }
            commandResult = new CommandResult(true, CommandActions.None, Worksheet, _ranges) { ActionCategory = UI.ActionCategory.Layout };
        }

        public override CommandResult Undo(bool fireEvent = true)
        {
            if (_workbook != null)
            {
                Styles styles = _workbook.Styles;
                if (_oldFormat != null)
                {
                    styles.Modify(_originalName, _oldFormat, false);
                    Include((Style)styles[_originalName], _oldInclude);
                }
                Style added = styles[_styleName] as Style;
                if (_created && added != null && _styleName != _originalName)
                {
                    added.Delete();
                }
                foreach (CellSnapshot s in _saved)
                {
                    s.Restore();
                }
                return new CommandResult(true, CommandActions.None, Worksheet, null);
            }
            foreach (CellSnapshot s in _saved)
            {
                s.Restore();
            }
            Worksheet.RestoreStyleNames(_savedStyleNames);
            return new CommandResult(true, CommandActions.Select, Worksheet, _ranges);
        }

        /// <summary>The cells of every sheet that use the changed style, under its old or new name.</summary>
        private IEnumerable<(Worksheet Sheet, Reference Range)> Styled()
        {
            foreach (Worksheet sheet in _workbook.Worksheets)
            {
                foreach ((Reference range, string name) in sheet.CopyStyleNames())
                {
                    if (name == _styleName || name == _originalName)
                    {
                        yield return (sheet, range);
                    }
                }
            }
        }

        private static IncludeStyle Included(Style style)
        {
            IncludeStyle include = IncludeStyle.None;
            if (style.IncludeNumber) include |= IncludeStyle.Number;
            if (style.IncludeFont) include |= IncludeStyle.Font;
            if (style.IncludeAlignment) include |= IncludeStyle.Alignment;
            if (style.IncludeBorder) include |= IncludeStyle.Border;
            if (style.IncludePatterns) include |= IncludeStyle.Patterns;
            if (style.IncludeProtection) include |= IncludeStyle.Protection;
            return include;
        }

        private static void Include(Style style, IncludeStyle include)
        {
            style.IncludeNumber = (include & IncludeStyle.Number) != 0;
            style.IncludeFont = (include & IncludeStyle.Font) != 0;
            style.IncludeAlignment = (include & IncludeStyle.Alignment) != 0;
            style.IncludeBorder = (include & IncludeStyle.Border) != 0;
            style.IncludePatterns = (include & IncludeStyle.Patterns) != 0;
            style.IncludeProtection = (include & IncludeStyle.Protection) != 0;
        }
    }
}
