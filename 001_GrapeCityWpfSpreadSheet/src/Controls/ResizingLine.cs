/*
 * Draws a filled rectangle of Width by Height at its own origin. OnRender never reads X and Y;
 * HeaderResizerConsumer sets them to move the line.
 */
using System.Windows;
using System.Windows.Media;
namespace GrapeCity.Wpf.SpreadSheet.Controls
{
    internal class ResizingLine : UIElement
    {
        public double X { get; set; }
        public double Y { get; set; }
        public double Width { get; set; }
        public double Height { get; set; }
        public Brush Fill { get; set; }

        protected override void OnRender(DrawingContext drawingContext)
        {
            drawingContext.DrawRectangle(Fill, null, new Rect(new Point(0, 0), new Size(Width, Height)));
        }
    }
}
