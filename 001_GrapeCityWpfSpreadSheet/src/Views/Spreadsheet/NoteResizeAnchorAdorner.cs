using System.Windows;
using System.Windows.Media;
using GrapeCity.Spreadsheet.Drawing;

namespace GrapeCity.Wpf.SpreadSheet.Views.Spreadsheet
{
    /// <summary>
    /// The grips of a note: small square grips drawn on the pixel grid, like the note's outline.
    /// </summary>
    internal class NoteResizeAnchorAdorner : ResizeAnchorAdorner
    {
        internal NoteResizeAnchorAdorner(ShapeAdorner shapeAdorner, ResizeAnchor anchor)
            : base(shapeAdorner, anchor)
        {
            SetValue(RenderOptions.EdgeModeProperty, EdgeMode.Aliased);
        }

        protected override void DrawGrip(DrawingContext drawingContext, Rect rect)
        {
            var pen = new Pen(new SolidColorBrush(Color.FromArgb(0xFF, 0x96, 0x96, 0x96)), 1);
            var square = new Rect(rect.X + 1, rect.Y + 1, rect.Width - 3, rect.Height - 3);
            drawingContext.DrawRectangle(Brushes.White, pen, square);
        }
    }
}
