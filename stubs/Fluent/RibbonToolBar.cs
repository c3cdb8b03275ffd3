// Stands in for the Fluent ribbon library, which can't be had here: only what the designer uses.
using System.Windows;
using System.Windows.Controls;

namespace Fluent
{
    /// <summary>
    /// Lays out ribbon controls side by side inside a group box, drawn small.
    /// </summary>
    public class RibbonToolBar : ItemsControl
    {
        static RibbonToolBar()
        {
            var panel = new FrameworkElementFactory(typeof(StackPanel));
            panel.SetValue(StackPanel.OrientationProperty, Orientation.Horizontal);
            ItemsPanelProperty.OverrideMetadata(typeof(RibbonToolBar), new FrameworkPropertyMetadata(new ItemsPanelTemplate(panel)));
        }

        public RibbonToolBar()
        {
            // The controls in a tool bar are drawn small (icon only) unless they set a size of their own.
            SetValue(RibbonProperties.SizeProperty, RibbonControlSize.Small);
        }
    }
}
