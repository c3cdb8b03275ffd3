/*
 * A theme resource dictionary whose resources are defined in its XAML part and loaded by
 * InitializeComponent.
 */
using System.Windows;
using System.Windows.Controls;

namespace DevComponents.WpfEditors.Themes
{
    /// <summary>
    /// Interaction logic for Office2010BlackSkin.xaml
    /// </summary>
    public partial class Office2010BlackSkin : ResourceDictionary
    {
        public Office2010BlackSkin()
        {
            InitializeComponent();
        }
    }
}
