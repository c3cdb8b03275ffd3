using System;
using System.Windows;
using GrapeCity.Wpf.SpreadSheet.Controls;
using Size = System.Windows.Size;

namespace GrapeCity.Wpf.SpreadSheet.Views.Spreadsheet
{
    /// <summary>
    /// The grab areas on the dividers of a header: one <see cref="HeaderResizer"/> at the end of each
    /// shown column (or row), plus one at the leading edge. A divider after hidden columns shows
    /// the zero indicator, so the hidden columns can be dragged open again. The layer made for the
    /// top of merged header cells (IsOnTopMergedLayer) sits above them.
    /// </summary>
    internal sealed class HeaderResizerLayer : UILayer
    {
        private readonly bool _isColumnHeader;

        public HeaderResizerLayer(HeaderViewport viewport, bool isColumnHeader, bool isOnTopMergedLayer)
            : base(viewport)
        {
            _isColumnHeader = isColumnHeader;
            IsOnTopMergedLayer = isOnTopMergedLayer;
        }

        internal bool IsOnTopMergedLayer { get; }

        private HeaderViewport HeaderViewport => (HeaderViewport)Viewport;

        public override void Draw(PaintingContext context, int row, int column, int row2, int column2, Size availableSize)
        {
            Children.Clear();
            HeaderViewport viewport = HeaderViewport;
            LayoutData layoutData = Spread.LayoutData;
            LayoutModel model = _isColumnHeader
                ? layoutData.GetColumnLayoutModel(ViewportType.Cell)
                : layoutData.GetRowLayoutModel(ViewportType.Cell);
            int first = _isColumnHeader ? viewport.Column : Math.Max(viewport.Row, 0);
            int last = Math.Min(_isColumnHeader ? viewport.Column2 : viewport.Row2, model.Count - 1);
            if (viewport.ShowHeaderResizerOnly)
            {
                Children.Add(new HeaderResizer(viewport, _isColumnHeader, -1, false, true, true));
                return;
            }
            if (first == 0)
            {
                // Hidden leading columns can be opened from the leading edge.
                bool leadingHidden = model.Count > 0 && model.GetModelIndex(0) > 0;
                Children.Add(new HeaderResizer(viewport, _isColumnHeader, -1, leadingHidden, IsOnTopMergedLayer, leadingHidden));
            }
            for (int i = first; i <= last; i++)
            {
                LayoutItem item = model[i];
                bool hiddenAfter = i + 1 < model.Count
                    ? model.GetModelIndex(i + 1) > model.GetModelIndex(i) + 1
                    : false;
                var resizer = new HeaderResizer(viewport, _isColumnHeader, i, hiddenAfter, IsOnTopMergedLayer, item.Resizable);
                resizer.SetIndex(i);
                Children.Add(resizer);
            }
            InvalidateMeasure();
        }

        public override void Clear(int row, int column, int row2, int column2)
        {
            Children.Clear();
        }

        protected override Size MeasureOverride(Size availableSize)
        {
            Size size = new Size(
                double.IsInfinity(availableSize.Width) ? 0 : availableSize.Width,
                double.IsInfinity(availableSize.Height) ? 0 : availableSize.Height);
            foreach (UIElement child in Children)
            {
                child.Measure(size);
            }
            return size;
        }

        /// <summary>
        /// Each resizer is centred on its divider: PrevSize before it and NextSize after it.
        /// </summary>
        protected override Size ArrangeOverride(Size finalSize)
        {
            HeaderViewport viewport = HeaderViewport;
            LayoutData layoutData = Spread.LayoutData;
            LayoutModel model = _isColumnHeader
                ? layoutData.GetColumnLayoutModel(ViewportType.Cell)
                : layoutData.GetRowLayoutModel(ViewportType.Cell);
            double offset = _isColumnHeader ? viewport.OffsetX : viewport.OffsetY;
            foreach (UIElement child in Children)
            {
                var resizer = (HeaderResizer)child;
                double edge = resizer.ResizeIndex < 0 || viewport.ShowHeaderResizerOnly
                    ? 0
                    : model.GetEndPostion(resizer.ResizeIndex) - offset;
                double start = edge - resizer.PrevSize;
                double length = resizer.PrevSize + resizer.NextSize;
                resizer.Arrange(_isColumnHeader
                    ? new Rect(start, 0, length, finalSize.Height)
                    : new Rect(0, start, finalSize.Width, length));
            }
            return finalSize;
        }
    }
}
