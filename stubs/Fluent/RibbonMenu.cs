// Stands in for the Fluent ribbon library, which can't be had here: only what the designer uses.
using System.Windows.Controls;

namespace Fluent
{
    /// <summary>
    /// A list of menu items shown inside another control's drop-down (a ribbon combo box's menu).
    /// </summary>
    public class RibbonMenu : ItemsControl
    {
    }
}
