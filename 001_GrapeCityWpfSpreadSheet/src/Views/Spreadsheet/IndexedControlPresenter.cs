using System.Windows;
using System.Windows.Controls;

namespace GrapeCity.Wpf.SpreadSheet.Views.Spreadsheet
{
    /// <summary>
    /// Carries the index for an element that has none of its own: the element is its only child
    /// and fills it.
    /// </summary>
    internal sealed class IndexedControlPresenter : Panel, IIndexedControlPresenter
    {
        private int _index;

        private IndexedControlPresenter()
        {
        }

        public int Index => _index;

        public void SetIndex(int index)
        {
            _index = index;
        }

        internal static IndexedControlPresenter Wrap(UIElement element, int index)
        {
            var presenter = new IndexedControlPresenter();
            presenter._index = index;
            if (element != null)
            {
                presenter.Children.Add(element);
            }
            return presenter;
        }

        protected override Size MeasureOverride(Size availableSize)
        {
            foreach (UIElement child in Children)
            {
                child.Measure(availableSize);
            }
            return availableSize;
        }

        protected override Size ArrangeOverride(Size finalSize)
        {
            foreach (UIElement child in Children)
            {
                child.Arrange(new Rect(finalSize));
            }
            return finalSize;
        }
    }
}
