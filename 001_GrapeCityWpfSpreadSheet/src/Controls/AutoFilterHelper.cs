using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Shapes;
using GrapeCity.Spreadsheet;
using GrapeCity.Wpf.SpreadSheet.UI;
using GrapeCity.Wpf.SpreadSheet.Views.Spreadsheet;
using Color = GrapeCity.Spreadsheet.Color;
using VerticalAlignment = System.Windows.VerticalAlignment;

namespace GrapeCity.Wpf.SpreadSheet.Controls
{
    /// <summary>
    /// Builds the items of a filter button's menu. Every item that changes the sheet makes a
    /// <see cref="RangeFilterCommand"/> for the filter column (counted from the filter's first
    /// column) and runs it through the workbook's command manager, so it can be undone.
    /// Conditions are typed into the boxes of the condition items and applied with Enter.
    /// </summary>
    internal static class AutoFilterHelper
    {
        /// <summary>
        /// The two sort items, named for the kind of data the column holds.
        /// </summary>
        internal static void AddSortItem(Worksheet worksheet, AutoFilter autoFilter, FilterData dataList, FilterContextMenu menu, int columnIndex, bool caseSensitive)
        {
            string kind = dataList.Type == FilterDataType.Number ? "Number" : dataList.Type == FilterDataType.DateTime ? "Date" : "Text";
            foreach (SortOrder order in new[] { SortOrder.Ascending, SortOrder.Descending })
            {
                var item = new MenuItem { Header = Text("Sort" + order + kind) };
                item.Click += (s, e) => Run(worksheet, new RangeFilterCommand(autoFilter, columnIndex, order, caseSensitive));
                menu.Items.Add(item);
            }
        }

        /// <summary>
        /// "Sort by Color" (isFilter false) or "Filter by Color": a submenu with the column's cell
        /// fills and font colors, each listed when the column has more than one. The no-fill and
        /// automatic entries (at the given indexes) show as text. Cell icons are not listed: the
        /// engine sorts and filters by fills and font colors only. Disabled when there is nothing
        /// to choose.
        /// </summary>
        internal static void AddColorItem(bool isFilter, Worksheet worksheet, AutoFilter autoFilter, FilterContextMenu menu, int columnIndex, Fill[] fills, int noFillIndex, Color[] fontColors, int emptyColorIndex, CfIcon[] icons, int noIconIndex, BelnoRex spread, object container)
        {
            string verb = isFilter ? "Filter" : "Sort";
            var item = new MenuItem { Header = Text(verb + "ByColor") };
            ColumnFilter current = isFilter ? autoFilter[columnIndex].ActiveFilter : null;
            if (fills != null && fills.Length > 1)
            {
                item.Items.Add(Caption(Text(verb + "ByCellColor")));
                for (int i = 0; i < fills.Length; i++)
                {
                    Fill fill = fills[i];
                    Brush brush = i == noFillIndex ? null : spread.SharedObjects.GetBrush(ref fill);
                    var entry = ColorEntry(brush, i == noFillIndex ? Text("NoFill") : null);
                    entry.IsChecked = current != null && current.Operator == AutoFilterOperator.CellColor && ColumnFilterFill(current).Equals(fill);
                    entry.Click += (s, e) => RunColor(isFilter, worksheet, autoFilter, columnIndex, AutoFilterOperator.CellColor, fill);
                    item.Items.Add(entry);
                }
            }
            if (fontColors != null && fontColors.Length > 1)
            {
                item.Items.Add(Caption(Text(verb + "ByFontColor")));
                for (int i = 0; i < fontColors.Length; i++)
                {
                    Color color = fontColors[i];
                    Brush brush = i == emptyColorIndex ? Brushes.Black : spread.SharedObjects.GetBrush(ref color);
                    var entry = ColorEntry(brush, i == emptyColorIndex ? Text("Automatic") : null);
                    entry.IsChecked = current != null && current.Operator == AutoFilterOperator.FontColor && current.Criteria1 is Color c && c == color;
                    entry.Click += (s, e) => RunColor(isFilter, worksheet, autoFilter, columnIndex, AutoFilterOperator.FontColor, color);
                    item.Items.Add(entry);
                }
            }
            item.IsEnabled = item.Items.Count > 0;
            item.IsChecked = current != null && (current.Operator == AutoFilterOperator.CellColor || current.Operator == AutoFilterOperator.FontColor);
            menu.Items.Add(item);
        }

        /// <summary>
        /// "Clear Filter From "title"", enabled while the column is filtered.
        /// </summary>
        internal static void AddClearFilter(AutoFilter autoFilter, FilterContextMenu menu, int columnIndex, string columnTitle)
        {
            var item = new MenuItem
            {
                Header = string.Format(CultureInfo.CurrentCulture, Text("ClearFilterFrom"), columnTitle),
                IsEnabled = autoFilter[columnIndex].ActiveFilter != null,
            };
            item.Click += (s, e) => Run(autoFilter.Worksheet, new RangeFilterCommand(autoFilter, columnIndex, true));
            menu.Items.Add(item);
        }

        /// <summary>
        /// Fills the editor with the column's values. While the column is filtered, the values of
        /// hidden rows are listed too (dataList becomes the list of every row) and only the values
        /// still shown are checked; otherwise all are checked.
        /// </summary>
        internal static void AddAutoFilter(Worksheet worksheet, ref FilterData dataList, AutoFilterEditor editor, AutoFilterColumn column)
        {
            ColumnFilter filter = column.ActiveFilter;
            var shown = new HashSet<string>(dataList.Values ?? new string[0]);
            if (filter != null)
            {
                dataList = column.GetFilterData(true, FilterButton.MAXIMUM_ITEMS);
            }
            foreach (string value in dataList.Values ?? new string[0])
            {
                editor.AddItem(value, filter == null || shown.Contains(value));
            }
            editor.IsChecked = filter == null || filter.Operator == AutoFilterOperator.Values;
        }

        /// <summary>"Text Filters": equals, does not equal, begins with, ends with, contains, does not contain.</summary>
        internal static void AddTextFilter(Worksheet worksheet, AutoFilter autoFilter, FilterContextMenu menu, int columnIndex, string columnTitle, ColumnFilter filter, bool isChecked)
        {
            MenuItem item = ConditionMenu("TextFilters", columnTitle, filter, isChecked);
            foreach (var pair in new[] { ("Equals", "={0}"), ("DoesNotEqual", "<>{0}"), ("BeginsWith", "{0}*"), ("EndsWith", "*{0}"), ("Contains", "*{0}*"), ("DoesNotContain", "<>*{0}*") })
            {
                string format = pair.Item2;
                AddInput(item, menu, pair.Item1, 1, v => And(autoFilter, columnIndex, string.Format(CultureInfo.InvariantCulture, format, v[0]), null), worksheet);
            }
            menu.Items.Add(item);
        }

        /// <summary>
        /// "Number Filters": the comparisons, between, the top items (10 unless another count is
        /// typed, a whole number) and above or below the average.
        /// </summary>
        internal static void AddNumberFilter(Worksheet worksheet, AutoFilter autoFilter, FilterContextMenu menu, int columnIndex, string columnTitle, ColumnFilter filter, bool isChecked)
        {
            MenuItem item = ConditionMenu("NumberFilters", columnTitle, filter, isChecked);
            foreach (var pair in new[] { ("Equals", "="), ("DoesNotEqual", "<>"), ("GreaterThan", ">"), ("GreaterThanOrEqual", ">="), ("LessThan", "<"), ("LessThanOrEqual", "<=") })
            {
                string op = pair.Item2;
                AddInput(item, menu, pair.Item1, 1, v => Numbers(v, n => And(autoFilter, columnIndex, op + n[0], null)), worksheet);
            }
            AddInput(item, menu, "Between", 2, v => Numbers(v, n => And(autoFilter, columnIndex, ">=" + n[0], "<=" + n[1])), worksheet);
            AddInput(item, menu, "Top10", 1, v => int.TryParse(v[0], NumberStyles.Integer | NumberStyles.AllowThousands, CultureInfo.CurrentCulture, out int count) ? Command(autoFilter, columnIndex, AutoFilterOperator.Top10Items, count, null) : null, worksheet, "10");
            foreach (AutoFilterOperator op in new[] { AutoFilterOperator.AboveAverage, AutoFilterOperator.BelowAverage })
            {
                var average = new MenuItem { Header = Text(op.ToString()) };
                average.Click += (s, e) => Run(worksheet, Command(autoFilter, columnIndex, op, null, null));
                item.Items.Add(average);
            }
            menu.Items.Add(item);
        }

        /// <summary>
        /// "Date Filters": on, before, after and between typed dates, and the days, weeks, months
        /// and years around today (weeks start on the culture's first day of the week).
        /// </summary>
        internal static void AddDateFilter(Worksheet worksheet, AutoFilter autoFilter, FilterContextMenu menu, int columnIndex, string columnTitle, ColumnFilter filter, bool isChecked)
        {
            MenuItem item = ConditionMenu("DateFilters", columnTitle, filter, isChecked);
            AddInput(item, menu, "Equals", 1, v => Dates(v, d => Period(autoFilter, columnIndex, d[0], d[0].AddDays(1))), worksheet);
            AddInput(item, menu, "Before", 1, v => Dates(v, d => And(autoFilter, columnIndex, "<" + Iso(d[0]), null)), worksheet);
            AddInput(item, menu, "After", 1, v => Dates(v, d => And(autoFilter, columnIndex, ">=" + Iso(d[0].AddDays(1)), null)), worksheet);
            AddInput(item, menu, "Between", 2, v => Dates(v, d => Period(autoFilter, columnIndex, d[0], d[1].AddDays(1))), worksheet);
            item.Items.Add(new Separator());
            DateTime today = DateTime.Today;
            DateTime week = today.AddDays(-(((int)today.DayOfWeek - (int)CultureInfo.CurrentCulture.DateTimeFormat.FirstDayOfWeek + 7) % 7));
            DateTime month = new DateTime(today.Year, today.Month, 1);
            DateTime year = new DateTime(today.Year, 1, 1);
            var periods = new[]
            {
                ("Tomorrow", today.AddDays(1), today.AddDays(2)), ("Today", today, today.AddDays(1)), ("Yesterday", today.AddDays(-1), today),
                ("NextWeek", week.AddDays(7), week.AddDays(14)), ("ThisWeek", week, week.AddDays(7)), ("LastWeek", week.AddDays(-7), week),
                ("NextMonth", month.AddMonths(1), month.AddMonths(2)), ("ThisMonth", month, month.AddMonths(1)), ("LastMonth", month.AddMonths(-1), month),
                ("NextYear", year.AddYears(1), year.AddYears(2)), ("ThisYear", year, year.AddYears(1)), ("LastYear", year.AddYears(-1), year),
            };
            foreach (var period in periods)
            {
                var entry = new MenuItem { Header = Text(period.Item1) };
                DateTime from = period.Item2, to = period.Item3;
                entry.Click += (s, e) => Run(worksheet, Period(autoFilter, columnIndex, from, to));
                item.Items.Add(entry);
            }
            menu.Items.Add(item);
        }

        /// <summary>
        /// The submenu of a kind of condition; checked while the column is filtered by a condition
        /// (a filter the value list does not hold, and not by a color).
        /// </summary>
        private static MenuItem ConditionMenu(string key, string columnTitle, ColumnFilter filter, bool isChecked)
        {
            var item = new MenuItem { Header = Text(key) };
            item.IsChecked = filter != null && !isChecked && filter.Operator != AutoFilterOperator.CellColor && filter.Operator != AutoFilterOperator.FontColor;
            item.Items.Add(Caption(string.Format(CultureInfo.CurrentCulture, Text("ShowRowsWhere"), columnTitle)));
            return item;
        }

        /// <summary>
        /// A condition item with a label and one or two boxes (the first holding initial); Enter in a
        /// box makes the command from the typed texts and runs it, or marks the boxes red when the
        /// texts do not fit.
        /// </summary>
        private static void AddInput(MenuItem parent, FilterContextMenu menu, string key, int boxes, Func<string[], RangeFilterCommand> build, Worksheet worksheet, string initial = null)
        {
            var panel = new DockPanel();
            var label = new TextBlock { Text = Text(key), MinWidth = 130, VerticalAlignment = VerticalAlignment.Center };
            panel.Children.Add(label);
            var inputs = new List<TextBox>();
            for (int i = 0; i < boxes; i++)
            {
                if (i > 0)
                {
                    panel.Children.Add(new TextBlock { Text = Text("And"), Margin = new Thickness(4, 0, 4, 0), VerticalAlignment = VerticalAlignment.Center });
                }
                var box = new TextBox { Width = 80, Text = initial ?? string.Empty };
                inputs.Add(box);
                panel.Children.Add(box);
                box.KeyDown += (s, e) =>
                {
                    if (e.Key != Key.Enter)
                    {
                        return;
                    }
                    e.Handled = true;
                    string[] texts = inputs.Select(t => t.Text.Trim()).ToArray();
                    RangeFilterCommand command = texts.Any(t => t.Length == 0) ? null : build(texts);
                    if (command == null)
                    {
                        foreach (TextBox input in inputs)
                        {
                            input.BorderBrush = Brushes.Red;
                        }
                        return;
                    }
                    menu.Close();
                    Run(worksheet, command);
                };
            }
            parent.Items.Add(new MenuItem { Header = panel, StaysOpenOnClick = true });
        }

        /// <summary>The typed texts as numbers (current culture) written for the engine, or null when one is not a number.</summary>
        private static RangeFilterCommand Numbers(string[] texts, Func<string[], RangeFilterCommand> build)
        {
            var numbers = new string[texts.Length];
            for (int i = 0; i < texts.Length; i++)
            {
                if (!double.TryParse(texts[i], NumberStyles.Float | NumberStyles.AllowThousands, CultureInfo.CurrentCulture, out double number))
                {
                    return null;
                }
                numbers[i] = number.ToString("R", CultureInfo.InvariantCulture);
            }
            return build(numbers);
        }

        /// <summary>
        /// The typed texts as dates (current culture, time of day dropped), or null when one is not a
        /// date, is before the year 100 (it has no serial number) or is the last one (12/31/9999),
        /// which has no next day to end its period.
        /// </summary>
        private static RangeFilterCommand Dates(string[] texts, Func<DateTime[], RangeFilterCommand> build)
        {
            var dates = new DateTime[texts.Length];
            for (int i = 0; i < texts.Length; i++)
            {
                if (!DateTime.TryParse(texts[i], CultureInfo.CurrentCulture, DateTimeStyles.None, out DateTime date) || date.Year < 100 || date.Date == DateTime.MaxValue.Date)
                {
                    return null;
                }
                dates[i] = date.Date;
            }
            return build(dates);
        }

        /// <summary>Days from (included) up to to (excluded).</summary>
        private static RangeFilterCommand Period(AutoFilter autoFilter, int columnIndex, DateTime from, DateTime to)
        {
            return And(autoFilter, columnIndex, ">=" + Iso(from), "<" + Iso(to));
        }

        private static string Iso(DateTime date)
        {
            return date.ToString("yyyy-MM-dd", CultureInfo.InvariantCulture);
        }

        private static RangeFilterCommand And(AutoFilter autoFilter, int columnIndex, string criteria1, string criteria2)
        {
            return Command(autoFilter, columnIndex, AutoFilterOperator.And, criteria1, criteria2);
        }

        private static RangeFilterCommand Command(AutoFilter autoFilter, int columnIndex, AutoFilterOperator op, object criteria1, object criteria2)
        {
            return new RangeFilterCommand(autoFilter, columnIndex, false) { Operator = op, Criteria1 = criteria1, Criteria2 = criteria2 };
        }

        private static void RunColor(bool isFilter, Worksheet worksheet, AutoFilter autoFilter, int columnIndex, AutoFilterOperator op, object color)
        {
            RangeFilterCommand command = isFilter
                ? Command(autoFilter, columnIndex, op, color, null)
                : new RangeFilterCommand(autoFilter, columnIndex, SortOrder.Ascending, false) { Operator = op, Criteria1 = color };
            Run(worksheet, command);
        }

        private static void Run(Worksheet worksheet, RangeFilterCommand command)
        {
            worksheet.WorkbookSet.CommandManager.Execute(command, worksheet.Workbook, true);
        }

        private static Fill ColumnFilterFill(ColumnFilter filter)
        {
            return filter.Criteria1 is Fill fill ? fill : Fill.Empty;
        }

        /// <summary>A bold heading inside a submenu that cannot be clicked.</summary>
        private static MenuItem Caption(string text)
        {
            return new MenuItem { Header = text, FontWeight = FontWeights.Bold, IsHitTestVisible = false, Focusable = false };
        }

        /// <summary>A color swatch, or a text where the entry is "no fill" or "automatic".</summary>
        private static MenuItem ColorEntry(Brush brush, string text)
        {
            if (text != null)
            {
                return new MenuItem { Header = text };
            }
            return new MenuItem { Header = new Rectangle { Width = 110, Height = 14, Fill = brush, Stroke = Brushes.Gray, StrokeThickness = 1 } };
        }

        private static string Text(string key)
        {
            return ResourceManagers.FilterContextMenu.GetString(key) ?? key;
        }
    }
}
