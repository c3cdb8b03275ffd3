using System;
using System.Windows;
using GrapeCity.Wpf.SpreadSheet.Controls;

namespace GrapeCity.Wpf.SpreadSheet.Views.Spreadsheet
{
    /// <summary>
    /// The view engine of the ordinary spreadsheet view: panes of cells with headers.
    /// </summary>
    internal sealed class SpreadsheetViewEngine : ViewEngine
    {
        /// <summary>
        /// The widths of the pane columns, as last laid out.
        /// </summary>
        internal double[] PaneWidths { get; private set; } = Array.Empty<double>();

        internal double[] PaneHeights { get; private set; } = Array.Empty<double>();

        internal override void UpdatePaneWidth(LayoutData layoutData, int paneColumn, double width)
        {
            PaneWidths = Store(PaneWidths, paneColumn, width);
        }

        internal override void UpdatePaneHeight(LayoutData layoutData, int paneRow, double height)
        {
            PaneHeights = Store(PaneHeights, paneRow, height);
        }

        private static double[] Store(double[] values, int index, double value)
        {
            if (index < 0)
            {
                return values;
            }
            if (index >= values.Length)
            {
                Array.Resize(ref values, index + 1);
            }
            values[index] = value;
            return values;
        }

        internal override void RefreshDataValidationLayer(Pane pane, bool tooltipOnly)
        {
            if (pane is SpreadsheetPane spreadsheetPane)
            {
                if (tooltipOnly)
                {
                    spreadsheetPane.ReShowTooltip();
                }
                else
                {
                    spreadsheetPane.Viewport.SelectionLayer?.Refresh();
                    spreadsheetPane.Viewport.GetLayer<DataValidationLayer>()?.Refresh();
                }
            }
        }

        /// <summary>
        /// The bounds of a part of a pane in sheet units, the ones shapes are placed in (the view
        /// draws them at place × zoom − scroll offset): its place in the cells' viewport with the
        /// scroll offset added, the zoom divided out; Rect.Empty when the pane is not shown.
        /// </summary>
        internal Rect GetBound(BelnoRex spread, _SpreadsheetAreas area, int index, int paneRow, int paneColumn)
        {
            SpreadsheetPane pane = spread.GetPane(paneRow, paneColumn);
            if (pane == null || !pane.IsVisible)
            {
                return Rect.Empty;
            }
            UIElement element = area == _SpreadsheetAreas.BackgroundCells ? (UIElement)pane.Viewport : pane;
            Point origin = element.TranslatePoint(new Point(0, 0), pane.Viewport);
            double zoom = spread.LayoutData.Zoom;
            return new Rect((origin.X + pane.Viewport.OffsetX) / zoom, (origin.Y + pane.Viewport.OffsetY) / zoom,
                element.RenderSize.Width / zoom, element.RenderSize.Height / zoom);
        }
    }
}
