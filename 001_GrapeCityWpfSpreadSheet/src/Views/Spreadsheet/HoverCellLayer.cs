/*
 * Tracks the one cell or merged range under the pointer and fills it with the spread's hover brush
 * when the layer renders. UpdateHoverCell turns a viewport point into that range, and
 * ClearHoverCell or the suspend flag switch the painting off. Each change asks for a repaint, and
 * OnRender reads the stored state afterwards. The Clear, Draw and Refresh overrides only forward
 * to these same paths.
 */
using System.Windows;
using System.Windows.Media;
using GrapeCity.Spreadsheet;
using Size = System.Windows.Size;

namespace GrapeCity.Wpf.SpreadSheet.Views.Spreadsheet
{
    /// <summary>
    /// Paints the control's hover brush over the cell (or merged range) under the pointer. A cell
    /// background that lights itself suspends this layer meanwhile (SuspendPaintHover).
    /// </summary>
    internal sealed class HoverCellLayer : UILayer
    {
        private Reference _hoverCell = Reference.Empty;
        private bool _suspendPaintHover;

        public HoverCellLayer(Viewport viewport) : base(viewport)
        {
            // The layer only paints, so pointer input passes through to the cells beneath it.
            IsHitTestVisible = false;
        }

        internal bool SuspendPaintHover
        {
            get => _suspendPaintHover;
            set
            {
                // Repaints only when the flag actually changes.
                if (_suspendPaintHover != value)
                {
                    _suspendPaintHover = value;
                    InvalidateVisual();
                }
            }
        }

        /// <summary>
        /// Forgets the hovered cell.
        /// </summary>
        internal void ClearHoverCell()
        {
            if (!_hoverCell.IsEmpty())
            {
                _hoverCell = Reference.Empty;
                InvalidateVisual();
            }
        }

        /// <summary>
        /// Takes the cell under a point of the viewport as the hovered one; force repaints even
        /// when it did not change.
        /// </summary>
        internal void UpdateHoverCell(Point position, bool force)
        {
            Viewport viewport = Viewport;
            viewport.GetCellLocation(position, out int row, out int column);
            Reference cell = Reference.Empty;
            // A negative row or column, or a point beyond the viewport's actual size, leaves cell
            // empty, so the hover is cleared.
            if (row >= 0 && column >= 0 && position.X <= viewport.ActualWidth && position.Y <= viewport.ActualHeight)
            {
                cell = new Reference(row, column, row, column);
                Reference merged = Reference.Empty;
                // A merge covering the cell replaces it, so the whole merged area lights up.
                if (viewport.TryGetMergedCell(row, column, true, ref merged))
                {
                    cell = merged;
                }
            }
            // With force set, the layer repaints even when the range is unchanged.
            if (force || !cell.Equals(_hoverCell))
            {
                _hoverCell = cell;
                InvalidateVisual();
            }
        }

        public override void Clear(int row, int column, int row2, int column2)
        {
            ClearHoverCell();
        }

        /// <summary>
        /// The hover state is kept here, so drawing a range only needs a repaint.
        /// </summary>
        public override void Draw(PaintingContext context, int row, int column, int row2, int column2, Size availableSize)
        {
            InvalidateVisual();
        }

        internal override void Refresh()
        {
            InvalidateVisual();
        }

        protected override void OnRender(DrawingContext dc)
        {
            Brush brush = Spread.HoverCellBackground;
            if (brush == null || _suspendPaintHover || _hoverCell.IsEmpty())
            {
                return;
            }
            Rect bounds = Viewport.GetRangeBounds(_hoverCell, true);
            // An empty rect gives nothing to fill.
            if (!bounds.IsEmpty)
            {
                dc.DrawRectangle(brush, null, bounds);
            }
        }
    }
}
