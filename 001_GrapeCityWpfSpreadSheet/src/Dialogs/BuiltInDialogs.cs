using System;
using System.Windows;
using GrapeCity.Spreadsheet;
using GrapeCity.Wpf.SpreadSheet.Services;

namespace GrapeCity.Wpf.SpreadSheet.Dialogs
{
    /// <summary>
    /// Builds the spreadsheet's dialogs, each a <see cref="DesignerDialog"/> around one of the
    /// dialog controls of this library, owned by the window of the spread.
    /// </summary>
    public static class BuiltInDialogs
    {
        /// <summary>
        /// The Format Cells dialog for <paramref name="styleFormat"/>, opened on
        /// <paramref name="activeTab"/>. A non-zero <paramref name="numberFormatDetailIndex"/>
        /// opens the Number tab with that category chosen. <paramref name="isDxf"/> edits a
        /// differential format (font, border and fill only). The dialog's value is the edited
        /// format.
        /// </summary>
        public static IDialog FormatCells(BelnoRex spread, IRange range, StyleFormat styleFormat, FormatCellsTabs activeTab, int numberFormatDetailIndex, object cellValue, bool isDxf = false)
        {
            if (spread == null)
            {
                throw new ArgumentNullException("spread");
            }
            FormatCellsControl control;
            if (isDxf)
            {
                control = new FormatCellsControl(spread, range, styleFormat, activeTab, false, cellValue, true, false);
            }
            else if (numberFormatDetailIndex != 0)
            {
                control = new FormatCellsControl(spread, range, styleFormat, numberFormatDetailIndex, cellValue);
            }
            else
            {
                control = new FormatCellsControl(spread, range, styleFormat, activeTab, false, cellValue, false, false);
            }
            return Create(spread, control);
        }

        /// <summary>
        /// The New/Modify Table Style dialog. A null <paramref name="tableStyle"/> makes a new
        /// style; <paramref name="duplicate"/> makes a new style from it; otherwise the style is
        /// changed.
        /// </summary>
        public static IDialog TableStyle(BelnoRex spread, ITableStyle tableStyle, bool duplicate)
        {
            if (spread == null)
            {
                throw new ArgumentNullException("spread");
            }
            return Create(spread, new TableStyleDialogControl(spread, tableStyle, duplicate));
        }

        /// <summary>
        /// A "format cells that ..." rule dialog for the selection of the active sheet. The
        /// date-occurring and duplicate-values rules have their own controls; the other rule types
        /// have none in this library, and null is returned for them.
        /// </summary>
        public static IDialog ConditionalFormatting(BelnoRex spread, bool isNewRule, FormatConditionType type, FormatConditionOperator formatOperator,
            bool isPercent = false, TopBottom topBottom = TopBottom.Top, bool isAbove = true, int category = 0, int subCategory = 0)
        {
            if (spread == null)
            {
                throw new ArgumentNullException("spread");
            }
            Reference[] ranges = SelectedRanges(spread);
            BaseRuleFormatControl control;
            switch (type)
            {
                case FormatConditionType.TimePeriod:
                    control = new DateOccurringFormatControl(spread, ranges);
                    break;
                case FormatConditionType.DuplicateValues:
                    control = new DuplicateValuesFormatControl(spread, ranges);
                    break;
                default:
                    return null;
            }
            return Create(spread, control);
        }

        /// <summary>
        /// The selected ranges of the active sheet in selection order, or its active cell when
        /// nothing is selected (a missing row or column counts as 0).
        /// </summary>
        internal static Reference[] SelectedRanges(BelnoRex spread)
        {
            var view = (WorksheetView)spread.Workbook.ActiveSheet.View;
            int count = view.SelectionCount;
            if (count > 0)
            {
                var references = new Reference[count];
                for (int i = 0; i < count; i++)
                {
                    references[i] = view.GetSelection(i);
                }
                return references;
            }
            int row, column;
            view.GetActiveCell(out row, out column);
            row = Math.Max(row, 0);
            column = Math.Max(column, 0);
            return new[] { new Reference(row, column, row, column) };
        }

        private static DesignerDialog Create(BelnoRex spread, IDialogControl control)
        {
            var dialog = new DesignerDialog(control);
            DialogOwner.Assign(dialog, spread);
            return dialog;
        }
    }
}
