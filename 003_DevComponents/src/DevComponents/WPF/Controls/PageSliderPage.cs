/*
 * Declares an ItemsControl whose only added behaviour is directing WPF's default-style lookup to
 * the theme style keyed by PageSliderPage, so its look comes entirely from that style.
 */
using System.Windows.Controls;
using DevComponents.WPF.Controls;
using System.Windows;
#nullable disable
namespace DevComponents.WPF.Controls
{
    [global::System.ComponentModel.DesignTimeVisible(false)]
    public class PageSliderPage : System.Windows.Controls.ItemsControl
    {
        static PageSliderPage()
        {
            global::System.Windows.FrameworkElement.DefaultStyleKeyProperty.OverrideMetadata(typeof(PageSliderPage), new global::System.Windows.FrameworkPropertyMetadata(typeof(PageSliderPage)));
        }
    }
}
