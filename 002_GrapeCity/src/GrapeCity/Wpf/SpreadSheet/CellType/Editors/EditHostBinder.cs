using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;

namespace GrapeCity.Wpf.SpreadSheet.CellType.Editors
{
    /// <summary>
    /// Ties a cell editor to the part of it that takes the typing (its edit host): the drop-down
    /// keys typed in a combo box's text part reach the combo box, and focus given to the editor
    /// itself goes on to that part.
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

        /// <summary>
        /// For a mask made for a cell: keyboard focus given to the mask itself moves on to its
        /// input container, where typing happens.
        /// </summary>
        public static void ForwardFocusToEditHost(Control owner, Control editHost)
        {
            if (editHost == null)
            {
                return;
            }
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

        /// <summary>
        /// The element that holds the keyboard focus.
        /// </summary>
        public static DependencyObject GetFocusedElement()
        {
            return Keyboard.FocusedElement as DependencyObject;
        }

        /// <summary>
        /// Focus given to an editor goes on to the first element inside it that takes the
        /// keyboard (for a template editor, the first focusable control of its template); an
        /// editor with none keeps the focus.
        /// </summary>
        public static void HandleFocus(Control editor)
        {
            UIElement target = FindFocusTarget(editor, editor);
            if (target != null)
            {
                Keyboard.Focus(target);
            }
        }

        static UIElement FindFocusTarget(DependencyObject parent, Control editor)
        {
            int count = VisualTreeHelper.GetChildrenCount(parent);
            for (int i = 0; i < count; i++)
            {
                DependencyObject child = VisualTreeHelper.GetChild(parent, i);
                UIElement element = child as UIElement;
                if (element != null && element != editor && element.Focusable && element.IsEnabled && element.IsVisible
                    && KeyboardNavigation.GetIsTabStop(element))
                {
                    return element;
                }
                UIElement inner = FindFocusTarget(child, editor);
                if (inner != null)
                {
                    return inner;
                }
            }
            return null;
        }
    }
}
