using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

namespace GrapeCity.Wpf.SpreadSheet.CellType.Editors
{
    /// <summary>
    /// Ties a combo box's text part (its edit host) to the combo box: the drop-down keys typed in
    /// the text part reach the combo box, and focus given to the combo box goes on to the text part.
    /// </summary>
    internal static class EditHostBinder
    {
        /// <summary>
        /// F4 and Alt+Up/Down typed in the edit host open or close the combo box's drop-down; the
        /// spin commands go to the combo box.
        /// </summary>
        public static void SetCommandHandle(GcComboBox owner, Control editHost)
        {
            editHost.PreviewKeyDown += (sender, e) =>
            {
                Key key = e.Key == Key.System ? e.SystemKey : e.Key;
                if (key == Key.F4 || ((key == Key.Down || key == Key.Up) && (Keyboard.Modifiers & ModifierKeys.Alt) != 0))
                {
                    owner.ToggleDropDownByUser();
                    e.Handled = true;
                }
            };
            editHost.CommandBindings.Add(new CommandBinding(GcComboBox.SpinUpCommand, (sender, e) => GcComboBox.SpinUpCommand.Execute(null, owner), (sender, e) => e.CanExecute = GcComboBox.SpinUpCommand.CanExecute(null, owner)));
            editHost.CommandBindings.Add(new CommandBinding(GcComboBox.SpinDownCommand, (sender, e) => GcComboBox.SpinDownCommand.Execute(null, owner), (sender, e) => e.CanExecute = GcComboBox.SpinDownCommand.CanExecute(null, owner)));
        }

        /// <summary>
        /// For a cell editor: the commands as above, and keyboard focus given to the combo box
        /// itself moves on to the text part, where typing happens.
        /// </summary>
        public static void InitTextBox(GcComboBox owner, Control editHost)
        {
            SetCommandHandle(owner, editHost);
            owner.GotKeyboardFocus += (sender, e) =>
            {
                if (e.NewFocus == owner && editHost.Focusable && editHost.IsVisible)
                {
                    editHost.Focus();
                }
            };
            if (owner.IsKeyboardFocused)
            {
                editHost.Focus();
            }
        }
    }
}
