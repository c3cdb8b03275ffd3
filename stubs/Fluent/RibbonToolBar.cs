// Stands in for the Fluent ribbon library, which can't be had here: only what the designer uses.
using System.Windows;
using System.Windows.Controls;

namespace Fluent
{
    /// <summary>
    /// Lays out small ribbon controls side by side inside a group box.
    /// </summary>
    public class RibbonToolBar : ItemsControl
    {
        static RibbonToolBar()
        {
            var panel = new FrameworkElementFactory(typeof(StackPanel));
            panel.SetValue(StackPanel.OrientationProperty, Orientation.Horizontal);
            ItemsPanelProperty.OverrideMetadata(typeof(RibbonToolBar), new FrameworkPropertyMetadata(new ItemsPanelTemplate(panel)));
        }
    }
}
