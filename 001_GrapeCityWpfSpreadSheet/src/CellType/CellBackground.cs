using System;
using System.Windows;
using System.Windows.Input;
using System.Windows.Media;
using GrapeCity.Wpf.SpreadSheet.Views.Spreadsheet;

namespace GrapeCity.Wpf.SpreadSheet.CellType
{
    /// <summary>
    /// Paints the background of one cell (or merged range) and, while the pointer is over it, the
    /// hover background instead. Only one background is lit at a time: lighting goes through the
    /// hover manager, which clears the one lit before.
    /// </summary>
    internal class CellBackground : FrameworkElement, IBackgroundHoverSupport, IIndexedControlPresenter
    {
        private protected readonly Viewport _viewport;
        private readonly Brush _hoverBackground;
        private int _index;

        /// <summary>
        /// The brush painted now: the hover brush while lit, otherwise null so Background is used.
        /// </summary>
        private protected Brush _activeBrush;

        internal CellBackground(Viewport viewport, int row, int column, Brush background, Brush hoverBackground)
        {
            _viewport = viewport;
            Row = row;
            Column = column;
            Background = background;
            _hoverBackground = hoverBackground;
            // Without a hover brush the element only paints, so the pointer passes through to the
            // cells and layers beneath.
            IsHitTestVisible = hoverBackground != null;
        }

        internal int Row { get; }

        internal int Column { get; }

        internal Brush Background { get; set; }

        public int Index => _index;

        public void SetIndex(int index)
        {
            _index = index;
        }

        public IBackgroundHoverManager HoverManager { get; set; }

        /// <summary>
        /// Lights this background through its manager, so the one lit before is cleared.
        /// </summary>
        void IBackgroundHoverSupport.Highlight()
        {
            HighlightInternal();
        }

        void IBackgroundHoverSupport.Clear()
        {
            ClearInternal();
        }

        internal void HighlightInternal()
        {
            if (_hoverBackground != null && !ReferenceEquals(_activeBrush, _hoverBackground))
            {
                _activeBrush = _hoverBackground;
                InvalidateVisual();
            }
        }

        internal void ClearInternal()
        {
            if (_activeBrush != null)
            {
                _activeBrush = null;
                InvalidateVisual();
            }
        }

        protected override void OnMouseEnter(MouseEventArgs e)
        {
            base.OnMouseEnter(e);
            if (_hoverBackground != null)
            {
                if (HoverManager != null)
                {
                    HoverManager.Highlight(this);
                }
                else
                {
                    HighlightInternal();
                }
            }
        }

        protected override void OnMouseLeave(MouseEventArgs e)
        {
            base.OnMouseLeave(e);
            if (_hoverBackground != null)
            {
                if (HoverManager != null)
                {
                    HoverManager.Highlight(null);
                }
                ClearInternal();
            }
        }

        protected override void OnRender(DrawingContext drawingContext)
        {
            Brush brush = _activeBrush ?? Background;
            if (brush != null)
            {
                Size size = RenderSize;
                Brush aligned = brush;
                if (brush is DrawingBrush drawingBrush)
                {
                    // Patterns are aligned to the cell's place on the sheet so neighbouring cells
                    // continue one pattern.
                    _viewport.GetCellAbsolutePosition(Row, Column, out double left, out double top);
                    aligned = AlignPatternBrush(drawingBrush, left, top);
                }
                drawingContext.DrawRectangle(aligned, null, new Rect(0, 0, size.Width, size.Height));
            }
        }

        /// <summary>
        /// Returns a pattern brush whose tiles start at a multiple of the tile size on the sheet,
        /// for an element whose top-left lies at (left, top) on the sheet. The same brush is returned
        /// when it is already aligned (or has no absolute tile), so callers can tell by reference
        /// whether anything changed.
        /// </summary>
        internal static DrawingBrush AlignPatternBrush(DrawingBrush brush, double left, double top)
        {
            if (brush == null || brush.ViewportUnits != BrushMappingMode.Absolute)
            {
                return brush;
            }
            Rect tile = brush.Viewport;
            if (tile.Width <= 0 || tile.Height <= 0)
            {
                return brush;
            }
            // The brush space starts at the element's origin, so the tiles are moved back by how far
            // the element lies into a tile; for example left 25 with tile width 8 moves by -1.
            double x = -PositiveRemainder(left, tile.Width);
            double y = -PositiveRemainder(top, tile.Height);
            if (tile.X == x && tile.Y == y)
            {
                return brush;
            }
            DrawingBrush aligned = brush.IsFrozen ? brush.Clone() : brush.CloneCurrentValue();
            aligned.Viewport = new Rect(x, y, tile.Width, tile.Height);
            if (aligned.CanFreeze)
            {
                aligned.Freeze();
            }
            return aligned;
        }

        private static double PositiveRemainder(double value, double divisor)
        {
            double r = Math.IEEERemainder(value, divisor);
            if (r < 0)
            {
                r += divisor;
            }
            return r;
        }
    }
}
