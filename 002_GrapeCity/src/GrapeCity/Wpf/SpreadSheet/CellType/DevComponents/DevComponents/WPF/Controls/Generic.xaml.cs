using System.Windows;
using System.Windows.Controls;

namespace DevComponents.WPF.Controls
{
    public partial class GenericStyle : ResourceDictionary
    {
    }
}
