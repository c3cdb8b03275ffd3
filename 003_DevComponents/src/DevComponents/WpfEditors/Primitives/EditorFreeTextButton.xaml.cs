/*
 * An editor button with no added members; its content and look are defined in its XAML part, which
 * the constructor loads through InitializeComponent.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Threading;
using System.ComponentModel;

namespace DevComponents.WpfEditors.Primitives
{
    /// <summary>
    /// Interaction logic for EditorFreeTextButton.xaml
    /// </summary>
    [DesignTimeVisible(false)]
    public partial class EditorFreeTextButton : EditorButton
    {
        public EditorFreeTextButton()
        {
            InitializeComponent();
        }
    }
}
