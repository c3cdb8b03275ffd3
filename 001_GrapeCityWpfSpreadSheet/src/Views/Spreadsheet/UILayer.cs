using System.Windows;
using System.Windows.Controls;

namespace GrapeCity.Wpf.SpreadSheet.Views.Spreadsheet
{
    /// <summary>
    /// One layer of a viewport (grid lines, borders, cell content, selection, ...). A layer builds
    /// its children for a range of view cells in Draw, removes them in Clear, and after a scroll
    /// updates only the rows or columns that left or entered the view.
    /// </summary>
    internal abstract class UILayer : Panel
    {
        private protected readonly Viewport _viewport;

        protected UILayer(Viewport viewport)
        {
            _viewport = viewport;
        }

        internal Viewport Viewport => _viewport;

        internal BelnoRex Spread => _viewport.Spread;

        /// <summary>
        /// Gets the worksheet the layer's viewport shows.
        /// </summary>
        internal GrapeCity.Spreadsheet.Worksheet Worksheet => _viewport.Worksheet;

        /// <summary>
        /// Removes what the layer shows for the view cells row..row2, column..column2.
        /// </summary>
        public abstract void Clear(int row, int column, int row2, int column2);

        /// <summary>
        /// Builds what the layer shows for the view cells row..row2, column..column2, stopping once
        /// availableSize is filled.
        /// </summary>
        public abstract void Draw(PaintingContext context, int row, int column, int row2, int column2, Size availableSize);

        /// <summary>
        /// Updates the layer after the view moved from oldIndex..oldIndex2 to newIndex..newIndex2
        /// (columns when isHorizontal, otherwise rows). The base rebuilds the layer.
        /// </summary>
        public virtual void Scroll(PaintingContext context, int oldIndex, int oldIndex2, int newIndex, int newIndex2, bool isHorizontal, double offset = 0)
        {
            Refresh();
        }

        /// <summary>
        /// Rebuilds the layer for the whole view of its viewport.
        /// </summary>
        internal virtual void Refresh()
        {
            Viewport viewport = _viewport;
            Children.Clear();
            Draw(new PaintingContext(viewport), viewport.Row, viewport.Column, viewport.Row2, viewport.Column2,
                new Size(double.MaxValue, double.MaxValue));
            InvalidateMeasure();
            InvalidateArrange();
        }

        protected override Size MeasureOverride(Size availableSize)
        {
            foreach (UIElement child in Children)
            {
                child.Measure(availableSize);
            }
            return new Size(
                double.IsInfinity(availableSize.Width) ? 0 : availableSize.Width,
                double.IsInfinity(availableSize.Height) ? 0 : availableSize.Height);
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
