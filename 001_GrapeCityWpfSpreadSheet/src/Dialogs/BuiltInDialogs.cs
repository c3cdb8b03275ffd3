using System;
using System.Collections.Generic;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows;
using GrapeCity.Spreadsheet;
using GrapeCity.Spreadsheet.Charts;
using GrapeCity.Wpf.SpreadSheet.Services;
using GrapeCity.Wpf.SpreadSheet.UI.Commands;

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
        /// The Create Table dialog for the selection of the active sheet.
        /// </summary>
        public static IDialog CreateTable(BelnoRex spread)
        {
            if (spread == null)
            {
                throw new ArgumentNullException("spread");
            }
            return Create(spread, new TableRangeControl(spread, null));
        }

        /// <summary>
        /// The Resize Table dialog for <paramref name="table"/>.
        /// </summary>
        public static IDialog ResizeTable(BelnoRex spread, ITable table)
        {
            if (spread == null)
            {
                throw new ArgumentNullException("spread");
            }
            if (table == null)
            {
                throw new ArgumentNullException("table");
            }
            return Create(spread, new TableRangeControl(spread, table));
        }

        /// <summary>
        /// The New Name dialog, naming <paramref name="range"/> (or <paramref name="name"/>, when
        /// given, as the starting name). Its value is true once a name was added.
        /// </summary>
        public static IDialog DefinedName(BelnoRex spread, string name, CellReference baseCell, IRange range)
        {
            if (spread == null)
            {
                throw new ArgumentNullException("spread");
            }
            return Create(spread, new DefineNameControl(spread, name, baseCell, range));
        }

        /// <summary>
        /// The Data Validation dialog for the selection of the active sheet, opened on the active
        /// cell's rule. Its value is true once the rule was set.
        /// </summary>
        public static IDialog DataValidation(BelnoRex spread)
        {
            if (spread == null)
            {
                throw new ArgumentNullException("spread");
            }
            return Create(spread, new DataValidationControl(spread));
        }

        /// <summary>
        /// The Page Setup dialog for the active sheet, opened on <paramref name="activeTab"/>;
        /// its value is true once the settings were applied. Every caller passes
        /// <paramref name="includePrintButtons"/> false: the dialog has no Print button.
        /// </summary>
        public static IDialog PageSetup(BelnoRex spread, PageSetupTab activeTab, bool includePrintButtons = false)
        {
            if (spread == null)
            {
                throw new ArgumentNullException("spread");
            }
            return Create(spread, new PageSetupControl(spread, activeTab));
        }

        /// <summary>
        /// The Name Manager for the spread's workbook. Its value is true when names were added or
        /// deleted.
        /// </summary>
        public static IDialog NameManager(BelnoRex spread)
        {
            if (spread == null)
            {
                throw new ArgumentNullException("spread");
            }
            return Create(spread, new NameManagerControl(spread));
        }

        /// <summary>
        /// The Sort dialog for the selection of the named sheet (the active one when it is the
        /// active sheet's name); null when no sheet has that name.
        /// </summary>
        public static IDialog Sort(BelnoRex spread, string sheetName, bool hasHeaders, bool caseSensitive)
        {
            if (spread == null)
            {
                throw new ArgumentNullException("spread");
            }
            IWorksheet sheet = spread.Workbook.Worksheets[sheetName];
            if (sheet == null)
            {
                return null;
            }
            Reference selection = sheet == spread.ActiveSheet ? SelectedRanges(spread)[0] : ((WorksheetView)sheet.View).GetSelection(0);
            IRange range = sheet.Range(selection.Row, selection.Column, selection.Row2, selection.Column2);
            return Create(spread, new SortControl(range, hasHeaders, caseSensitive));
        }

        /// <summary>
        /// The Insert Chart dialog for the selection of the active sheet, starting on
        /// <paramref name="chartType"/>.
        /// </summary>
        public static IDialog InsertChart(BelnoRex spread, ChartType chartType)
        {
            if (spread == null)
            {
                throw new ArgumentNullException("spread");
            }
            var dialog = new ModelessWindow(spread, new InsertChart(spread, null, chartType));
            DialogOwner.Assign(dialog, spread);
            return dialog;
        }

        /// <summary>
        /// The Change Chart Type dialog for the workbook's active chart; null when no chart is
        /// active. With <paramref name="neededRepoly"/> the sheet is laid out again when the
        /// dialog closes, so the changed chart is drawn anew.
        /// </summary>
        public static IDialog ChangeChartType(BelnoRex spread, bool neededRepoly = true)
        {
            if (spread == null)
            {
                throw new ArgumentNullException("spread");
            }
            IChart chart = spread.Workbook.ActiveChart;
            if (chart == null)
            {
                return null;
            }
            var dialog = new ModelessWindow(spread, new InsertChart(spread, chart, chart.ChartType));
            if (neededRepoly)
            {
                dialog.Closed += (s, e) => spread.InvalidateLayout();
            }
            DialogOwner.Assign(dialog, spread);
            return dialog;
        }

        /// <summary>
        /// A "format cells that ..." rule dialog for the selection of the active sheet: a
        /// comparison (<paramref name="formatOperator"/>), a text, a date occurring, duplicate
        /// values, the top or bottom values (<paramref name="topBottom"/>, a percentage with
        /// <paramref name="isPercent"/>) or the values above or below the average
        /// (<paramref name="isAbove"/>). Other rule types (data bars, colour scales, icon sets)
        /// have no such dialog, and null is returned for them. <paramref name="isNewRule"/> opens
        /// the New Formatting Rule dialog instead, on rule category <paramref name="category"/>
        /// and, in category 0, format style <paramref name="subCategory"/>.
        /// </summary>
        public static IDialog ConditionalFormatting(BelnoRex spread, bool isNewRule, FormatConditionType type, FormatConditionOperator formatOperator,
            bool isPercent = false, TopBottom topBottom = TopBottom.Top, bool isAbove = true, int category = 0, int subCategory = 0)
        {
            if (spread == null)
            {
                throw new ArgumentNullException("spread");
            }
            Reference[] ranges = SelectedRanges(spread);
            if (isNewRule)
            {
                return Create(spread, new NewFormattingRuleControl(spread, ranges, category, subCategory));
            }
            BaseRuleFormatControl control;
            switch (type)
            {
                case FormatConditionType.TimePeriod:
                    control = new DateOccurringFormatControl(spread, ranges);
                    break;
                case FormatConditionType.DuplicateValues:
                    control = new DuplicateValuesFormatControl(spread, ranges);
                    break;
                case FormatConditionType.CellValue:
                case FormatConditionType.SpecificText:
                case FormatConditionType.TopBottom:
                case FormatConditionType.Averages:
                    control = new HighlightRuleFormatControl(spread, ranges, type, formatOperator, isPercent, topBottom, isAbove);
                    break;
                default:
                    return null;
            }
            return Create(spread, control);
        }

        /// <summary>
        /// The spread's cell context menu: Cut, Copy, Paste, Clear Contents and Format Cells (on the
        /// tab last used),
        /// then <paramref name="additionalItems"/> (none when null). After an item changed the
        /// workbook, <paramref name="afterChange"/> is executed.
        /// </summary>
        public static System.Windows.Controls.ContextMenu ContextMenu(BelnoRex spread, IList<Control> additionalItems, ICommand afterChange)
        {
            if (spread == null)
            {
                throw new ArgumentNullException("spread");
            }
            var rm = UI.ResourceManagers.SpreadContextMenu;
            var menu = new System.Windows.Controls.ContextMenu();
            menu.Items.Add(CreateMenuItem(rm.GetString("Cut"), BuiltInCommands.CutSelectedCells, null, spread, afterChange));
            menu.Items.Add(CreateMenuItem(rm.GetString("Copy"), BuiltInCommands.CopySelectedCells, null, null, null));
            menu.Items.Add(CreateMenuItem(rm.GetString("Paste"), BuiltInCommands.PasteContentFromClipboard, ManipulationOptions.All, spread, afterChange));
            menu.Items.Add(new Separator());
            menu.Items.Add(CreateMenuItem(rm.GetString("ClearContents"), BuiltInCommands.Delete, null, spread, afterChange));
            menu.Items.Add(new Separator());
            menu.Items.Add(CreateMenuItem(rm.GetString("FormatCells"), BuiltInCommands.FormatCells, new Tuple<ICommand, object>(afterChange, null), null, null));
            if (additionalItems != null)
            {
                foreach (Control item in additionalItems)
                {
                    menu.Items.Add(item);
                }
            }
            // The menu belongs to the spread it is opened on; its items act on that spread.
            menu.Opened += (s, e) =>
            {
                foreach (object item in menu.Items)
                {
                    var menuItem = item as MenuItem;
                    var command = menuItem != null ? menuItem.Tag as SpreadCommand : null;
                    if (command != null)
                    {
                        menuItem.IsEnabled = command.CanExecute(menuItem.CommandParameter, spread);
                    }
                }
            };
            return menu;

            MenuItem CreateMenuItem(string header, SpreadCommand command, object parameter, BelnoRex changed, ICommand after)
            {
                var item = new MenuItem { Header = header, Tag = command, CommandParameter = parameter };
                item.Click += (s, e) =>
                {
                    if (!command.CanExecute(item.CommandParameter, spread))
                    {
                        return;
                    }
                    command.Execute(item.CommandParameter, spread);
                    if (changed != null && after != null && after.CanExecute(null))
                    {
                        after.Execute(null);
                    }
                };
                return item;
            }
        }

        /// <summary>
        /// The conditional formatting rules manager for the active sheet.
        /// </summary>
        public static IDialog FormatConditinalManager(BelnoRex spread)
        {
            if (spread == null)
            {
                throw new ArgumentNullException("spread");
            }
            return Create(spread, new ConditionalFormatManagerControl(spread));
        }

        /// <summary>
        /// The Select Data Source dialog for the workbook's active chart; null when no chart is
        /// active.
        /// </summary>
        public static IDialog ChartSelectDataSource(BelnoRex spread)
        {
            if (spread == null)
            {
                throw new ArgumentNullException("spread");
            }
            IChart chart = spread.Workbook.ActiveChart;
            return chart == null ? null : Create(spread, new ChartSelectDataSource(spread, chart));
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
