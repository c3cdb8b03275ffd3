/*
 * A list box whose item containers are SelectableItem instances, so each generated item gets the
 * click-mode, toggle and highlight behavior, styled by this type's default style.
 */
using System.ComponentModel;
using System.Windows;
using System.Windows.Controls;

namespace DevComponents.WPF.Controls
{
    [DesignTimeVisible(false)]
    public class SelectableItemBox : ListBox
    {
        static SelectableItemBox()
        {
            DefaultStyleKeyProperty.OverrideMetadata(typeof(SelectableItemBox), new FrameworkPropertyMetadata(typeof(SelectableItemBox)));
        }

        protected override DependencyObject GetContainerForItemOverride()
        {
            return new SelectableItem();
        }
    }
}
