// Stands in for the Fluent ribbon library, which can't be had here: only what the designer uses.
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;

namespace Fluent
{
    /// <summary>
    /// A list of gallery items laid out in rows by a gallery panel (MaxItemsInRow items at most);
    /// GroupBy names the item property (for example "Group") whose value groups them under a
    /// caption. An unselectable gallery keeps no selection; its items are only clicked.
    /// </summary>
    public class Gallery : ListBox
    {
        public static readonly DependencyProperty GroupByProperty =
            DependencyProperty.Register("GroupBy", typeof(string), typeof(Gallery), new FrameworkPropertyMetadata(null, OnGroupByChanged));

        public static readonly DependencyProperty MaxItemsInRowProperty =
            DependencyProperty.Register("MaxItemsInRow", typeof(int), typeof(Gallery), new FrameworkPropertyMetadata(0, FrameworkPropertyMetadataOptions.AffectsMeasure));

        public static readonly DependencyProperty SelectableProperty =
            DependencyProperty.Register("Selectable", typeof(bool), typeof(Gallery), new FrameworkPropertyMetadata(true, OnSelectableChanged));

        static Gallery()
        {
            ItemsPanelProperty.OverrideMetadata(typeof(Gallery), new FrameworkPropertyMetadata(new ItemsPanelTemplate(new FrameworkElementFactory(typeof(GalleryPanel)))));
        }

        public string GroupBy
        {
            get { return (string)GetValue(GroupByProperty); }
            set { SetValue(GroupByProperty, value); }
        }

        public int MaxItemsInRow
        {
            get { return (int)GetValue(MaxItemsInRowProperty); }
            set { SetValue(MaxItemsInRowProperty, value); }
        }

        public bool Selectable
        {
            get { return (bool)GetValue(SelectableProperty); }
            set { SetValue(SelectableProperty, value); }
        }

        protected override void OnSelectionChanged(SelectionChangedEventArgs e)
        {
            // An unselectable gallery only runs its items' clicks; any selection is dropped again.
            if (!Selectable && SelectedIndex >= 0)
            {
                SetCurrentValue(SelectedIndexProperty, -1);
                return;
            }

            base.OnSelectionChanged(e);
        }

        protected override DependencyObject GetContainerForItemOverride()
        {
            return new GalleryItem();
        }

        protected override bool IsItemItsOwnContainerOverride(object item)
        {
            return item is GalleryItem;
        }

        private static void OnGroupByChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var gallery = (Gallery)d;
            gallery.Items.GroupDescriptions.Clear();
            gallery.GroupStyle.Clear();
            if (!string.IsNullOrEmpty((string)e.NewValue))
            {
                gallery.Items.GroupDescriptions.Add(new PropertyGroupDescription((string)e.NewValue));
                var caption = new FrameworkElementFactory(typeof(TextBlock));
                caption.SetBinding(TextBlock.TextProperty, new Binding("Name"));
                caption.SetValue(TextBlock.FontWeightProperty, FontWeights.Bold);
                caption.SetValue(FrameworkElement.MarginProperty, new Thickness(4, 4, 4, 2));
                gallery.GroupStyle.Add(new GroupStyle { HeaderTemplate = new DataTemplate { VisualTree = caption } });
            }
        }

        private static void OnSelectableChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var gallery = (Gallery)d;
            if (!(bool)e.NewValue)
            {
                gallery.SetCurrentValue(SelectedIndexProperty, -1);
            }
        }
    }
}
