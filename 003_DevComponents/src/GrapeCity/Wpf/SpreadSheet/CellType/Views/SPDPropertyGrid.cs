using DevComponents.WPF.Controls;

namespace GrapeCity.Wpf.SpreadSheet.CellType.Views
{
    /// <summary>
    /// The property grid the collection editor shows the selected item in: the control library's
    /// grid, with its style.
    /// </summary>
    public class SPDPropertyGrid : PropertyGrid
    {
    }
}
