using System.Windows;
using System.Windows.Documents;
using System.Windows.Media;

namespace GrapeCity.Wpf.SpreadSheet.Controls
{
    /// <summary>
    /// Shows one element over an adorned element, placed where its layout says; the owner moves the
    /// element and calls InvalidateArrange.
    /// </summary>
    internal class GenericAdorner<T> : Adorner where T : UIElement
    {
        /// <summary>
        /// Decides where the adorner's element goes, in the adorned element's coordinates.
        /// </summary>
        internal interface IAdornerLayout
        {
            Rect GetAdornerElementBounds(T element);
        }

        private readonly IAdornerLayout _layout;
        private readonly T _element;

        internal GenericAdorner(UIElement adornedElement, IAdornerLayout layout, T element, bool isHitTestVisible)
            : base(adornedElement)
        {
            _layout = layout;
            _element = element;
            IsHitTestVisible = isHitTestVisible;
            AddVisualChild(element);
        }

        internal T Element => _element;

        protected override int VisualChildrenCount => 1;

        protected override Visual GetVisualChild(int index)
        {
            return _element;
        }

        protected override Size MeasureOverride(Size constraint)
        {
            _element.Measure(constraint);
            return AdornedElement.RenderSize;
        }

        protected override Size ArrangeOverride(Size finalSize)
        {
            _element.Arrange(_layout.GetAdornerElementBounds(_element));
            return finalSize;
        }
    }
}
