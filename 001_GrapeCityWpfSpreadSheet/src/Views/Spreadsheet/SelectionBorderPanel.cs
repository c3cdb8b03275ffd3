using System.Windows;
using System.Windows.Input;
using System.Windows.Media;
using GrapeCity.Wpf.SpreadSheet.Views.Spreadsheet.Adapters;

namespace GrapeCity.Wpf.SpreadSheet.Views.Spreadsheet
{
    /// <summary>
    /// The corner of the selection frame that carries the fill handle.
    /// </summary>
    internal enum FillIndicatorPosition
    {
        BottomRight,
        BottomLeft,
        TopRight,
    }

    /// <summary>
    /// The frame around the selection: its four edges (an edge outside the viewport is not drawn),
    /// the fill handle in one corner, and, while range dragging is allowed, a grip that moves the
    /// selection when its edge is pressed, or fills from it when the fill handle is.
    /// </summary>
    internal sealed class SelectionBorderPanel : FrameworkElement, IConsumerProvider
    {
        /// <summary>
        /// The side of the square fill handle.
        /// </summary>
        internal const double FillIndicatorSize = 6;

        private readonly Viewport _viewport;

        internal SelectionBorderPanel(Viewport viewport)
        {
            _viewport = viewport;
            IsTopVisible = IsBottomVisible = IsLeftVisible = IsRightVisible = true;
            Thickness = 2;
            Cursor = Cursors.SizeAll;
        }

        internal double Thickness { get; set; }

        internal bool IsTopVisible { get; set; }

        internal bool IsBottomVisible { get; set; }

        internal bool IsLeftVisible { get; set; }

        internal bool IsRightVisible { get; set; }

        internal bool IsFillIndicatorVisible { get; set; }

        internal FillIndicatorPosition FillIndicatorPosition { get; set; }

        protected override Size MeasureOverride(Size availableSize)
        {
            return new Size(
                double.IsInfinity(availableSize.Width) ? 0 : availableSize.Width,
                double.IsInfinity(availableSize.Height) ? 0 : availableSize.Height);
        }

        protected override void OnRender(DrawingContext drawingContext)
        {
            Brush brush = _viewport.Spread.SpreadSkin.SelectionBorderBrush;
            Size size = RenderSize;
            double t = Thickness;
            if (IsTopVisible)
            {
                drawingContext.DrawRectangle(brush, null, new Rect(0, 0, size.Width, t));
            }
            if (IsBottomVisible)
            {
                drawingContext.DrawRectangle(brush, null, new Rect(0, System.Math.Max(0, size.Height - t), size.Width, t));
            }
            if (IsLeftVisible)
            {
                drawingContext.DrawRectangle(brush, null, new Rect(0, 0, t, size.Height));
            }
            if (IsRightVisible)
            {
                drawingContext.DrawRectangle(brush, null, new Rect(System.Math.Max(0, size.Width - t), 0, t, size.Height));
            }
            if (IsFillIndicatorVisible)
            {
                drawingContext.DrawRectangle(brush, new Pen(Brushes.White, 1), FillIndicatorBounds());
            }
        }

        /// <summary>
        /// The fill handle's square, centred on its corner of the frame.
        /// </summary>
        private Rect FillIndicatorBounds()
        {
            Size size = RenderSize;
            Point corner;
            switch (FillIndicatorPosition)
            {
                case FillIndicatorPosition.BottomLeft:
                    corner = new Point(0, size.Height);
                    break;
                case FillIndicatorPosition.TopRight:
                    corner = new Point(size.Width, 0);
                    break;
                default:
                    corner = new Point(size.Width, size.Height);
                    break;
            }
            double half = FillIndicatorSize / 2;
            return new Rect(corner.X - half, corner.Y - half, FillIndicatorSize, FillIndicatorSize);
        }

        private bool IsOnFillIndicator(Point point)
        {
            return IsFillIndicatorVisible && FillIndicatorBounds().Contains(point);
        }

        /// <summary>
        /// Only the frame's edges take the mouse; the cells inside stay clickable.
        /// </summary>
        protected override HitTestResult HitTestCore(PointHitTestParameters hitTestParameters)
        {
            Point p = hitTestParameters.HitPoint;
            Size size = RenderSize;
            double grip = System.Math.Max(Thickness, 3);
            bool onEdge = p.X <= grip || p.Y <= grip || p.X >= size.Width - grip || p.Y >= size.Height - grip;
            return onEdge ? new PointHitTestResult(this, p) : null;
        }

        public InteractionConsumer GetConsumer(MouseButtonEventArgs e)
        {
            BelnoRex spread = _viewport.Spread;
            if (IsOnFillIndicator(e.GetPosition(this)))
            {
                return new SelectionLayerConsumer(_viewport.SelectionLayer, new DragFillAdapter(spread));
            }
            // Table rows or columns selected from the table's edge, or any selection spanning whole ones
            // of that table (the block a move or its undo selects), move inside the table.
            TableControl table = spread.SelectedTableControl;
            if (table != null && table.IsSelected)
            {
                return new SelectionLayerConsumer(_viewport.SelectionLayer, new TableDragCellRangeAdapter(table, table.Selection));
            }
            return new SelectionLayerConsumer(_viewport.SelectionLayer, new DragCellRangeAdapter(spread, spread._dragDropMode));
        }

        public bool IsConsummerAvailable(MouseButtonEventArgs e)
        {
            return (_viewport.Spread._dragDropMode & DragDropMode.Range) != 0 && !_viewport.Spread.IsModelessSelecting;
        }

        public bool IsAllowSelectionLayerHandleRightClick()
        {
            return true;
        }

        public bool ShouldStopEditing(BelnoRex spread, MouseButtonEventArgs e)
        {
            return spread.IsEditing;
        }
    }
}
