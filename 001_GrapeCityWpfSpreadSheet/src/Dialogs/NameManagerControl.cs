/*
 * Lists the workbook's defined names in a two-column list and lets the user add one through a
 * nested New Name dialog or delete the selected one after a confirmation. Every add or delete sets
 * _changed and rebuilds the list from the workbook through Reload. Execute and OnClosing both copy
 * _changed into Value, so the caller learns of changes however the dialog ends. The Delete button
 * is enabled only while a row is selected.
 */
using System;
using System.Resources;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using GrapeCity.Spreadsheet;
using GrapeCity.Wpf.SpreadSheet.Services;

namespace GrapeCity.Wpf.SpreadSheet.Dialogs
{
    /// <summary>
    /// The Name Manager: the workbook's names with what they refer to; New opens the New Name
    /// dialog and Delete removes the chosen name. The dialog's value is true when a name was
    /// added or deleted.
    /// </summary>
    internal class NameManagerControl : UserControl, IDialogControl
    {
        /// <summary>
        /// A name as the list shows it.
        /// </summary>
        private sealed class NameRow
        {
            /// <summary>
            /// The workbook's own name object, kept so Delete_Click can act on it. Name and
            /// RefersTo are copies taken when the row was made, and the two columns bind to them.
            /// </summary>
            public IName DefinedName { get; set; }

            public string Name { get; set; }

            public string RefersTo { get; set; }
        }

        private readonly BelnoRex _spread;
        private readonly ListView _names;
        private readonly Button _delete;
        /// <summary>
        /// Set by the first successful add or delete and never cleared, so a later cancelled action
        /// leaves it true.
        /// </summary>
        private bool _changed;

        private static ResourceManager Resources
        {
            get { return UI.ResourceManagers.NameManager; }
        }

        internal NameManagerControl(BelnoRex spread)
        {
            _spread = spread;
            var view = new GridView();
            view.Columns.Add(new GridViewColumn { Header = Resources.GetString("Column.Name"), DisplayMemberBinding = new System.Windows.Data.Binding("Name"), Width = 160 });
            view.Columns.Add(new GridViewColumn { Header = Resources.GetString("Column.RefersTo"), DisplayMemberBinding = new System.Windows.Data.Binding("RefersTo"), Width = 260 });
            _names = new ListView { View = view, Height = 220, SelectionMode = SelectionMode.Single };

            var add = new Button { Content = Resources.GetString("New"), Padding = new Thickness(8, 2, 8, 2), Margin = new Thickness(0, 0, 6, 0) };
            add.Click += New_Click;
            _delete = new Button { Content = Resources.GetString("Delete"), Padding = new Thickness(8, 2, 8, 2), IsEnabled = false };
            _delete.Click += Delete_Click;
            // Also fires when Reload clears the items, so Delete is disabled again after every
            // rebuild.
            _names.SelectionChanged += (s, e) => _delete.IsEnabled = _names.SelectedItem != null;

            var buttons = new StackPanel { Orientation = Orientation.Horizontal, Margin = new Thickness(0, 0, 0, 6) };
            buttons.Children.Add(add);
            buttons.Children.Add(_delete);
            var root = new DockPanel();
            DockPanel.SetDock(buttons, Dock.Top);
            root.Children.Add(buttons);
            root.Children.Add(_names);
            Content = root;
            // Runs last, once _names exists, to fill the list for the first time.
            Reload();
        }

        private void Reload()
        {
            // The rows are rebuilt from the workbook rather than patched, so the list mirrors its
            // names and any selection is dropped.
            _names.Items.Clear();
            foreach (IName name in _spread.Workbook.Names)
            {
                _names.Items.Add(new NameRow { DefinedName = name, Name = name.Name, RefersTo = name.RefersTo });
            }
        }

        private void New_Click(object sender, RoutedEventArgs e)
        {
            // Only the first of the selected ranges is passed to the New Name dialog, resolved as
            // a range of the active sheet.
            IRange selection = _spread.ActiveSheet.Range(BuiltInDialogs.SelectedRanges(_spread)[0]);
            var dialog = new DesignerDialog(new DefineNameControl(_spread, null, CellReference.Empty, selection));
            DialogOwner.Assign(dialog, this);
            // The list is reloaded and _changed set only when the nested dialog reports success,
            // so a cancelled New Name changes nothing here.
            if (dialog.ShowDialog())
            {
                _changed = true;
                Reload();
            }
        }

        private void Delete_Click(object sender, RoutedEventArgs e)
        {
            // Returns quietly when no row is selected.
            var row = _names.SelectedItem as NameRow;
            if (row == null)
            {
                return;
            }
            IName name = row.DefinedName;
            // The ConfirmDelete text is formatted with the name; any answer but OK leaves the name
            // in place.
            if (MessageBox.Show(string.Format(Resources.GetString("ConfirmDelete"), name.Name), UI.ResourceManagers.Constants.DefaultDialogTitle,
                MessageBoxButton.OKCancel, MessageBoxImage.Question) != MessageBoxResult.OK)
            {
                return;
            }
            name.Delete();
            _changed = true;
            Reload();
        }

        public ICommand Command { get; set; }

        public object Value { get; set; }

        public bool ValidateValue()
        {
            return true;
        }

        public bool Execute()
        {
            // Reports whether anything changed while the dialog was open, not only during this
            // call.
            Value = _changed;
            return true;
        }

        void IDialogControl.AttachToDialogWindow(DesignerDialogBase dialog)
        {
            dialog.Title = Resources.GetString("Title");
        }

        /// <summary>
        /// Closing the window keeps what was added and deleted, so its value tells about them
        /// even when the dialog was closed without OK.
        /// </summary>
        void IDialogControl.OnClosing()
        {
            Value = _changed;
        }

        public void OnShown()
        {
        }
    }
}
