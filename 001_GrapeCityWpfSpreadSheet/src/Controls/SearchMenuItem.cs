using System.Windows.Controls;
using System.Windows.Input;

namespace GrapeCity.Wpf.SpreadSheet.Controls
{
    /// <summary>
    /// The last item of a filter menu, holding the <see cref="AutoFilterEditor"/> as its header. It
    /// stays open when clicked, never takes the focus from the editor, and leaves the keys typed
    /// into the editor's boxes and list to them.
    /// </summary>
    internal class SearchMenuItem : MenuItem
    {
        public SearchMenuItem()
        {
            StaysOpenOnClick = true;
            Focusable = false;
        }

        protected override void OnKeyDown(KeyEventArgs e)
        {
            // A menu item takes Enter, Space and the arrows for itself; inside the editor they
            // belong to the box, check box or button that has the focus.
            if (e.OriginalSource != this)
            {
                return;
            }
            base.OnKeyDown(e);
        }
    }
}
