using System;
using System.Collections.Generic;
using System.Windows;
using GrapeCity.Spreadsheet;
using GrapeCity.Wpf.SpreadSheet.CellType;
using GrapeCity.Wpf.SpreadSheet.Common;
using GrapeCity.Wpf.SpreadSheet.Controls.Sheet;
using Size = System.Windows.Size;

namespace GrapeCity.Wpf.SpreadSheet.Views.Spreadsheet
{
    /// <summary>
    /// The backgrounds and contents of the cells that are not merged: each cell's cell type paints
    /// them, and the layer places them at the cell. Text that overflows runs over the empty cells
    /// next to it, up to the first cell with a value.
    /// </summary>
    internal class CellsContentLayer : UILayer
    {
        /// <summary>
        /// The elements of a cell, keyed by view row and column.
        /// </summary>
        private readonly Dictionary<(int Row, int Column), CellElements> _cells = new Dictionary<(int, int), CellElements>();

        public CellsContentLayer(Viewport viewport) : base(viewport)
        {
        }

        private sealed class CellElements
        {
            internal UIElement Background;
            internal UIElement Content;
            internal UIElement Cf;
        }

        /// <summary>
        /// Whether text may run into neighbouring cells in this layer.
        /// </summary>
        private protected virtual bool IsSupportedCellOverflow()
        {
            return Viewport.ViewportType == GcViewportPanel.NormalViewport && Spread.AllowCellOverflow;
        }

        public override void Draw(PaintingContext context, int row, int column, int row2, int column2, Size availableSize)
        {
            Draw(context, row, column, row2, column2, availableSize, Spread.WorkingWorksheet);
        }

        /// <summary>
        /// Paints the cells of the range that have no elements yet. Cells inside merged ranges are
        /// left to the merged-cell layer.
        /// </summary>
        internal virtual void Draw(PaintingContext context, int row, int column, int row2, int column2, Size availableSize, Worksheet editingWorksheet)
        {
            context._editingWorksheet = editingWorksheet;
            Viewport viewport = Viewport;
            ViewportData data = viewport.ViewportData;
            int rowCount = Spread.LayoutData.GetRowLayoutModel(viewport.ViewportType).Count;
            Reference merged = Reference.Empty;
            bool overflows = false;
            for (int r = Math.Max(row, viewport.ShowNewRow ? -1 : 0); r <= row2; r++)
            {
                // The new data row sits at -1 or at the row count in the viewport's range.
                int viewRow = r < 0 || r >= rowCount ? Viewport.NewRowIndex : r;
                if (viewRow == Viewport.NewRowIndex && !viewport.ShowNewRow)
                {
                    continue;
                }
                for (int c = column; c <= column2; c++)
                {
                    if (_cells.ContainsKey((viewRow, c)) || viewport.TryGetMergedCell(viewRow, c, true, ref merged))
                    {
                        continue;
                    }
                    CellData cellData = data[viewRow, c];
                    CellTypeBase cellType = cellData?.CellType ?? context.DefaultCellType;
                    var elements = new CellElements
                    {
                        Background = cellType.PaintBackground(context, viewRow, c, cellData),
                        Content = cellData == null ? null : cellType.PaintContent(context, viewRow, c, cellData),
                    };
                    // A data bar or an icon is drawn under the text; the text is left out when the
                    // rule shows the bar or icon only.
                    if (cellData != null && (cellData.CellFormatInternal.DatabarRule != null || cellData.CellFormatInternal.IconSetRule != null))
                    {
                        elements.Cf = new CfVisualizer(context, cellData);
                        if (cellData.ShowCfOnly())
                        {
                            elements.Content = null;
                        }
                    }
                    if (elements.Background == null && elements.Content == null && elements.Cf == null)
                    {
                        continue;
                    }
                    if (elements.Content is IBackgroundHoverSupport hoverSupport)
                    {
                        hoverSupport.HoverManager = context.HoverManager;
                    }
                    _cells[(viewRow, c)] = elements;
                    if (elements.Content is PlainTextCell text && text.Overflow == CellOverflow.TopMost && IsSupportedCellOverflow())
                    {
                        // The span text runs over comes from its own width, which a render without
                        // a drawing context sets (DesiredSize) for a horizontal line; rotated text
                        // takes the size it is drawn in.
                        viewport.GetLayoutInfo(viewRow, c, out _, out _, out double width, out double height);
                        Size measured = text.Render(null, new Size(Math.Max(0, width), Math.Max(0, height)));
                        if (text.DesiredSize.Width <= 0)
                        {
                            text.DesiredSize = measured;
                        }
                        overflows |= text.DesiredSize.Width > width;
                    }
                    if (elements.Background != null)
                    {
                        Children.Add(elements.Background);
                    }
                    if (elements.Cf != null)
                    {
                        Children.Add(elements.Cf);
                    }
                    if (elements.Content != null)
                    {
                        Children.Add(elements.Content);
                    }
                }
            }
            // The grid lines were laid out before the text was; those under a span are dropped.
            if (overflows)
            {
                viewport.GetLayer<GridLineLayer>()?.Refresh();
            }
            InvalidateMeasure();
        }

        public override void Clear(int row, int column, int row2, int column2)
        {
            var remove = new List<(int, int)>();
            foreach (var key in _cells.Keys)
            {
                int r = key.Row == Viewport.NewRowIndex ? -1 : key.Row;
                if (key.Column >= column && key.Column <= column2 && (r >= row && r <= row2 || key.Row == Viewport.NewRowIndex && row <= -1))
                {
                    remove.Add(key);
                }
            }
            foreach (var key in remove)
            {
                CellElements elements = _cells[key];
                _cells.Remove(key);
                if (elements.Background != null)
                {
                    Children.Remove(elements.Background);
                }
                if (elements.Content != null)
                {
                    Children.Remove(elements.Content);
                }
                if (elements.Cf != null)
                {
                    Children.Remove(elements.Cf);
                }
            }
            InvalidateMeasure();
        }

        internal override void Refresh()
        {
            _cells.Clear();
            base.Refresh();
        }

        /// <summary>
        /// Drops the cells that left the view and paints the ones that came in.
        /// </summary>
        public override void Scroll(PaintingContext context, int oldIndex, int oldIndex2, int newIndex, int newIndex2, bool isHorizontal, double offset = 0)
        {
            Viewport viewport = Viewport;
            if (isHorizontal)
            {
                if (oldIndex < newIndex)
                {
                    Clear(int.MinValue, oldIndex, int.MaxValue, Math.Min(oldIndex2, newIndex - 1));
                }
                if (oldIndex2 > newIndex2)
                {
                    Clear(int.MinValue, Math.Max(oldIndex, newIndex2 + 1), int.MaxValue, oldIndex2);
                }
            }
            else
            {
                if (oldIndex < newIndex)
                {
                    Clear(oldIndex, int.MinValue, Math.Min(oldIndex2, newIndex - 1), int.MaxValue);
                }
                if (oldIndex2 > newIndex2)
                {
                    Clear(Math.Max(oldIndex, newIndex2 + 1), int.MinValue, oldIndex2, int.MaxValue);
                }
            }
            Draw(context, viewport.Row, viewport.Column, viewport.Row2, viewport.Column2, new Size(double.MaxValue, double.MaxValue));
            InvalidateArrange();
        }

        /// <summary>
        /// The background element of a cell that lights on hover, or null.
        /// </summary>
        internal virtual CellBackground FindCellBackgroundHoverSupport(int viewRow, int viewColumn)
        {
            if (_cells.TryGetValue((viewRow, viewColumn), out CellElements elements))
            {
                if (elements.Background is CellBackground background)
                {
                    return background;
                }
                if (elements.Background is IndexedControlPresenter wrapper && wrapper.Children.Count > 0)
                {
                    return wrapper.Children[0] as CellBackground;
                }
            }
            return null;
        }

        /// <summary>
        /// The content element of a cell, or null.
        /// </summary>
        internal UIElement GetContent(int viewRow, int viewColumn)
        {
            return _cells.TryGetValue((viewRow, viewColumn), out CellElements elements) ? elements.Content : null;
        }

        protected override Size MeasureOverride(Size availableSize)
        {
            Viewport viewport = Viewport;
            foreach (var pair in _cells)
            {
                viewport.GetLayoutInfo(pair.Key.Row, pair.Key.Column, out _, out _, out double width, out double height);
                var size = new Size(Math.Max(0, width), Math.Max(0, height));
                pair.Value.Background?.Measure(size);
                pair.Value.Content?.Measure(size);
                pair.Value.Cf?.Measure(size);
            }
            return new Size(
                double.IsInfinity(availableSize.Width) ? 0 : availableSize.Width,
                double.IsInfinity(availableSize.Height) ? 0 : availableSize.Height);
        }

        protected override Size ArrangeOverride(Size finalSize)
        {
            Viewport viewport = Viewport;
            bool overflow = IsSupportedCellOverflow();
            foreach (var pair in _cells)
            {
                viewport.GetLayoutInfo(pair.Key.Row, pair.Key.Column, out double x, out double y, out double width, out double height);
                var cell = new Rect(x, y, Math.Max(0, width), Math.Max(0, height));
                pair.Value.Background?.Arrange(cell);
                pair.Value.Cf?.Arrange(cell);
                UIElement content = pair.Value.Content;
                if (content == null)
                {
                    continue;
                }
                if (content is ICellOverflow text)
                {
                    Rect span = overflow && text.Overflow != CellOverflow.Clip
                        ? GetOverflowSpan(pair.Key.Row, pair.Key.Column, cell, text)
                        : cell;
                    text.Arrange(span, cell.X, cell.Width);
                    if (overflow && text.Overflow == CellOverflow.TopMost)
                    {
                        // Drawn on top, the text stops where its span does: at the first cell
                        // with content of its own.
                        content.Clip = new System.Windows.Media.RectangleGeometry(new Rect(span.X - cell.X, 0, span.Width, span.Height));
                    }
                }
                else
                {
                    content.Arrange(cell);
                }
            }
            return finalSize;
        }

        /// <summary>
        /// The span text may use: the cell widened over the empty cells beside it, on the side(s)
        /// its alignment writes to, as far as the text needs.
        /// </summary>
        private Rect GetOverflowSpan(int row, int column, Rect cell, ICellOverflow text)
        {
            GetOverflowColumns(row, column, cell, text, out int first, out int last);
            Viewport viewport = Viewport;
            double left = cell.Left, right = cell.Right;
            if (first < column)
            {
                viewport.GetLayoutInfo(row, first, out double x, out _, out _, out _);
                left = x;
            }
            if (last > column)
            {
                viewport.GetLayoutInfo(row, last, out double x, out _, out double w, out _);
                right = x + w;
            }
            return new Rect(left, cell.Top, right - left, cell.Height);
        }

        /// <summary>
        /// The columns text in (row, column) runs over: left-aligned text grows to the right,
        /// right-aligned text to the left, centred text half each way; growth stops at a cell
        /// with content of its own or the edge of the viewport.
        /// </summary>
        private void GetOverflowColumns(int row, int column, Rect cell, ICellOverflow text, out int first, out int last)
        {
            Viewport viewport = Viewport;
            first = last = column;
            double need = text.DesiredSize.Width - cell.Width;
            if (need <= 0)
            {
                return;
            }
            bool toRight = text.TextAlignment != TextAlignment.Right;
            bool toLeft = text.TextAlignment != TextAlignment.Left;
            double needRight = toRight && toLeft ? need / 2 : toRight ? need : 0;
            double needLeft = toRight && toLeft ? need / 2 : toLeft ? need : 0;
            for (int c = column + 1; needRight > 0 && c <= viewport.Column2 && !HasContent(row, c); c++)
            {
                viewport.GetLayoutInfo(row, c, out _, out _, out double w, out _);
                needRight -= w;
                last = c;
            }
            for (int c = column - 1; needLeft > 0 && c >= viewport.Column && !HasContent(row, c); c--)
            {
                viewport.GetLayoutInfo(row, c, out _, out _, out double w, out _);
                needLeft -= w;
                first = c;
            }
        }

        /// <summary>
        /// Where text of the given view row runs over its neighbours, as column ranges whose inner
        /// cell edges the border layers leave undrawn. Null when cells of this viewport do not
        /// overflow.
        /// </summary>
        internal OverflowData GetOverflowData(int row)
        {
            if (!IsSupportedCellOverflow())
            {
                return null;
            }
            Viewport viewport = Viewport;
            var data = new OverflowData();
            foreach (var pair in _cells)
            {
                if (pair.Key.Row != row || !(pair.Value.Content is ICellOverflow text) || text.Overflow == CellOverflow.Clip)
                {
                    continue;
                }
                int column = pair.Key.Column;
                viewport.GetLayoutInfo(row, column, out double x, out double y, out double width, out double height);
                GetOverflowColumns(row, column, new Rect(x, y, Math.Max(0, width), Math.Max(0, height)), text, out int first, out int last);
                if (last > first)
                {
                    data.Add(first, last);
                }
            }
            data.Sort((a, b) => a.Column.CompareTo(b.Column));
            return data;
        }

        /// <summary>
        /// Whether a cell shows content of its own; a merged cell (drawn by the merged-cell layer)
        /// does when its top-left cell holds a value.
        /// </summary>
        private bool HasContent(int row, int column)
        {
            if (_cells.TryGetValue((row, column), out CellElements elements))
            {
                return elements.Content != null;
            }
            Viewport viewport = Viewport;
            Reference merged = Reference.Empty;
            if (row == Viewport.NewRowIndex || !viewport.TryGetMergedCell(row, column, true, ref merged))
            {
                return false;
            }
            LayoutData layout = Spread.LayoutData;
            return !viewport.Worksheet.IsEmpty(layout.GetRowLayoutModel(viewport.ViewportType).GetModelIndex(Math.Max(0, merged.Row)),
                layout.GetColumnLayoutModel(viewport.ViewportType).GetModelIndex(Math.Max(0, merged.Column)));
        }
    }
}
