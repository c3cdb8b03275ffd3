// Stands in for the Fluent ribbon library, which can't be had here: only what the designer uses.
using System.Collections.ObjectModel;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Markup;

namespace Fluent
{
    /// <summary>
    /// A ribbon tab: its header sits in the tab strip and its group boxes are laid side by side as
    /// the tab's content.
    /// </summary>
    [ContentProperty("Groups")]
    public class RibbonTabItem : TabItem
    {
        private readonly ObservableCollection<RibbonGroupBox> _groups = new ObservableCollection<RibbonGroupBox>();

        public RibbonTabItem()
        {
            var panel = new FrameworkElementFactory(typeof(StackPanel));
            panel.SetValue(StackPanel.OrientationProperty, Orientation.Horizontal);
            Content = new ItemsControl { ItemsSource = _groups, ItemsPanel = new ItemsPanelTemplate(panel), Focusable = false };
        }

        public ObservableCollection<RibbonGroupBox> Groups
        {
            get { return _groups; }
        }
    }
}
