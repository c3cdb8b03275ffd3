// Stands in for the Fluent ribbon library, which can't be had here: only what the designer uses.
using System.Windows;
using System.Windows.Controls.Primitives;

namespace Fluent
{
    /// <summary>
    /// The backstage page: buttons and tab items listed down the left side, and the content of the
    /// selected tab item beside them. Only tab items can be selected; the first is selected when
    /// none is.
    /// </summary>
    public class BackstageTabControl : Selector
    {
        static BackstageTabControl()
        {
            DefaultStyleKeyProperty.OverrideMetadata(typeof(BackstageTabControl), new FrameworkPropertyMetadata(typeof(BackstageTabControl)));
        }

        protected override bool IsItemItsOwnContainerOverride(object item)
        {
            return item is UIElement;
        }

        protected override void OnItemsChanged(System.Collections.Specialized.NotifyCollectionChangedEventArgs e)
        {
            base.OnItemsChanged(e);
            if (SelectedIndex < 0)
            {
                foreach (object item in Items)
                {
                    if (item is BackstageTabItem)
                    {
                        SetCurrentValue(SelectedItemProperty, item);
                        break;
                    }
                }
            }
        }
    }
}
