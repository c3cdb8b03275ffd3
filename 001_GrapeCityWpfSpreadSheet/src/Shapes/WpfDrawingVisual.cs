/*
 * Gives the engine a WPF surface for drawing shapes and charts. Each draw call turns engine
 * brushes, pens and points into WPF ones through ShapesLayer, appends the result to the retained
 * Picture group, and then re-renders the visual from that group. Because calls append rather than
 * replace, the visual shows everything drawn so far, in call order.
 */
using System.Globalization;
using System.Windows;
using System.Windows.Media;
using GrapeCity.Drawing;
using GrapeCity.Wpf.SpreadSheet.Views.Spreadsheet;
using Brush = GrapeCity.Drawing.Brush;
using Pen = GrapeCity.Drawing.Pen;
using Point = GrapeCity.Drawing.Point;

namespace GrapeCity.Wpf.SpreadSheet.Shapes
{
	/// <summary>
	/// The WPF visual the engine draws a shape or chart into, to show it or copy it as a picture.
	/// What is drawn is kept in Picture, each call adding to it.
	/// </summary>
	internal sealed class WpfDrawingVisual : DrawingVisual, IDrawingVisual
	{
		internal DrawingGroup Picture { get; } = new DrawingGroup();

		public void DrawRectangle(Brush fill, Pen stroke, Rectangle rect)
		{
			// Append adds to the group's earlier drawings; Open would discard them.
			using (DrawingContext dc = Picture.Append())
			{
				dc.DrawRectangle(ShapesLayer.GetBrush(null, null, fill), ShapesLayer.GetPen(null, null, stroke),
					new Rect(rect.Left, rect.Top, rect.Width, rect.Height));
			}
			Render();
		}

		public void DrawLines(Pen stroke, Point[] points)
		{
			System.Windows.Media.Pen pen = ShapesLayer.GetPen(null, null, stroke);
			// With no pen or no points, nothing is appended and the visual is not re-rendered.
			if (pen == null || points.Length == 0)
			{
				return;
			}
			// The points are joined in order as one open stroked polyline; three points give a
			// start point and two segments.
			var figure = new PathFigure { StartPoint = new System.Windows.Point(points[0].X, points[0].Y) };
			for (int i = 1; i < points.Length; i++)
			{
				figure.Segments.Add(new LineSegment(new System.Windows.Point(points[i].X, points[i].Y), true));
			}
			using (DrawingContext dc = Picture.Append())
			{
				dc.DrawGeometry(null, pen, new PathGeometry(new[] { figure }));
			}
			Render();
		}

		public void DrawText(string text, double size, Brush fill, Rectangle rect)
		{
			// Size and width are kept at least 1, since FormattedText rejects zero or negative
			// values; the text stays on one line, centred and cut with an ellipsis.
			var formatted = new FormattedText(text ?? string.Empty, CultureInfo.CurrentUICulture, FlowDirection.LeftToRight,
				new Typeface(SystemFonts.MessageFontFamily.Source), System.Math.Max(1, size),
				ShapesLayer.GetBrush(null, null, fill) ?? Brushes.Black, 1.0)
			{
				MaxTextWidth = System.Math.Max(1, rect.Width),
				MaxLineCount = 1,
				Trimming = TextTrimming.CharacterEllipsis,
				TextAlignment = TextAlignment.Center
			};
			using (DrawingContext dc = Picture.Append())
			{
				// The text is centred vertically: with a rectangle 20 high and text 14 high, it
				// starts 3 below the top.
				dc.DrawText(formatted, new System.Windows.Point(rect.Left, rect.Top + (rect.Height - formatted.Height) / 2));
			}
			Render();
		}

		/// <summary>The visual shows what the picture holds so far.</summary>
		private void Render()
		{
			// RenderOpen replaces the visual's content, so the whole picture is drawn again on
			// every call.
			using (DrawingContext dc = RenderOpen())
			{
				dc.DrawDrawing(Picture);
			}
		}
	}
}
