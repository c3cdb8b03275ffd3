using System.Windows;
using System.Windows.Media;
using GrapeCity.Wpf.SpreadSheet.CellType;

namespace GrapeCity.Wpf.SpreadSheet.Views.Spreadsheet
{
    /// <summary>
    /// The background of a merged header cell whose cell type paints none: the spread background,
    /// drawn one unit over the edge that the header's own border line takes, like the selection
    /// background of a merged header.
    /// </summary>
    internal sealed class HeaderMergedCellBackground : CellBackground
    {
        private readonly bool _isColumnHeader;

        public HeaderMergedCellBackground(Viewport viewport, int row, int column, bool isColumnHeader, Brush background)
            : base(viewport, row, column, background, null)
        {
            _isColumnHeader = isColumnHeader;
        }

        protected override void OnRender(DrawingContext drawingContext)
        {
            Brush brush = _activeBrush ?? Background;
            if (brush == null)
            {
                return;
            }
            Size size = RenderSize;
            if (_isColumnHeader)
            {
                drawingContext.DrawRectangle(brush, null, new Rect(0, -1, size.Width, size.Height + 1));
            }
            else
            {
                drawingContext.DrawRectangle(brush, null, new Rect(-1, 0, size.Width + 1, size.Height));
            }
        }
    }
}
