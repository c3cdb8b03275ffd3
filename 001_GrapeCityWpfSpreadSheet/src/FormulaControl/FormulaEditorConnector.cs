using System;
using System.Linq;
using System.Windows.Media;
using GrapeCity.CalcEngine;
using GrapeCity.Spreadsheet;

namespace GrapeCity.Wpf.SpreadSheet.FormulaControl
{
    /// <summary>
    /// Where a picked reference goes in the formula: the text it replaces runs from
    /// AppendingStartLocation to AppendingClearLocation. RowMain and ColumnMain keep the cell an
    /// arrow key picked last, from which the next arrow moves on; -1 when none.
    /// </summary>
    internal sealed class AppendingParamInfo
    {
        internal int AppendingStartLocation = -1;
        internal int AppendingClearLocation = -1;
        internal bool IsAppending;
        internal int RowMain = -1;
        internal int ColumnMain = -1;
    }

    /// <summary>
    /// Links the formula editor and the sheet: writes picked and moved references into the text
    /// and colours the references of the text like their frames on the sheet.
    /// </summary>
    internal sealed class FormulaEditorConnector
    {
        /// <summary>
        /// The colours given to the references in turn.
        /// </summary>
        internal static readonly Brush[] ReferenceBrushes =
        {
            Brushes.Blue, Brushes.Green, Brushes.Purple, Brushes.DarkOrange, Brushes.Teal, Brushes.Brown, Brushes.DeepPink,
        };

        private readonly FormulaSelectionFeature _owner;
        private IFormulaEditor _editor;

        internal readonly AppendingParamInfo _appendingParamInfo = new AppendingParamInfo();

        /// <summary>
        /// While set, confirming a reference does not end appending (a modeless dialog keeps
        /// picking).
        /// </summary>
        internal bool _suspendStopAppendingMode;

        internal FormulaEditorConnector(FormulaSelectionFeature owner)
        {
            _owner = owner;
        }

        internal IFormulaEditor Editor
        {
            get => _editor;
            set
            {
                if (ReferenceEquals(_editor, value))
                {
                    return;
                }
                if (_editor != null)
                {
                    _editor.TextChanged -= Editor_TextChanged;
                }
                _editor = value;
                if (value != null)
                {
                    value.TextChanged += Editor_TextChanged;
                }
                else
                {
                    _appendingParamInfo.IsAppending = false;
                    _appendingParamInfo.AppendingStartLocation = -1;
                    _appendingParamInfo.AppendingClearLocation = -1;
                    _appendingParamInfo.RowMain = -1;
                    _appendingParamInfo.ColumnMain = -1;
                }
            }
        }

        internal bool CanChangeReferenceSource => _editor != null && _editor.CanChangeReferenceSource;

        private void Editor_TextChanged(object sender, EventArgs e)
        {
            _owner.Parse();
            Highlight(false);
        }

        /// <summary>
        /// Writes a picked reference at the appending place, replacing what the previous pick wrote
        /// there. The first pick starts at the caret.
        /// </summary>
        internal void AppendReference(RangeReference reference, Worksheet source)
        {
            IFormulaEditor editor = _editor;
            if (editor == null)
            {
                return;
            }
            string text = editor.Text ?? string.Empty;
            AppendingParamInfo param = _appendingParamInfo;
            if (!param.IsAppending || param.AppendingStartLocation < 0)
            {
                param.AppendingStartLocation = Math.Max(0, Math.Min(editor.CurrentPosition < 0 ? text.Length : editor.CurrentPosition, text.Length));
                param.AppendingClearLocation = param.AppendingStartLocation;
                param.IsAppending = true;
            }
            string referenceText = FormatReference(reference, source);
            int start = Math.Min(param.AppendingStartLocation, text.Length);
            int end = Math.Max(start, Math.Min(param.AppendingClearLocation, text.Length));
            editor.Text = text.Substring(0, start) + referenceText + text.Substring(end);
            param.AppendingClearLocation = start + referenceText.Length;
            editor.SelectionStart = param.AppendingClearLocation;
        }

        /// <summary>
        /// Keeps the reference appended so far: the next pick adds a new one.
        /// </summary>
        internal void ConfirmAppendingParam()
        {
            if (_suspendStopAppendingMode)
            {
                return;
            }
            _appendingParamInfo.IsAppending = false;
            _appendingParamInfo.AppendingStartLocation = -1;
            _appendingParamInfo.AppendingClearLocation = -1;
            _appendingParamInfo.RowMain = -1;
            _appendingParamInfo.ColumnMain = -1;
        }

        /// <summary>
        /// Writes a moved or resized reference over its old text, keeping its $ markers.
        /// </summary>
        internal void UpdateText(FormulaSelectionItem item)
        {
            IFormulaEditor editor = _editor;
            if (editor == null)
            {
                return;
            }
            string text = editor.Text ?? string.Empty;
            if (item.Start < 0 || item.Start + item.Length > text.Length)
            {
                return;
            }
            string prefix = text.Substring(item.Start, item.Length);
            int bang = prefix.LastIndexOf('!');
            string sheetPart = bang >= 0 ? prefix.Substring(0, bang + 1) : string.Empty;
            string referenceText = sheetPart + FormulaEngine.UnparseA1Reference(item.Range);
            editor.Text = text.Substring(0, item.Start) + referenceText + text.Substring(item.Start + item.Length);
            item.Length = referenceText.Length;
            editor.SelectionStart = item.Start + item.Length;
        }

        /// <summary>
        /// Colours every reference of the text; with clear, takes the colours away.
        /// </summary>
        internal void Highlight(bool clear)
        {
            IFormulaEditor editor = _editor;
            if (editor == null)
            {
                return;
            }
            var items = _owner.FormulaSelectionItems;
            for (int i = 0; i < items.Count; i++)
            {
                editor.ApplyStyleForRange(items[i].Start, items[i].Start + items[i].Length, clear ? null : ReferenceBrushes[i % ReferenceBrushes.Length]);
            }
        }

        /// <summary>
        /// Puts the references that point into the active sheet into FormulaChoosingRanges.
        /// </summary>
        internal void AddFormulaChoosingRanges()
        {
            var ranges = _owner.FormulaChoosingRanges;
            ranges.Clear();
            Worksheet active = _owner.Spread.ActiveSheet;
            Worksheet working = _owner.Spread.WorkingWorksheet ?? active;
            foreach (FormulaSelectionItem item in _owner.FormulaSelectionItems)
            {
                object sheet = item.StartSource ?? working;
                if (ReferenceEquals(sheet, active))
                {
                    ranges.Add(item.AbsoluteRange);
                }
            }
        }

        private string FormatReference(RangeReference reference, Worksheet source)
        {
            string text = FormulaEngine.UnparseA1Reference(reference);
            Worksheet working = _owner.Spread.WorkingWorksheet;
            if (source != null && working != null && !ReferenceEquals(source, working))
            {
                string name = source.Name;
                // A name with any character but letters, digits, _ and . (Sales&Costs, a+b), or starting with a digit, is quoted.
                bool quote = char.IsDigit(name[0]) || !name.All(c => char.IsLetterOrDigit(c) || c == '_' || c == '.');
                text = (quote ? "'" + name.Replace("'", "''") + "'" : name) + "!" + text;
            }
            return text;
        }
    }
}
