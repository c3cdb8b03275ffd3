/*
 * A theme resource dictionary whose resources are defined in its XAML part and loaded by
 * InitializeComponent.
 */
using System.Windows;
using System.Windows.Controls;

namespace DevComponents.WpfEditors.Themes
{
    /// <summary>
    /// Interaction logic for Office2007SilverSkin.xaml
    /// </summary>
    public partial class Office2007SilverSkin : ResourceDictionary
    {
        public Office2007SilverSkin()
        {
            InitializeComponent();
        }
    }
}
