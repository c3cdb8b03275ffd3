using System.Windows;
using System.Windows.Media;
using GrapeCity.Spreadsheet;
using Size = System.Windows.Size;

namespace GrapeCity.Wpf.SpreadSheet.Views.Spreadsheet
{
    /// <summary>
    /// Holds a <see cref="TableControl"/> over each table of the sheet, which takes presses on the
    /// table's edges and corner handle; while a table is being resized, shows the range it will
    /// cover as a dashed frame.
    /// </summary>
    internal sealed class TableLayer : UILayer
    {
        public TableLayer(Viewport viewport) : base(viewport)
        {
        }

        public override void Clear(int row, int column, int row2, int column2)
        {
            Children.Clear();
            InvalidateVisual();
        }

        public override void Draw(PaintingContext context, int row, int column, int row2, int column2, Size availableSize)
        {
            Children.Clear();
            Worksheet worksheet = Worksheet;
            if (worksheet != null)
            {
                foreach (ITable table in worksheet.Tables)
                {
                    Children.Add(new TableControl(Viewport, (Table)table));
                }
            }
            InvalidateVisual();
        }

        internal override void Refresh()
        {
            base.Refresh();
            InvalidateVisual();
        }

        /// <summary>
        /// A table's control covers the table where it shows in the viewport; a table out of
        /// sight puts it nowhere.
        /// </summary>
        protected override Size ArrangeOverride(Size finalSize)
        {
            foreach (TableControl control in Children)
            {
                Rect bounds = Spread.LayoutData.ConvertModelReferenceToViewReference(control.Source.Range, out Reference viewRange)
                    ? Viewport.GetRangeBounds(viewRange, true) : Rect.Empty;
                control.Arrange(bounds.IsEmpty ? new Rect() : bounds);
            }
            return finalSize;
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
