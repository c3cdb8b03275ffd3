using System;
using System.Resources;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using GrapeCity.Spreadsheet;
using GrapeCity.Spreadsheet.Commands;
using GrapeCity.Wpf.SpreadSheet.Controls;

namespace GrapeCity.Wpf.SpreadSheet.Dialogs
{
    /// <summary>
    /// The Create Table and Resize Table dialogs: the range of the table, typed as a reference
    /// on the active sheet (it starts as the selection, or the table's range), and for a new
    /// table whether its first row holds headers. OK creates the table, or gives the table its
    /// new range.
    /// </summary>
    internal class TableRangeControl : UserControl, IDialogControl
    {
        private readonly BelnoRex _spread;
        private readonly ITable _table;
        private readonly ResourceManager _resources;
        private readonly FormulaSelection _reference;
        private readonly CheckBox _hasHeaders;

        /// <summary>
        /// With a <paramref name="table"/> the control resizes it; without one it creates a table.
        /// </summary>
        internal TableRangeControl(BelnoRex spread, ITable table)
        {
            _spread = spread;
            _table = table;
            _resources = table == null ? UI.ResourceManagers.CreateTable : UI.ResourceManagers.ResizeTable;

            IRange start = table != null ? table.Range : spread.ActiveSheet.Range(BuiltInDialogs.SelectedRanges(spread)[0]);
            _reference = new FormulaSelection { MinWidth = 260, Text = "=" + start.Address(true, true, spread.Workbook.WorkbookSet.CalculationEngine.ReferenceStyle, false, null) };
            _hasHeaders = new CheckBox { Content = _resources.GetString("HasHeaders"), IsChecked = true, Margin = new Thickness(0, 8, 0, 0) };

            var root = new StackPanel { Margin = new Thickness(4) };
            root.Children.Add(new Label { Content = _resources.GetString("Prompt"), Target = _reference, Padding = new Thickness(0, 0, 0, 4) });
            root.Children.Add(_reference);
            if (table == null)
            {
                root.Children.Add(_hasHeaders);
            }
            else
            {
                root.Children.Add(new TextBlock { Text = _resources.GetString("Note"), TextWrapping = TextWrapping.Wrap, MaxWidth = 260, Margin = new Thickness(0, 8, 0, 0) });
            }
            Content = root;
        }

        public ICommand Command { get; set; }

        /// <summary>
        /// The table made or resized, after OK.
        /// </summary>
        public object Value { get; set; }

        /// <summary>
        /// The typed range on the active sheet; null (with a message) when it is no range.
        /// </summary>
        private IRange GetRange(bool showMessage)
        {
            string text = (_reference.Text ?? string.Empty).Trim().TrimStart('=');
            IRange range = null;
            if (text.Length > 0)
            {
                try
                {
                    range = _spread.ActiveSheet.Range(text);
                }
                catch (Exception)
                {
                    range = null;
                }
            }
            if (range == null && showMessage)
            {
                MessageBox.Show(_resources.GetString("InvalidReference"), UI.ResourceManagers.Constants.DefaultDialogTitle, MessageBoxButton.OK, MessageBoxImage.Warning);
                _reference.Focus();
                _reference.SelectAll();
            }
            return range;
        }

        public bool ValidateValue()
        {
            return GetRange(true) != null;
        }

        public bool Execute()
        {
            IRange range = GetRange(true);
            if (range == null)
            {
                return false;
            }
            // The change runs through the command manager, so it marks the document changed and
            // can be undone; a refused one shows its reason and the dialog stays open.
            var command = _table == null ? new TableActionsCommand(range, _hasHeaders.IsChecked == true) : new TableActionsCommand(_table, range);
            Workbook workbook = (Workbook)_spread.Workbook;
            var result = workbook.WorkbookSet.CommandManager.Execute(command, workbook, true);
            if (!result.Success)
            {
                BuiltInCommands.ShowRefusal(result.CustomData?.ToString());
                return false;
            }
            Value = command.Table;
            _spread.InvalidateLayout();
            return true;
        }

        void IDialogControl.AttachToDialogWindow(DesignerDialogBase dialog)
        {
            dialog.Title = _resources.GetString("Title");
        }

        void IDialogControl.OnClosing()
        {
        }

        public void OnShown()
        {
            _reference.Focus();
            _reference.SelectAll();
        }
    }
}
