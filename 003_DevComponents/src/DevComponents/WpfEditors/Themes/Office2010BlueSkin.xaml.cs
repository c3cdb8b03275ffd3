/*
 * A theme resource dictionary whose resources are defined in its XAML part and loaded by
 * InitializeComponent.
 */
using System.Windows;
using System.Windows.Controls;

namespace DevComponents.WpfEditors.Themes
{
    /// <summary>
    /// Interaction logic for Office2010BlueSkin.xaml
    /// </summary>
    public partial class Office2010BlueSkin : ResourceDictionary
    {
        public Office2010BlueSkin()
        {
            InitializeComponent();
        }
    }
}
