using System.Windows.Controls;
using System.Windows.Input;

namespace GrapeCity.Wpf.SpreadSheet.Design.Controls
{
    /// <summary>
    /// The scroll viewer around the cell-style gallery. It scrolls vertically only, and leaves the
    /// arrow and paging keys to the gallery, which moves its highlight with them and scrolls this
    /// viewer itself.
    /// </summary>
    internal class CustomScrollViewer : ScrollViewer
    {
        public CustomScrollViewer()
        {
            HorizontalScrollBarVisibility = ScrollBarVisibility.Disabled;
            VerticalScrollBarVisibility = ScrollBarVisibility.Auto;
            Focusable = false;
        }

        protected override void OnKeyDown(KeyEventArgs e)
        {
        }
    }
}
