// Stands in for the Fluent ribbon library, which can't be had here: only what the designer uses.
using System.Windows.Controls;
using System.Windows.Media;

namespace Fluent
{
    /// <summary>
    /// The panel of a ribbon tab that lays its group boxes side by side. Its empty space takes clicks.
    /// </summary>
    public class RibbonGroupsContainer : StackPanel
    {
        public RibbonGroupsContainer()
        {
            Orientation = Orientation.Horizontal;
            Background = Brushes.Transparent;
        }
    }
}
