using System;
using System.Windows;
using System.Windows.Controls;

namespace GrapeCity.Wpf.SpreadSheet.Controls
{
    /// <summary>
    /// Lays the panes of the active sheet out in their rows and columns. A frozen or split first
    /// pane row (or column) takes the size its pane asks for; the last one takes the rest.
    /// </summary>
    internal sealed class PaneContainer : Panel
    {
        /// <summary>
        /// The row a viewport reports when it is not tied to any sheet row.
        /// </summary>
        internal const int NoAssociatedRow = -2;

        private Pane[,] _panes;

        internal void SetPanes(Pane[,] panes)
        {
            Children.Clear();
            _panes = panes;
            if (panes != null)
            {
                foreach (Pane pane in panes)
                {
                    Children.Add(pane);
                }
            }
        }

        /// <summary>
        /// Splits a length between the panes of one axis.
        /// </summary>
        private double[] GetSizes(double total, bool isRow)
        {
            Pane[,] panes = _panes;
            int count = panes.GetLength(isRow ? 0 : 1);
            var sizes = new double[count];
            double remaining = total;
            for (int i = 0; i < count - 1; i++)
            {
                Pane pane = isRow ? panes[i, 0] : panes[0, i];
                double size = isRow ? pane.CalculatePaneHeight(remaining) : pane.CalculatePaneWidth(remaining);
                // Split panes without a frozen size share the axis equally.
                if (size >= remaining)
                {
                    size = remaining / (count - i);
                }
                sizes[i] = Math.Max(0, size);
                remaining -= sizes[i];
            }
            sizes[count - 1] = Math.Max(0, remaining);
            return sizes;
        }

        protected override Size MeasureOverride(Size availableSize)
        {
            double width = double.IsInfinity(availableSize.Width) ? 0 : availableSize.Width;
            double height = double.IsInfinity(availableSize.Height) ? 0 : availableSize.Height;
            if (_panes == null)
            {
                return new Size(width, height);
            }
            double[] widths = GetSizes(width, false);
            double[] heights = GetSizes(height, true);
            for (int r = 0; r < heights.Length; r++)
            {
                for (int c = 0; c < widths.Length; c++)
                {
                    _panes[r, c].Measure(new Size(widths[c], heights[r]));
                }
            }
            return new Size(width, height);
        }

        protected override Size ArrangeOverride(Size finalSize)
        {
            if (_panes == null)
            {
                return finalSize;
            }
            double[] widths = GetSizes(finalSize.Width, false);
            double[] heights = GetSizes(finalSize.Height, true);
            double y = 0;
            for (int r = 0; r < heights.Length; r++)
            {
                double x = 0;
                for (int c = 0; c < widths.Length; c++)
                {
                    Pane pane = _panes[r, c];
                    pane.X = x;
                    pane.Y = y;
                    pane.Arrange(new Rect(x, y, widths[c], heights[r]));
                    x += widths[c];
                }
                y += heights[r];
            }
            return finalSize;
        }
    }
}
