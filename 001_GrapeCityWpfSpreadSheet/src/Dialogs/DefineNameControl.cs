using System;
using System.Resources;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using GrapeCity.Spreadsheet;
using GrapeCity.Wpf.SpreadSheet.Controls;

namespace GrapeCity.Wpf.SpreadSheet.Dialogs
{
    /// <summary>
    /// The New Name dialog: a workbook name and the reference or formula it stands for, which
    /// starts as the selection. OK adds the name; the dialog's value is then true.
    /// </summary>
    internal class DefineNameControl : UserControl, IDialogControl
    {
        private readonly BelnoRex _spread;
        private readonly TextBox _name;
        private readonly FormulaSelection _refersTo;

        private static ResourceManager Resources
        {
            get { return UI.ResourceManagers.DefineNameControl; }
        }

        internal DefineNameControl(BelnoRex spread, string name, CellReference baseCell, IRange range)
        {
            _spread = spread;
            _name = new TextBox { Text = name ?? string.Empty, MinWidth = 240 };
            // Without a base cell the reference is absolute; with one it is written relative, as
            // a name made while editing a formula is. A name refers to its cells with their sheet.
            bool absolute = baseCell.Equals(CellReference.Empty);
            string reference = range != null ? range.Address(absolute, absolute, spread.Workbook.WorkbookSet.CalculationEngine.ReferenceStyle, true, null) : string.Empty;
            _refersTo = new FormulaSelection { Text = "=" + reference };

            var grid = new Grid { Margin = new Thickness(4) };
            grid.ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Auto });
            grid.ColumnDefinitions.Add(new ColumnDefinition());
            AddRow(grid, 0, "lblName.Text", _name);
            AddRow(grid, 1, "lblRefersTo.Text", _refersTo);
            Content = grid;
        }

        private static void AddRow(Grid grid, int row, string labelKey, Control input)
        {
            grid.RowDefinitions.Add(new RowDefinition { Height = GridLength.Auto });
            var label = new Label { Content = Resources.GetString(labelKey), Target = input };
            input.Margin = new Thickness(0, 2, 0, 2);
            Grid.SetRow(label, row);
            Grid.SetRow(input, row);
            Grid.SetColumn(input, 1);
            grid.Children.Add(label);
            grid.Children.Add(input);
        }

        public ICommand Command { get; set; }

        public object Value { get; set; }

        /// <summary>
        /// A name must be given and not yet be used in the workbook, and it must refer to something.
        /// </summary>
        public bool ValidateValue()
        {
            string error = null;
            Control focus = _name;
            if (string.IsNullOrWhiteSpace(_name.Text))
            {
                error = Resources.GetString("EmptyName");
            }
            else if (_spread.Workbook.Names[_name.Text.Trim()] != null)
            {
                error = Resources.GetString("DuplicateName");
            }
            else if (string.IsNullOrWhiteSpace(_refersTo.Text) || _refersTo.Text.Trim() == "=")
            {
                error = Resources.GetString("EmptyReference");
                focus = _refersTo;
            }
            if (error != null)
            {
                MessageBox.Show(error, UI.ResourceManagers.Constants.DefaultDialogTitle, MessageBoxButton.OK, MessageBoxImage.Warning);
                focus.Focus();
                return false;
            }
            return true;
        }

        public bool Execute()
        {
            try
            {
                _spread.Workbook.Names.Add(_name.Text.Trim(), _refersTo.Text.Trim());
            }
            catch (Exception ex)
            {
                MessageBox.Show(ex.Message, UI.ResourceManagers.Constants.DefaultDialogTitle, MessageBoxButton.OK, MessageBoxImage.Warning);
                _name.Focus();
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
            _name.Focus();
        }
    }
}
