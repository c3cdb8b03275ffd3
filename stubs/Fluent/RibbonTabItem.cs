// Stands in for the Fluent ribbon library, which can't be had here: only what the designer uses.
using System.Collections.ObjectModel;
using System.Collections.Specialized;
using System.Windows.Controls;
using System.Windows.Markup;

namespace Fluent
{
    /// <summary>
    /// A ribbon tab: its header sits in the tab strip and its group boxes, kept in a groups
    /// container as the tab's content, are laid side by side. The groups are logical children of
    /// that container, so a walk of the logical tree from the tab reaches every control in them.
    /// </summary>
    [ContentProperty("Groups")]
    public class RibbonTabItem : TabItem
    {
        private readonly ObservableCollection<RibbonGroupBox> _groups = new ObservableCollection<RibbonGroupBox>();

        private readonly RibbonGroupsContainer _container = new RibbonGroupsContainer();

        public RibbonTabItem()
        {
            Content = _container;
            _groups.CollectionChanged += OnGroupsChanged;
        }

        public ObservableCollection<RibbonGroupBox> Groups
        {
            get { return _groups; }
        }

        private void OnGroupsChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            _container.Children.Clear();
            foreach (RibbonGroupBox group in _groups)
            {
                _container.Children.Add(group);
            }
        }
    }
}
