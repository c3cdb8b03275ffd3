/*
 * Builds the filled or stroked shapes drawn as arrowheads at the ends of an open line.
 * ArrowHeadSize pairs a width enum with a length enum. GetPaintingRect turns them into an
 * origin-based rectangle by multiplying by the pen thickness. GetGeometry draws the chosen shape
 * inside that rectangle with its tip toward +X, rotates it about a per-style pivot to the line's
 * angle, and translates the pivot onto the given end point. For Arrow, Stealth and Open it also
 * shifts the shape along the line direction. LineCapType and LineCapSize must be set before
 * GetGeometry is called.
 */
using System;
using System.Windows;
using System.Windows.Media;
using FontAndDrawing = GrapeCity.Drawing;

namespace GrapeCity.Wpf.SpreadSheet.Views.Spreadsheet.Shapes
{
    /// <summary>
    /// 线条端点
    /// </summary>
    internal struct ArrowHeadSize
    {
        /// <summary>
        /// Length sets the cap's extent along the line (the rectangle's width); Width sets its
        /// extent across the line (the rectangle's height).
        /// </summary>
        internal FontAndDrawing.ArrowheadLength Length;
        internal FontAndDrawing.ArrowheadWidth Width;

        /// <summary>
        /// Takes width before length, the reverse of the field order.
        /// </summary>
        internal ArrowHeadSize(FontAndDrawing.ArrowheadWidth width, FontAndDrawing.ArrowheadLength length)
        {
            this.Length = length;
            this.Width = width;
        }

        /// <summary>
        /// Medium by medium gives a cap 5 pen-thicknesses on each side.
        /// </summary>
        internal static ArrowHeadSize Default = new ArrowHeadSize() { Width = FontAndDrawing.ArrowheadWidth.Medium, Length = FontAndDrawing.ArrowheadLength.Medium };
    }

    internal class LineCap
    {
        internal FontAndDrawing.ArrowheadStyle LineCapType { get; set; }
        internal ArrowHeadSize LineCapSize { get; set; }

        /// <summary>
        /// Multipliers of the pen thickness; the *_SIZE values size the cap across the line and the
        /// *_ARROW values size it along the line.
        /// </summary>
        const double NARROW_SIZE = 3;
        const double MEDIUM_SIZE = 5;
        const double WIDE_SIZE = 7;
        const double NARROW_ARROW = 3;
        const double MEDIUM_ARROW = 5;
        const double WIDE_ARROW = 7;

        /// <summary>
        /// 根据LineCapType和LineCapSize的值，侧面添加不同类型的端点LineCap
        /// </summary>
        /// <returns>纯粹的LineCap的Rect区域(0,0)开始</returns>
        internal Rect GetPaintingRect(double pathThickness)
        {
            // An enum value outside the three handled cases leaves that dimension at 0. Example:
            // thickness 2, Medium width and Wide length give Height 10 and Width 14.
            var paintingRect = new Rect();

            switch (this.LineCapSize.Width)
            {
                case FontAndDrawing.ArrowheadWidth.Narrow:
                    paintingRect.Height = NARROW_SIZE * pathThickness;
                    break;
                case FontAndDrawing.ArrowheadWidth.Medium:
                    paintingRect.Height = MEDIUM_SIZE * pathThickness;
                    break;
                case FontAndDrawing.ArrowheadWidth.Wide:
                    paintingRect.Height = WIDE_SIZE * pathThickness;
                    break;
            }
            switch (this.LineCapSize.Length)
            {
                case FontAndDrawing.ArrowheadLength.Narrow:
                    paintingRect.Width = NARROW_ARROW * pathThickness;
                    break;
                case FontAndDrawing.ArrowheadLength.Medium:
                    paintingRect.Width = MEDIUM_ARROW * pathThickness;
                    break;
                case FontAndDrawing.ArrowheadLength.Wide:
                    paintingRect.Width = WIDE_ARROW * pathThickness;
                    break;
            }

            return paintingRect;
        }

        /// <summary>
        /// 需要考虑路径的粗细，将线头的位置挪出去=路径粗细的一半
        /// </summary>
        internal PathGeometry GetGeometry(Point centerPoint, double pathThickness, double rotateAngle)
        {
            // 因为旋转点是左上角(0,0)，为了正确旋转，所以得到一个居中的Rect，同时旋转完之后需要平移位置到正确位置
            Point rotatePoint = new Point();

            var paintingRect = this.GetPaintingRect(pathThickness);
            var rotatedGeometry = new PathGeometry();
            var geometry = new PathFigure();
            var transform = new TransformGroup();

            double translateX = 0, translateY = 0;
            // Every shape is laid out pointing toward +X, so a rotation by the line angle turns it
            // to face along the line.
            switch (LineCapType)
            {
                case FontAndDrawing.ArrowheadStyle.Arrow:
                    var halfH = paintingRect.Width / 2; var halfV = paintingRect.Height / 2;
                    geometry.StartPoint = new Point(0, 0);
                    // Segments are created unstroked, so the triangle shows only through its fill.
                    geometry.Segments.Add(new LineSegment(new Point(paintingRect.Width, halfV), false));

                    geometry.Segments.Add(new LineSegment(new Point(0, paintingRect.Height), false));
                    geometry.IsClosed = true;
                    rotatedGeometry.Figures.Add(geometry);

                    // The pivot is the rectangle's centre, so the translation below puts the
                    // centre on the end point before the along-line shift.
                    rotatePoint = new Point(halfH, halfV);

                    var rad = FontAndDrawing.GeometryHelper.ToRadians(rotateAngle);
                    // Moves the shape back along its direction by halfH minus thickness, leaving
                    // the tip pathThickness beyond the end point. Example: thickness 2, medium:
                    // Width 10, halfH 5, shift 3, so at angle 0 the tip lands at centerPoint.X +
                    // 2.
                    translateX = -(halfH - pathThickness) * Math.Cos(rad);
                    translateY = -(halfH - pathThickness) * Math.Sin(rad);
                    break;
                case FontAndDrawing.ArrowheadStyle.Stealth:
                    halfV = paintingRect.Height / 2;
                    geometry.StartPoint = new Point(0, 0);
                    geometry.Segments.Add(new LineSegment(new Point(paintingRect.Width, halfV), false));

                    geometry.Segments.Add(new LineSegment(new Point(0, paintingRect.Height), false));

                    // The fourth point pulls the back edge in to a notch one third of the way
                    // along, giving the swept-back stealth outline.
                    geometry.Segments.Add(new LineSegment(new Point(paintingRect.Width * 1 / 3, halfV), false));
                    geometry.IsClosed = true;

                    rotatedGeometry.Figures.Add(geometry);

                    // The pivot is the notch point, which sits 2/3 of the width behind the tip.
                    rotatePoint = new Point(paintingRect.Width * 1 / 3, halfV);

                    // Same result as the Arrow case: the tip ends pathThickness beyond the end
                    // point, because the tip is 2W/3 ahead of the pivot.
                    translateX = -(paintingRect.Width * 2 / 3 - pathThickness) * Math.Cos(FontAndDrawing.GeometryHelper.ToRadians(rotateAngle));
                    translateY = -(paintingRect.Width * 2 / 3 - pathThickness) * Math.Sin(FontAndDrawing.GeometryHelper.ToRadians(rotateAngle));
                    break;
                case FontAndDrawing.ArrowheadStyle.Diamond:
                    // Diamond and Oval are centred on the end point with no along-line shift.
                    geometry.StartPoint = new Point(0, paintingRect.Height / 2);
                    geometry.Segments.Add(new LineSegment(new Point(paintingRect.Width / 2, paintingRect.Height), false));
                    geometry.Segments.Add(new LineSegment(new Point(paintingRect.Width, paintingRect.Height / 2), false));

                    geometry.Segments.Add(new LineSegment(new Point(paintingRect.Width / 2, 0), false));
                    geometry.IsClosed = true;
                    rotatePoint = new Point(paintingRect.Width / 2, paintingRect.Height / 2);

                    rotatedGeometry.Figures.Add(geometry);
                    break;
                case FontAndDrawing.ArrowheadStyle.Oval:
                    rotatedGeometry.AddGeometry(new EllipseGeometry(paintingRect));
                    rotatePoint = new Point(paintingRect.Width / 2, paintingRect.Height / 2);
                    break;

                case FontAndDrawing.ArrowheadStyle.Open:
                    // Open is a stroked, unclosed chevron. Its arms start half a thickness left of
                    // the origin, and its apex is pulled back by thickness × W/H so the stroke's
                    // outer edge stays near the rectangle.
                    var p = -pathThickness / 2;
                    geometry.StartPoint = new Point(p, 0);
                    geometry.Segments.Add(new LineSegment(new Point(paintingRect.Width - pathThickness * (paintingRect.Width / paintingRect.Height), paintingRect.Height / 2), true));
                    geometry.Segments.Add(new LineSegment(new Point(p, paintingRect.Height), true));
                    rotatedGeometry.Figures.Add(geometry);

                    // Example: thickness 2, medium: W = H = 10, apex x 8, pivot x 7. After the
                    // shift of −2, the apex sits 1 unit behind the end point at angle 0.
                    rotatePoint = new Point(paintingRect.Width / 2 + pathThickness, paintingRect.Height / 2);

                    var rad1 = FontAndDrawing.GeometryHelper.ToRadians(rotateAngle);
                    translateX = -pathThickness * Math.Cos(rad1);
                    translateY = -pathThickness * Math.Sin(rad1);
                    break;
            }

            // Whole turns, including 0, skip the rotation. Rotation is added to the group before
            // translation, so the shape turns in place and is then moved.
            if (rotateAngle % 360 != 0)
            {
                transform.Children.Add(new RotateTransform(rotateAngle, rotatePoint.X, rotatePoint.Y));
            }
            // Lands the pivot on centerPoint, plus the per-style shift along the line.
            transform.Children.Add(new TranslateTransform(centerPoint.X - rotatePoint.X + translateX, centerPoint.Y - rotatePoint.Y + translateY));
            rotatedGeometry.Transform = transform;
            return rotatedGeometry;
        }
    }
}
