/*
 * A theme resource dictionary whose resources are defined in its XAML part and loaded by
 * InitializeComponent.
 */
using System.Windows;
using System.Windows.Controls;

namespace DevComponents.WpfEditors.Themes
{
    /// <summary>
    /// Interaction logic for Office2010SilverSkin.xaml
    /// </summary>
    public partial class Office2010SilverSkin : ResourceDictionary
    {
        public Office2010SilverSkin()
        {
            InitializeComponent();
        }
    }
}
