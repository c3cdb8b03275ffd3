using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

namespace GrapeCity.Wpf.SpreadSheet.Controls
{
    /// <summary>
    /// The drop-down of a filter button: sort, color and condition items above the value list of
    /// an <see cref="AutoFilterEditor"/>. On opening, the editor's search box takes the keyboard,
    /// and keys typed into any box of the menu stay with that box instead of moving through the
    /// items.
    /// </summary>
    internal class FilterContextMenu : ContextMenu
    {
        protected override void OnOpened(RoutedEventArgs e)
        {
            base.OnOpened(e);
            foreach (object item in Items)
            {
                if (item is SearchMenuItem search && search.Header is AutoFilterEditor editor)
                {
                    Dispatcher.BeginInvoke(new System.Action(editor.FocusSearch), System.Windows.Threading.DispatcherPriority.Input);
                    break;
                }
            }
        }

        protected override void OnKeyDown(KeyEventArgs e)
        {
            // Up and down still move through the items; any other key typed in a box is the box's.
            if (e.OriginalSource is TextBox && e.Key != Key.Up && e.Key != Key.Down && e.Key != Key.Escape)
            {
                return;
            }
            base.OnKeyDown(e);
        }

        /// <summary>
        /// Closes the menu with any submenu it has open.
        /// </summary>
        internal void Close()
        {
            IsOpen = false;
        }
    }
}
