using System.Windows;

namespace GrapeCity.Wpf.SpreadSheet.Views.Spreadsheet
{
    internal abstract partial class LineLayer
    {
        /// <summary>
        /// Drops every row presenter and draws the lines of the whole view again, including the new
        /// data row when the viewport shows it.
        /// </summary>
        internal override void Refresh()
        {
            Viewport viewport = this.Viewport;
            this.Children.Clear();
            PaintingContext context = new PaintingContext(viewport);
            Size size = new Size(double.MaxValue, double.MaxValue);
            int row2 = viewport.Row2;
            if (viewport.ShowNewRow)
            {
                int rowCount = viewport.Spread.LayoutData.GetRowLayoutModel(viewport.ViewportType).Count;
                if (row2 >= rowCount)
                {
                    row2 = rowCount - 1;
                }
                Draw(context, int.MaxValue - 1, viewport.Column, int.MaxValue - 1, viewport.Column2, size);
            }
            Draw(context, System.Math.Max(viewport.Row, 0), viewport.Column, row2, viewport.Column2, size);
            this.InvalidateMeasure();
            InvalidateArrange(true);
        }
    }
}
