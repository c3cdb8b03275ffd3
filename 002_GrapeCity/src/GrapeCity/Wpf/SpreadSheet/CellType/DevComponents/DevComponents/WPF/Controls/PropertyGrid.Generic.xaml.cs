using System.Windows;
using System.Windows.Controls;
using GrapeCity.Wpf.SpreadSheet.CellType.DevComponents.DevComponents.WPF.Controls;

namespace GrapeCity.Wpf.SpreadSheet.CellType.DevComponents.DevComponents.WPF.Controls
{
    public partial class PropertyGridStyle : ResourceDictionary
    {
    }
}
