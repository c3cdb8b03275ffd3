using System.Windows;
using System.Windows.Controls;

namespace GrapeCity.Wpf.SpreadSheet.Views.Spreadsheet
{
    /// <summary>
    /// A layer child that stands in for the element it holds; CellPresenter is that element.
    /// </summary>
    internal abstract class IndexedControlWrapper : Panel
    {
        internal abstract UIElement CellPresenter { get; }
    }

    /// <summary>
    /// Carries the index for an element that has none of its own: the element is its only child
    /// and fills it.
    /// </summary>
    internal sealed class IndexedControlPresenter : IndexedControlWrapper, IIndexedControlPresenter
    {
        private int _index;

        private IndexedControlPresenter()
        {
        }

        public int Index => _index;

        internal override UIElement CellPresenter => Children.Count > 0 ? Children[0] : null;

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
