using System;
using System.Collections.Generic;
using System.Resources;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using GrapeCity.Spreadsheet;
using GrapeCity.Spreadsheet.Commands;

namespace GrapeCity.Wpf.SpreadSheet.Dialogs
{
    /// <summary>
    /// The Sort dialog for the selection of a sheet: sort levels, each a column and an order,
    /// applied first to last; whether the first row holds headers (they stay on top and name the
    /// columns); and whether case matters. OK sorts the cells.
    /// </summary>
    internal class SortControl : UserControl, IDialogControl
    {
        private readonly IRange _range;
        private readonly StackPanel _levels = new StackPanel();
        private readonly CheckBox _hasHeaders;
        private readonly CheckBox _caseSensitive;

        private static ResourceManager Resources
        {
            get { return UI.ResourceManagers.CustomSort; }
        }

        internal SortControl(IRange range, bool hasHeaders, bool caseSensitive)
        {
            _range = range;
            _hasHeaders = new CheckBox { Content = Resources.GetString("HasHeaders"), IsChecked = hasHeaders, Margin = new Thickness(0, 6, 0, 0) };
            _caseSensitive = new CheckBox { Content = Resources.GetString("CaseSensitive"), IsChecked = caseSensitive, Margin = new Thickness(0, 4, 0, 0) };
            _hasHeaders.Click += (s, e) => RenameColumns();

            var add = new Button { Content = Resources.GetString("AddLevel"), Padding = new Thickness(8, 2, 8, 2), Margin = new Thickness(0, 0, 6, 0) };
            add.Click += (s, e) => AddLevel();
            var delete = new Button { Content = Resources.GetString("DeleteLevel"), Padding = new Thickness(8, 2, 8, 2) };
            delete.Click += (s, e) =>
            {
                if (_levels.Children.Count > 1)
                {
                    _levels.Children.RemoveAt(_levels.Children.Count - 1);
                }
            };
            var buttons = new StackPanel { Orientation = Orientation.Horizontal, Margin = new Thickness(0, 0, 0, 6) };
            buttons.Children.Add(add);
            buttons.Children.Add(delete);

            var root = new StackPanel { MinWidth = 380 };
            root.Children.Add(buttons);
            root.Children.Add(_levels);
            root.Children.Add(_hasHeaders);
            root.Children.Add(_caseSensitive);
            Content = root;
            AddLevel();
        }

        /// <summary>
        /// What a column is called in the lists: its header text when the first row holds
        /// headers (and the text is not empty), else "Column" and its letter.
        /// </summary>
        private string ColumnName(int column)
        {
            if (_hasHeaders.IsChecked == true)
            {
                string text = _range.Worksheet.Cells[_range.Row, column].Text;
                if (!string.IsNullOrEmpty(text))
                {
                    return text;
                }
            }
            return string.Format(Resources.GetString("ColumnN"), ColumnLetters(column));
        }

        /// <summary>
        /// The letters of a column index (0 is A, 25 is Z, 26 is AA).
        /// </summary>
        internal static string ColumnLetters(int column)
        {
            string letters = string.Empty;
            for (int n = column + 1; n > 0; n = (n - 1) / 26)
            {
                letters = (char)('A' + (n - 1) % 26) + letters;
            }
            return letters;
        }

        private void AddLevel()
        {
            var columns = new ComboBox { MinWidth = 180, Margin = new Thickness(0, 0, 6, 0) };
            for (int column = _range.Column; column <= _range.Column2; column++)
            {
                columns.Items.Add(new ComboBoxItem { Content = ColumnName(column), Tag = column });
            }
            columns.SelectedIndex = Math.Min(_levels.Children.Count, columns.Items.Count - 1);
            var order = new ComboBox { MinWidth = 120 };
            order.Items.Add(new ComboBoxItem { Content = Resources.GetString("Ascending"), Tag = SortOrder.Ascending });
            order.Items.Add(new ComboBoxItem { Content = Resources.GetString("Descending"), Tag = SortOrder.Descending });
            order.SelectedIndex = 0;
            var row = new StackPanel { Orientation = Orientation.Horizontal, Margin = new Thickness(0, 2, 0, 2) };
            row.Children.Add(new TextBlock { Text = Resources.GetString(_levels.Children.Count == 0 ? "SortBy" : "ThenBy"), MinWidth = 60, VerticalAlignment = System.Windows.VerticalAlignment.Center });
            row.Children.Add(columns);
            row.Children.Add(order);
            _levels.Children.Add(row);
        }

        private void RenameColumns()
        {
            foreach (StackPanel row in _levels.Children)
            {
                foreach (ComboBoxItem item in ((ComboBox)row.Children[1]).Items)
                {
                    item.Content = ColumnName((int)item.Tag);
                }
            }
        }

        /// <summary>
        /// The levels in order; a column chosen again is sorted by its first level only.
        /// </summary>
        internal SortField[] GetSortFields()
        {
            var fields = new List<SortField>();
            var used = new HashSet<int>();
            foreach (StackPanel row in _levels.Children)
            {
                var column = ((ComboBox)row.Children[1]).SelectedItem as ComboBoxItem;
                var order = ((ComboBox)row.Children[2]).SelectedItem as ComboBoxItem;
                if (column != null && order != null && used.Add((int)column.Tag))
                {
                    fields.Add(new SortField((int)column.Tag, (SortOrder)order.Tag));
                }
            }
            return fields.ToArray();
        }

        public ICommand Command { get; set; }

        public object Value { get; set; }

        public bool ValidateValue()
        {
            return GetSortFields().Length > 0;
        }

        /// <summary>
        /// Sorts through the workbook's command manager, so the sort can be undone; a refused one
        /// shows its reason and the dialog stays open.
        /// </summary>
        public bool Execute()
        {
            SortField[] fields = GetSortFields();
            bool hasHeaders = _hasHeaders.IsChecked == true;
            bool caseSensitive = _caseSensitive.IsChecked == true;
            var sheet = (Worksheet)_range.Worksheet;
            var block = new Reference(_range.Row, _range.Column, _range.Row + _range.RowCount - 1, _range.Column + _range.ColumnCount - 1);
            if (!BuiltInCommands.Run(sheet, new StyleActionsCommand(sheet, new[] { block }, range => range.Sort(fields, hasHeaders, caseSensitive))))
            {
                return false;
            }
            Value = true;
            return true;
        }

        void IDialogControl.AttachToDialogWindow(DesignerDialogBase dialog)
        {
            dialog.Title = Resources.GetString("Title");
        }

        void IDialogControl.OnClosing()
        {
        }

        public void OnShown()
        {
        }
    }
}
