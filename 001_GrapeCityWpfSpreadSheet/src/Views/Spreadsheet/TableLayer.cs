using System.Windows;
using System.Windows.Media;
using GrapeCity.Spreadsheet;
using Size = System.Windows.Size;

namespace GrapeCity.Wpf.SpreadSheet.Views.Spreadsheet
{
    /// <summary>
    /// While a table is being resized, shows the range it will cover as a dashed frame.
    /// </summary>
    internal sealed class TableLayer : UILayer
    {
        public TableLayer(Viewport viewport) : base(viewport)
        {
            IsHitTestVisible = false;
        }

        public override void Clear(int row, int column, int row2, int column2)
        {
            InvalidateVisual();
        }

        public override void Draw(PaintingContext context, int row, int column, int row2, int column2, Size availableSize)
        {
            InvalidateVisual();
        }

        internal override void Refresh()
        {
            InvalidateMeasure();
            InvalidateVisual();
        }

        protected override Size MeasureOverride(Size availableSize)
        {
            InvalidateVisual();
            return base.MeasureOverride(availableSize);
        }

        protected override void OnRender(DrawingContext dc)
        {
            BelnoRex spread = Spread;
            Reference range = spread.TableResizingRange;
            if (spread.ResizingTable == null || range.IsEmpty())
            {
                return;
            }
            if (!spread.LayoutData.ConvertModelReferenceToViewReference(range, out Reference viewRange))
            {
                return;
            }
            Rect bounds = Viewport.GetRangeBounds(viewRange, true);
            if (bounds.IsEmpty)
            {
                return;
            }
            var pen = new Pen(spread.SpreadSkin.SelectionBorderBrush, 2) { DashStyle = new DashStyle(new double[] { 2, 2 }, 0) };
            dc.DrawRectangle(null, pen, bounds);
        }
    }
}
