using System.ComponentModel;
using System.Windows;
using System.Windows.Controls;

namespace DevComponents.WpfEditors
{
    /// <summary>
    /// The close button of a SuperTabItem's header; its template runs SuperTabItem.CloseTab.
    /// </summary>
    [DesignTimeVisible(false)]
    public class TabCloseButton : Button
    {
        static TabCloseButton()
        {
            DefaultStyleKeyProperty.OverrideMetadata(typeof(TabCloseButton), new FrameworkPropertyMetadata(typeof(TabCloseButton)));
            CommandProperty.OverrideMetadata(typeof(TabCloseButton), new FrameworkPropertyMetadata(SuperTabItem.CloseTab));
        }
    }
}
