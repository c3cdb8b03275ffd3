/*
 * Paints a rectangle with a gray one-pixel border, filled by a brush built from a FillEffect and
 * two colours. CreateBrush is static, so the same brush can be made without the element. Path
 * effects give a radial gradient centred in the rectangle that FillEffectHelper reports. Every
 * other effect gives a linear gradient along FillEffectHelper's angle, with two stops, or three
 * that mirror the colours.
 */
using System;
using System.Windows;
using System.Windows.Media;

namespace GrapeCity.Wpf.SpreadSheet.Dialogs
{
    /// <summary>
    /// Draws one shading variant in two colours, as the sample of the Fill Effects dialog.
    /// </summary>
    internal class FillEffectPreviewControl : FrameworkElement
    {
        public FillEffect FillEffect { get; set; }

        public Color Color1 { get; set; }

        public Color Color2 { get; set; }

        /// <summary>
        /// The properties are plain CLR properties that do not redraw when set, so the element asks
        /// for a render on each measure; it takes all available space, or 0 in an unbounded
        /// direction.
        /// </summary>
        protected override Size MeasureOverride(Size availableSize)
        {
            InvalidateVisual();
            return new Size(double.IsInfinity(availableSize.Width) ? 0 : availableSize.Width, double.IsInfinity(availableSize.Height) ? 0 : availableSize.Height);
        }

        protected override void OnRender(DrawingContext drawingContext)
        {
            drawingContext.DrawRectangle(CreateBrush(FillEffect, Color1, Color2), new Pen(Brushes.Gray, 1), new Rect(RenderSize));
        }

        internal static Brush CreateBrush(FillEffect effect, Color color1, Color color2)
        {
            if (FillEffectHelper.IsPath(effect))
            {
                double left, top, right, bottom;
                FillEffectHelper.GetPathRectangle(effect, out left, out top, out right, out bottom);
                var origin = new Point((left + right) / 2, (top + bottom) / 2);
                // The radius reaches the farthest corner from the origin.
                double radius = Math.Max(Math.Max(origin.X, 1 - origin.X), Math.Max(origin.Y, 1 - origin.Y)) * Math.Sqrt(2);
                return new RadialGradientBrush(color1, color2) { GradientOrigin = origin, Center = origin, RadiusX = radius, RadiusY = radius };
            }
            // Degrees run anticlockwise from left to right: 0 goes left to right, 90 top to
            // bottom, as the spreadsheet's linear gradients do.
            double angle = FillEffectHelper.GetDegree(effect) * Math.PI / 180;
            var direction = new Vector(Math.Cos(angle), Math.Sin(angle));
            // Start and end lie opposite each other about the centre; at 45 degrees the direction
            // is about (0.707, 0.707), so the line runs from about (0.146, 0.146) to (0.854,
            // 0.854).
            var start = new Point(0.5 - direction.X / 2, 0.5 - direction.Y / 2);
            var end = new Point(0.5 + direction.X / 2, 0.5 + direction.Y / 2);
            var stops = new GradientStopCollection { new GradientStop(color1, 0) };
            // Three stops mirror the gradient, color1 to color2 in the middle and back to color1.
            if (FillEffectHelper.HasThreeStops(effect))
            {
                stops.Add(new GradientStop(color2, 0.5));
                stops.Add(new GradientStop(color1, 1));
            }
            else
            {
                stops.Add(new GradientStop(color2, 1));
            }
            return new LinearGradientBrush(stops, start, end);
        }
    }
}
