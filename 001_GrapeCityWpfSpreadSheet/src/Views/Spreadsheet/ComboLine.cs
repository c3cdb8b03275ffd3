/*
 * Draws one spreadsheet border line as a WPF Canvas. The line runs along a cell edge or across a
 * cell diagonally, and spans the cells from StartRow/StartCol to EndRow/EndCol.
 * GetBorderInformation asks the shared BorderLineLayoutEngine for the lines that meet this one:
 * neighbours on the same edge, crossing "breaker" edges and diagonals. It passes them to the
 * double, slanted-dash-dot or default layout helper, which returns per-point adjustments.
 * Layout(viewport, offsetX, offsetY) adds the pixel size of the cell run to those adjustments to
 * get coordinates and dash offsets, and OnRender draws from them. IsGetCellBorder caches the first
 * step, and setting EndRow or EndCol clears it.
 */
using System;
using System.Collections.Generic;
using GrapeCity.Spreadsheet;

using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using HorizontalAlignment = System.Windows.HorizontalAlignment;
using VerticalAlignment = System.Windows.VerticalAlignment;
using System.Windows.Shapes;
using Brush = System.Windows.Media.Brush;

namespace GrapeCity.Wpf.SpreadSheet.Views.Spreadsheet
{
    /// <summary>
    /// Callers set BordersIndex, the row and column range, the _borderLine field and optionally
    /// Color and IsDiagonal, then call GetBorderInformation and Layout(viewport, ...) in that order
    /// before rendering. OnRender reads only the arrays those two steps produce.
    /// </summary>
    internal class ComboLine : Canvas
    {
        /// <summary>
        /// BorderLine has only a getter, so this internal field is the one place the line can be
        /// assigned. Its style picks the layout helper in both layout steps and the drawing branch
        /// in OnRender, and it is passed by ref to GetBorderLineData.
        /// </summary>
        internal GrapeCity.Spreadsheet.BorderLine _borderLine;
        /// <summary>
        /// Start and end points built by Layout(viewport, ...). Indices 0/1 hold the first stroke
        /// and 2/3 the second stroke of a slanted or double diagonal line. A double edge line has
        /// six entries and draws its second stroke from 4/5. OnRender draws nothing while either
        /// array is null.
        /// </summary>
        private double[] xData;
        private double[] yData;
        /// <summary>
        /// Pen dash offsets for OnRender: one entry for default styles, and two (far dash, then
        /// middle dash) for slanted dash-dot.
        /// </summary>
        private double[] strokeDashOffsets;
        /// <summary>
        /// Corners of the clip rectangles for a double diagonal line, two per stroke, derived from
        /// the clip adjustment arrays by adding the block's width and height.
        /// </summary>
        private double[] clipOffsetXData;
        private double[] clipOffsetYData;
        /// <summary>
        /// Per-point offsets returned through out parameters by the layout helpers.
        /// Layout(viewport, ...) adds the cell run's width or height to them to get xData and
        /// yData.
        /// </summary>
        private double[] xAdjustData;
        private double[] yAdjustData;
        /// <summary>
        /// Written only by the double-line diagonal helper in LayoutDiagonal; the other branches
        /// leave whatever values they already held.
        /// </summary>
        private double[] clipOffsetXAdjustData;
        private double[] clipOffsetYAdjustData;
        /// <summary>
        /// Chooses clipping and the second-stroke indices in OnRender. It is set through IsDiagonal
        /// on its own, while Layout picks diagonal geometry from _bordersIndex.
        /// </summary>
        private bool _isDiagonal;
        private int _startRow;
        private int _endRow;
        private int _startCol;
        private int _endCol;
        private GrapeCity.Spreadsheet.BordersIndex _bordersIndex;
        private Brush _color;
        /// <summary>
        /// Only stored and copied by Clone in this class.
        /// </summary>
        private bool _isGridLine;


        /// <summary>
        /// True once GetBorderInformation has fetched the neighbouring lines and run the helper
        /// layout. While it stays true, later calls to GetBorderInformation do nothing.
        /// </summary>
        public bool IsGetCellBorder { get; set; }


        /// <summary>
        /// Left and Top alignment stop the canvas from being centred or stretched in a larger
        /// layout slot, so coordinates measured from its origin are not shifted.
        /// </summary>
        internal ComboLine()
        {
            this.HorizontalAlignment = HorizontalAlignment.Left;
            this.VerticalAlignment = VerticalAlignment.Top;
        }

        /// <summary>
        /// Copies range, index, line, colour and flags, but none of the coordinate or adjustment
        /// arrays. The copy therefore has null xData and draws nothing until GetBorderInformation
        /// and Layout(viewport, ...) run on it. IsGetCellBorder starts false on the copy, so its
        /// neighbours are fetched again.
        /// </summary>
        internal ComboLine Clone()
        {
            ComboLine cl = new ComboLine();
            cl._isDiagonal = _isDiagonal;
            cl._startRow = _startRow;
            cl._endRow = _endRow;
            cl._startCol = _startCol;
            cl._endCol = _endCol;
            cl._bordersIndex = _bordersIndex;
            cl._borderLine = _borderLine;
            cl._color = _color;
            cl._isGridLine = _isGridLine;

            return cl;
        }

        internal bool IsGridLine
        {
            get { return _isGridLine; }
            set { if (_isGridLine != value) { _isGridLine = value; } }
        }
        /// <summary>
        /// A null brush is drawn as black by OnRender.
        /// </summary>
        internal Brush Color
        {
            get
            {
                return _color;
            }
            set { _color = value; }
        }

        /// <summary>
        /// Unlike EndRow and EndCol, changing StartRow or StartCol does not clear IsGetCellBorder.
        /// </summary>
        public int StartRow
        {
            get { return _startRow; }
            set { _startRow = value; }
        }

        public int StartCol
        {
            get { return _startCol; }
            set { _startCol = value; }
        }

        /// <summary>
        /// Clears the neighbour cache through LayoutChanged on every assignment, even when the
        /// value is unchanged.
        /// </summary>
        public int EndRow
        {
            get { return _endRow; }
            set
            {
                _endRow = value;
                LayoutChanged();
            }
        }

        public int EndCol
        {
            get { return _endCol; }
            set
            {
                _endCol = value;
                LayoutChanged();
            }
        }

        internal bool IsDiagonal
        {
            get { return _isDiagonal; }
            set { _isDiagonal = value; }
        }

        /// <summary>
        /// Only invalidates the neighbour lookup. xData, yData and the adjustment arrays keep their
        /// old values until GetBorderInformation and Layout(viewport, ...) run again.
        /// </summary>
        internal void LayoutChanged()
        {
            IsGetCellBorder = false;
        }
        /// <summary>
        /// DiagonalUp and DiagonalDown select the diagonal path in both layout steps, and EdgeTop
        /// and EdgeBottom the horizontal path. Every other value falls into the vertical path,
        /// where only EdgeRight moves the line to the far side of the column.
        /// </summary>
        public GrapeCity.Spreadsheet.BordersIndex BordersIndex
        {
            get { return _bordersIndex; }
            set { _bordersIndex = value; }
        }

        internal GrapeCity.Spreadsheet.BorderLine BorderLine
        {
            get { return this._borderLine; }
        }

        /// <summary>
        /// Picks the helper from the main line's style. Only the double style receives neighborLine
        /// and returns clip adjustments. The slanted and default helpers fill xAdjustData and
        /// yAdjustData alone, so the clip arrays are reused only by double lines.
        /// </summary>
        internal void LayoutDiagonal(bool isUp, GrapeCity.Spreadsheet.BorderLine mainLine, GrapeCity.Spreadsheet.BorderLine topLine, GrapeCity.Spreadsheet.BorderLine bottomLine, GrapeCity.Spreadsheet.BorderLine leftLine, GrapeCity.Spreadsheet.BorderLine rightLine, GrapeCity.Spreadsheet.BorderLine neighborLine)
        {
            if (mainLine.Style == BorderLineStyle.Double)
            {
                DoubleLineLayout.LayoutDiagonal(isUp, mainLine, topLine, bottomLine, leftLine, rightLine, neighborLine, out xAdjustData, out yAdjustData, out clipOffsetXAdjustData, out clipOffsetYAdjustData);
            }
            else if (mainLine.Style == BorderLineStyle.SlantedDashDot)
            {
                SlantedLinelayout.LayoutDiagonal(isUp, mainLine, topLine, bottomLine, leftLine, rightLine, out xAdjustData, out yAdjustData);
            }
            else
            {
                DefaultLineLayout.LayoutDiagonal(isUp, mainLine, topLine, bottomLine, leftLine, rightLine, out xAdjustData, out yAdjustData);
            }
        }


        /// <summary>
        /// An empty or no-line style is checked first and goes to the default helper, the same
        /// helper as any style other than double or slanted. Only the double helper receives the
        /// four diagonal lines. GetBorderInformation passes them so that each ...Down parameter
        /// receives a DiagonalDown line.
        /// </summary>
        internal void Layout(BorderLineLayoutEngine borderLineLayoutEngine, GrapeCity.Spreadsheet.BordersIndex bordersIndex, GrapeCity.Spreadsheet.BorderLine mainLine, GrapeCity.Spreadsheet.BorderLine previousLine, GrapeCity.Spreadsheet.BorderLine nextLine, GrapeCity.Spreadsheet.BorderLine previousBreaker1, GrapeCity.Spreadsheet.BorderLine previousBreaker2, GrapeCity.Spreadsheet.BorderLine nextBreaker1, GrapeCity.Spreadsheet.BorderLine nextBreaker2, GrapeCity.Spreadsheet.BorderLine previousDiagonalDown, GrapeCity.Spreadsheet.BorderLine previousDiagonalUp, GrapeCity.Spreadsheet.BorderLine nextDiagonalDown, GrapeCity.Spreadsheet.BorderLine nextDiagonalUp)
        {
            if (!BorderLineLayoutEngine.IsEmptyOrNoLine(mainLine.Style))
            {
                if (mainLine.Style == BorderLineStyle.Double)
                {
                    DoubleLineLayout.Layout(borderLineLayoutEngine, bordersIndex, mainLine, previousLine, nextLine, previousBreaker1, previousBreaker2, nextBreaker1, nextBreaker2, previousDiagonalDown, previousDiagonalUp, nextDiagonalDown, nextDiagonalUp, out xAdjustData, out yAdjustData);
                }
                else if (mainLine.Style == BorderLineStyle.SlantedDashDot)
                {
                    SlantedLinelayout.Layout(borderLineLayoutEngine, bordersIndex, mainLine, previousLine, nextLine, previousBreaker1, previousBreaker2, nextBreaker1, nextBreaker2, out xAdjustData, out yAdjustData);
                }
                else
                {
                    DefaultLineLayout.Layout(borderLineLayoutEngine, bordersIndex, mainLine, previousLine, nextLine, previousBreaker1, previousBreaker2, nextBreaker1, nextBreaker2, out xAdjustData, out yAdjustData);
                }
            }
            else
            {
                DefaultLineLayout.Layout(borderLineLayoutEngine, bordersIndex, mainLine, previousLine, nextLine, previousBreaker1, previousBreaker2, nextBreaker1, nextBreaker2, out xAdjustData, out yAdjustData);
            }
        }


        /// <summary>
        /// Measures children as Canvas does, but reports the whole available size as the desired
        /// size instead of the zero size Canvas itself returns.
        /// </summary>
        protected override Size MeasureOverride(Size constraint)
        {
            base.MeasureOverride(constraint);
            return constraint;
        }

        protected override Size ArrangeOverride(Size arrangeSize)
        {
            return base.ArrangeOverride(arrangeSize);
        }

        /// <summary>
        /// Aliased edges on this element keep one-pixel lines from being blurred by anti-aliasing.
        /// The indices read below must match the array lengths Layout(viewport, ...) built for the
        /// same style and index.
        /// </summary>
        protected override void OnRender(DrawingContext dc)
        {
            RenderOptions.SetEdgeMode(this, EdgeMode.Aliased);
            if (xData != null && yData != null)
            {
                // Provides the dash patterns and drawing thickness for the current style. Only the
                // slanted and default branches use it.
                BorderLineData borderLineData = BorderLineLayoutEngine.GetBorderLineData(ref _borderLine);
                Brush brush = this._color ?? System.Windows.Media.Brushes.Black;
                // A double line is two one-pixel strokes: the first from points 0/1, the second
                // from 4/5 on an edge or from 2/3 on a diagonal.
                if (this._borderLine.Style == BorderLineStyle.Double)
                {
                    double x1 = 0;
                    double x2 = 0;
                    double y1 = 0;
                    double y2 = 0;
                    double startX1 = xData[0];
                    double endX1 = xData[1];
                    double startY1 = yData[0];
                    double endY1 = yData[1];

                    // Without clip data the clip corners stay at zero.
                    if (clipOffsetXData != null)
                    {
                        x1 = clipOffsetXData[0];
                        x2 = clipOffsetXData[1];
                    }
                    if (clipOffsetYData != null)
                    {
                        y1 = clipOffsetYData[0];
                        y2 = clipOffsetYData[1];
                    }

                    Pen outPen1 = new Pen();
                    outPen1.Brush = brush;
                    outPen1.Thickness = 1;
                    outPen1.LineJoin = PenLineJoin.Bevel;

                    // On a diagonal each stroke is clipped to its own rectangle. A Rect built from
                    // two points covers both corners in either order, so an up diagonal whose y
                    // values fall from recordHeight to 0 still yields a valid rectangle.
                    if (IsDiagonal)
                    {
                        Point clipStartPoint1 = new Point(x1, y1);
                        Point clipEndPoint1 = new Point(x2, y2);
                        dc.PushClip(new RectangleGeometry(new System.Windows.Rect(clipStartPoint1, clipEndPoint1)));
                    }
                    dc.DrawLine(outPen1, new Point(startX1, startY1), new Point(endX1, endY1));
                    if (IsDiagonal)
                    {
                        // Removes the clip pushed above so it does not affect the second stroke.
                        dc.Pop();
                    }
                    // An edge double line skips indices 2 and 3; its second stroke comes from the
                    // last pair of its six entries.
                    if (!IsDiagonal)
                    {
                        Pen outPen2 = new Pen();
                        outPen2.Brush = brush;
                        outPen2.Thickness = 1;
                        startX1 = xData[4];
                        endX1 = xData[5];
                        startY1 = yData[4];
                        endY1 = yData[5];
                        dc.DrawLine(outPen2, new Point(startX1, startY1), new Point(endX1, endY1));
                    }
                    else
                    {
                        Pen outPen2 = new Pen();
                        outPen2.Brush = brush;
                        outPen2.Thickness = 1;
                        double x3 = 0;
                        double x4 = 0;
                        double y3 = 0;
                        double y4 = 0;
                        double startX2 = xData[2];
                        double endX2 = xData[3];
                        double startY2 = yData[2];
                        double endY2 = yData[3];

                        // The second stroke's clip rectangle uses its own corners, entries 2 and
                        // 3, so the two strokes are trimmed separately.
                        if (clipOffsetXData != null)
                        {
                            x3 = clipOffsetXData[2];
                            x4 = clipOffsetXData[3];
                        }
                        if (clipOffsetYData != null)
                        {
                            y3 = clipOffsetYData[2];
                            y4 = clipOffsetYData[3];
                        }

                        Point clipStartPoint2 = new Point(x3, y3);
                        Point clipEndPoint2 = new Point(x4, y4);
                        dc.PushClip(new RectangleGeometry(new System.Windows.Rect(clipStartPoint2, clipEndPoint2)));
                        dc.DrawLine(outPen2, new Point(startX2, startY2), new Point(endX2, endY2));
                        dc.Pop();
                    }
                }
                else if (_borderLine.Style == BorderLineStyle.SlantedDashDot)
                {
                    Path path = new Path();
                    double startX1 = xData[0];
                    double endX1 = xData[1];
                    double startY1 = yData[0];
                    double endY1 = yData[1];
                    Point startPoint1 = new Point(startX1, startY1);
                    Point endPoint1 = new Point(endX1, endY1);
                    Pen outPen1 = new Pen();
                    outPen1.Thickness = 1;
                    outPen1.Brush = brush;
                    outPen1.DashCap = PenLineCap.Flat;
                    outPen1.DashStyle = new DashStyle(borderLineData.FarDash, strokeDashOffsets[0]);
                    dc.DrawLine(outPen1, startPoint1, endPoint1);

                    Pen midPen = new Pen();

                    double startX2 = xData[2];
                    double endX2 = xData[3];
                    double startY2 = yData[2];
                    double endY2 = yData[3];
                    Point startPoint2 = new Point(startX2, startY2);
                    Point endPoint2 = new Point(endX2, endY2);
                    midPen.Thickness = 1;
                    midPen.DashCap = PenLineCap.Flat;
                    midPen.Brush = brush;
                    midPen.DashStyle = new DashStyle(borderLineData.MiddleDash, strokeDashOffsets[1]);
                    dc.DrawLine(midPen, startPoint2, endPoint2);
                }
                else
                {
                    double startX = xData[0];
                    double endX = xData[1];
                    double startY = yData[0];
                    double endY = yData[1];

                    Point startPoint = new Point(startX, startY);
                    Point endPoint = new Point(endX, endY);

                    Pen midPen = new Pen();
                    midPen.Thickness = borderLineData.DrawingThickness;
                    midPen.Brush = brush;
                    midPen.DashCap = PenLineCap.Flat;
                    // WPF measures dash lengths and offsets in multiples of the pen thickness, so
                    // Layout already divided the position by DrawingThickness to get this offset.
                    midPen.DashStyle = new DashStyle(borderLineData.MiddleDash, strokeDashOffsets[0]);
                    dc.DrawLine(midPen, startPoint, endPoint);
                }
            }
        }

        /// <summary>
        /// Adds delta to the source element by element into a new array of the source's length;
        /// delta must be at least that long. For example, {0.5, -0.5} plus {0, 120} gives {0.5,
        /// 119.5}. A null source returns null, which later leaves OnRender with nothing to draw.
        /// </summary>
        private double[] GetArray(double[] sourceArray, double[] delta)
        {
            if (sourceArray != null)
            {
                double[] result = new double[sourceArray.Length];
                for (int i = 0; i < sourceArray.Length; i++)
                {
                    result[i] = sourceArray[i] + delta[i];
                }
                return result;
            }
            return null;
        }

        /// <summary>
        /// Turns the helper adjustments into drawing coordinates for the current viewport, using
        /// cell rectangles from viewport.GetLayoutInfo shifted by offsetX and offsetY. It indexes
        /// xAdjustData directly in the default branches, so GetBorderInformation must have filled
        /// the adjustments first.
        /// </summary>
        internal void Layout(Viewport viewport, double offsetX, double offsetY)
        {
            BelnoRex spread = viewport.Spread;

            BorderLineLayoutEngine borderLineLayoutEngine = spread.SharedObjects.BorderLineLayoutEngine;

            BorderLineStyle style = _borderLine.Style;
            // Only the default and empty-style branches use this, for the dash offset and
            // thickness.
            BorderLineData borderLineData = BorderLineLayoutEngine.GetBorderLineData(ref _borderLine);

            Worksheet worksheet = viewport.Worksheet;
            if ((_bordersIndex == BordersIndex.DiagonalDown) || (_bordersIndex == BordersIndex.DiagonalUp))
            {
                bool isUp = _bordersIndex == BordersIndex.DiagonalUp ? true : false;

                int startRow = StartRow;
                int startCol = StartCol;
                int endRow = EndRow;
                int endCol = EndCol;

                List<System.Windows.Rect> list = new List<System.Windows.Rect>();

                double left, top, width, height;

                // The block spans from the start cell's rectangle to the end cell's. When both are
                // the same cell the list holds one rectangle and the span is that cell's own size.
                viewport.GetLayoutInfo(startRow, startCol, out left, out top, out width, out height, offsetX, offsetY);
                list.Add(new System.Windows.Rect(left, top, width, height));
                if (startRow != endRow || startCol != endCol)
                {
                    double left1, top1, width1, height1;
                    viewport.GetLayoutInfo(endRow, endCol, out left1, out top1, out width1, out height1, offsetX, offsetY);
                    list.Add(new System.Windows.Rect(left1, top1, width1, height1));
                }
                double recordWidth = 0;
                double recordHeight = 0;
                // Example: a start cell at left 10 and an end cell ending at right 160 give
                // recordWidth 150. A start top of 20 and an end bottom of 80 give recordHeight 60.
                recordWidth = list[list.Count - 1].Right - list[0].Left;
                recordHeight = list[list.Count - 1].Bottom - list[0].Top;
                // Double diagonals get four points for two strokes, plus clip corners shifted by
                // the same span so each clip rectangle covers the whole block.
                if (style == BorderLineStyle.Double)
                {
                    xData = GetArray(xAdjustData, new double[] { 0, recordWidth, 0, recordWidth });
                    // An up diagonal runs from the bottom-left (y = recordHeight) to the top-right
                    // (y = 0). A down diagonal runs from the top-left to the bottom-right.
                    if (isUp)
                    {
                        yData = GetArray(yAdjustData, new double[] { recordHeight, 0, recordHeight, 0 });
                        clipOffsetYData = GetArray(clipOffsetYAdjustData, new double[] { recordHeight, 0, recordHeight, 0 });
                    }
                    else
                    {
                        yData = GetArray(yAdjustData, new double[] { 0, recordHeight, 0, recordHeight });
                        clipOffsetYData = GetArray(clipOffsetYAdjustData, new double[] { 0, recordHeight, 0, recordHeight });
                    }
                    clipOffsetXData = GetArray(clipOffsetXAdjustData, new double[] { 0, recordWidth, 0, recordWidth });
                }
                else if (style == BorderLineStyle.SlantedDashDot)
                {
                    xData = GetArray(xAdjustData, new double[] { 0, recordWidth, 0, recordWidth });

                    if (isUp)
                    {
                        yData = GetArray(yAdjustData, new double[] { recordHeight, 0, recordHeight, 0 });
                    }
                    else
                    {
                        yData = GetArray(yAdjustData, new double[] { 0, recordHeight, 0, recordHeight });
                    }
                    // The far-dash offset is one pixel behind the middle-dash offset. Both follow
                    // the line's horizontal position in the viewport rather than its own start, so
                    // xData[0] = 0 and left = 40 give {39, 40}.
                    double offsetStart1 = xData[0] + left - 1;
                    double offsetEnd1 = xData[0] + left;

                    strokeDashOffsets = new double[] { offsetStart1, offsetEnd1 };
                }
                else
                {
                    xData = GetArray(xAdjustData, new double[] { 0, recordWidth });

                    if (isUp)
                    {
                        yData = GetArray(yAdjustData, new double[] { recordHeight, 0 });
                    }
                    else
                    {
                        yData = GetArray(yAdjustData, new double[] { 0, recordHeight });
                    }
                    // The test is (StrokeDashOffset + DrawingThickness) == 0, because addition
                    // binds before ==. In that case the offset is 0. Otherwise it is the start x
                    // in the viewport divided by the thickness: xAdjustData[0] = 0.5, left = 40
                    // and thickness 2 give 20.25.
                    strokeDashOffsets = new double[] { borderLineData.StrokeDashOffset + borderLineData.DrawingThickness == 0 ? 0 : (xAdjustData[0] + left) / borderLineData.DrawingThickness };
                }
            }
            else if (_bordersIndex == BordersIndex.EdgeTop || _bordersIndex == BordersIndex.EdgeBottom)
            {
                int startRow = StartRow;
                int startCol = StartCol;
                int endCol = EndCol;
                List<System.Windows.Rect> list = new List<System.Windows.Rect>();

                double left, top, width, height;
                viewport.GetLayoutInfo(startRow, startCol, out left, out top, out width, out height, offsetX, offsetY);
                list.Add(new System.Windows.Rect(left, top, width, height));
                if (this.EndCol != this.StartCol)
                {
                    double left1, top1, width1, height1;
                    viewport.GetLayoutInfo(startRow, endCol, out left1, out top1, out width1, out height1, offsetX, offsetY);
                    list.Add(new System.Windows.Rect(left1, top1, width1, height1));
                }

                // Despite the names, recordTop is the start cell's left x and recordWidth the
                // horizontal span to the end cell's right edge. recordHeight is the row height,
                // the end cell's bottom minus the start cell's top.
                double recordTop = list[0].Left;
                double recordBottom = list[list.Count - 1].Right;
                double recordWidth = recordBottom - recordTop;

                double recordLeft = list[list.Count - 1].Bottom;
                double recordRight = list[0].Top;
                double recordHeight = recordLeft - recordRight;

                // Real line styles get per-style point counts. The else branch gives empty or
                // no-line styles the two-point default layout.
                if (!BorderLineLayoutEngine.IsEmptyOrNoLine(this._borderLine.Style))
                {
                    if (style == BorderLineStyle.Double)
                    {
                        // Six points for a double edge; OnRender draws pairs 0/1 and 4/5.
                        xData = GetArray(xAdjustData, new double[] { 0, recordWidth, 0, recordWidth, 0, recordWidth });
                        // A bottom edge moves every point down by the row height. A top edge uses
                        // the helper's y values as they are, with yData referring to the same
                        // array as yAdjustData.
                        if (_bordersIndex == BordersIndex.EdgeBottom)
                        {
                            yData = GetArray(yAdjustData, new double[] { recordHeight, recordHeight, recordHeight, recordHeight, recordHeight, recordHeight });
                        }
                        else
                        {
                            yData = yAdjustData;
                        }
                    }
                    else if (style == BorderLineStyle.SlantedDashDot)
                    {
                        xData = GetArray(xAdjustData, new double[] { 0, recordWidth, 0, recordWidth });
                        if (_bordersIndex == BordersIndex.EdgeBottom)
                        {
                            yData = GetArray(yAdjustData, new double[] { recordHeight, recordHeight, recordHeight, recordHeight });
                        }
                        else
                        {
                            yData = yAdjustData;
                        }
                        // Same one-pixel pair as on diagonals, but positioned by recordTop, the
                        // start cell's left x. For example, xData[0] = 0 and recordTop = 60 give
                        // {59, 60}.
                        double offsetStart1 = xData[0] + recordTop - 1;
                        double offsetEnd1 = xData[0] + recordTop;

                        strokeDashOffsets = new double[] { offsetStart1, offsetEnd1 };
                    }
                    else
                    {
                        xData = GetArray(xAdjustData, new double[] { 0, recordWidth });
                        if (_bordersIndex == BordersIndex.EdgeBottom)
                        {
                            yData = GetArray(yAdjustData, new double[] { recordHeight, recordHeight });
                        }
                        else
                        {
                            yData = yAdjustData;
                        }
                        // Uses the same zero test as the diagonal branch; the dash phase follows
                        // the line's left x in the viewport divided by the drawing thickness.
                        strokeDashOffsets = new double[] { borderLineData.StrokeDashOffset + borderLineData.DrawingThickness == 0 ? 0 : (xData[0] + recordTop) / borderLineData.DrawingThickness };
                    }
                }
                else
                {
                    // Empty or no-line styles still get a two-point layout, so OnRender's default
                    // branch has points to use.
                    xData = GetArray(xAdjustData, new double[] { 0, recordWidth });
                    if (_bordersIndex == BordersIndex.EdgeBottom)
                    {
                        yData = GetArray(yAdjustData, new double[] { recordHeight, recordHeight });
                    }
                    else
                    {
                        yData = yAdjustData;
                    }
                    strokeDashOffsets = new double[] { borderLineData.StrokeDashOffset + borderLineData.DrawingThickness == 0 ? 0 : (xData[0] + recordTop) / borderLineData.DrawingThickness };
                }
            }
            else
            {
                // Every index other than the diagonals and top/bottom edges is laid out as a
                // vertical line down column StartCol from StartRow to EndRow; EndCol is not read
                // here.
                int startRow = StartRow;
                int startCol = StartCol;
                int endRow = EndRow;
                List<System.Windows.Rect> list = new List<System.Windows.Rect>();

                double left, top, width, height;
                viewport.GetLayoutInfo(startRow, startCol, out left, out top, out width, out height, offsetX, offsetY);
                list.Add(new System.Windows.Rect(left, top, width, height));
                if (startRow != endRow)
                {
                    // The end cell's values overwrite left, top, width and height, which this
                    // branch does not read again.
                    viewport.GetLayoutInfo(endRow, startCol, out left, out top, out width, out height, offsetX, offsetY);
                    list.Add(new System.Windows.Rect(left, top, width, height));
                }

                // recordTop and recordHeight give the vertical start and span, and recordLeft
                // minus recordRight gives the column width. For example, rows from top 20 to
                // bottom 100 give recordHeight 80.
                double recordTop = list[0].Top;
                double recordBottom = list[list.Count - 1].Bottom;
                double recordHeight = recordBottom - recordTop;

                double recordLeft = list[list.Count - 1].Right;
                double recordRight = list[0].Left;
                double recordWidth = recordLeft - recordRight;
                if (!BorderLineLayoutEngine.IsEmptyOrNoLine(_borderLine.Style))
                {
                    if (style == BorderLineStyle.Double)
                    {
                        yData = GetArray(yAdjustData, new double[] { 0, recordHeight, 0, recordHeight, 0, recordHeight });
                        // A right edge moves every point across by the column width. Any other
                        // index here uses the helper's x values as they are.
                        if (_bordersIndex == BordersIndex.EdgeRight)
                        {
                            xData = GetArray(xAdjustData, new double[] { recordWidth, recordWidth, recordWidth, recordWidth, recordWidth, recordWidth });
                        }
                        else
                        {
                            xData = xAdjustData;
                        }
                    }
                    else if (style == BorderLineStyle.SlantedDashDot)
                    {
                        yData = GetArray(yAdjustData, new double[] { 0, recordHeight, 0, recordHeight });
                        if (_bordersIndex == BordersIndex.EdgeRight)
                        {
                            xData = GetArray(xAdjustData, new double[] { recordWidth, recordWidth, recordWidth, recordWidth });
                        }
                        else
                        {
                            xData = xAdjustData;
                        }
                        // The far and middle dash offsets are one pixel apart and follow the
                        // line's vertical position; yData[0] = 0 and recordTop = 20 give {19, 20}.
                        double offsetStart1 = yData[0] + recordTop - 1;
                        double offsetEnd1 = yData[0] + recordTop;

                        strokeDashOffsets = new double[] { offsetStart1, offsetEnd1 };
                    }
                    else
                    {
                        yData = GetArray(yAdjustData, new double[] { 0, recordHeight });
                        if (_bordersIndex == BordersIndex.EdgeRight)
                        {
                            xData = GetArray(xAdjustData, new double[] { recordWidth, recordWidth });
                        }
                        else
                        {
                            xData = xAdjustData;
                        }
                        // As for horizontal lines, but the dash phase follows the start y in the
                        // viewport divided by the thickness.
                        strokeDashOffsets = new double[] { borderLineData.StrokeDashOffset + borderLineData.DrawingThickness == 0 ? 0 : (yData[0] + recordTop) / borderLineData.DrawingThickness };
                    }
                }
                else
                {
                    yData = GetArray(yAdjustData, new double[] { 0, recordHeight });
                    if (_bordersIndex == BordersIndex.EdgeRight)
                    {
                        xData = GetArray(xAdjustData, new double[] { recordWidth, recordWidth });
                    }
                    else
                    {
                        xData = xAdjustData;
                    }
                    strokeDashOffsets = new double[] { borderLineData.StrokeDashOffset + borderLineData.DrawingThickness == 0 ? 0 : (yData[0] + recordTop) / borderLineData.DrawingThickness };
                }
            }
        }

        /// <summary>
        /// Fetches the lines that meet this one from the engine and runs the matching helper, then
        /// sets the flag so repeat calls skip all lookups until LayoutChanged clears it. Only the
        /// context's viewport and the context itself are passed on to the engine.
        /// </summary>
        internal void GetBorderInformation(PaintingContext context)
        {
            if (!IsGetCellBorder)
            {
                Viewport viewport = context.Viewport;
                BorderLineLayoutEngine borderLineLayoutEngine = viewport.Spread.SharedObjects.BorderLineLayoutEngine;

                // A diagonal looks only at its start cell: its four edges and its other diagonal,
                // which only the double layout uses as neighborLine.
                if ((_bordersIndex == BordersIndex.DiagonalDown) || (_bordersIndex == BordersIndex.DiagonalUp))
                {
                    bool isUp = _bordersIndex == BordersIndex.DiagonalUp ? true : false;

                    int mainRow = StartRow;
                    int mainCol = StartCol;

                    BorderLine topLine = borderLineLayoutEngine.GetBorderLine(viewport, context, mainRow, mainCol, BordersIndex.EdgeTop
                        , false, BordersIndex.EdgeLeft);

                    BorderLine leftLine = borderLineLayoutEngine.GetBorderLine(viewport, context, mainRow, mainCol, BordersIndex.EdgeLeft
                          , false, BordersIndex.EdgeLeft);
                    BorderLine bottomLine = borderLineLayoutEngine.GetBorderLine(viewport, context, mainRow, mainCol, BordersIndex.EdgeBottom
                  , false, BordersIndex.EdgeLeft);
                    BorderLine rightLine = borderLineLayoutEngine.GetBorderLine(viewport, context, mainRow, mainCol, BordersIndex.EdgeRight
                  , false, BordersIndex.EdgeLeft);

                    // An up diagonal's neighbour is the same cell's DiagonalDown line, and a down
                    // diagonal's neighbour is its DiagonalUp line.
                    BorderLine neighbor;
                    if (isUp)
                    {
                        neighbor = borderLineLayoutEngine.GetBorderLine(viewport, context, mainRow, mainCol, BordersIndex.DiagonalDown
                      , false, BordersIndex.EdgeLeft);
                    }
                    else
                    {
                        neighbor = borderLineLayoutEngine.GetBorderLine(viewport, context, mainRow, mainCol, BordersIndex.DiagonalUp
                      , false, BordersIndex.EdgeLeft);
                    }

                    LayoutDiagonal(isUp, this._borderLine, topLine, bottomLine, leftLine, rightLine, neighbor);
                }
                else if (_bordersIndex == BordersIndex.EdgeTop || _bordersIndex == BordersIndex.EdgeBottom)
                {
                    int mainRow = StartRow;
                    int mainCol = StartCol;
                    int endCol = EndCol;

                    //get  PreviousDiagonalBorderLine, and NextDiagonalBorderLine
                    BorderLine topDiagonalDownLine, bottomDiagonalDownLine, topDiagonalUpLine, bottomDiagonalUpLine;
                    // For a run over more than one column all four diagonals are NoLine. Only a
                    // single-column run looks them up, from the cells on either side of the edge.
                    if (this.EndCol != this.StartCol)
                    {
                        topDiagonalDownLine = BorderLine.NoLine;
                        topDiagonalUpLine = BorderLine.NoLine;
                        bottomDiagonalDownLine = BorderLine.NoLine;
                        bottomDiagonalUpLine = BorderLine.NoLine;
                    }
                    else if (_bordersIndex == BordersIndex.EdgeTop)
                    {
                        // For a top edge the "top" lines come from the row above and the "bottom"
                        // lines from this row. Variables named ...Up hold the DiagonalDown line
                        // and ...Down the DiagonalUp line. Layout receives them in that crossed
                        // order, so its ...Down parameters still get DiagonalDown lines.
                        topDiagonalUpLine = borderLineLayoutEngine.GetBorderLine(viewport, context, mainRow - 1, mainCol, BordersIndex.DiagonalDown
                           , true, BordersIndex.EdgeTop);
                        topDiagonalDownLine = borderLineLayoutEngine.GetBorderLine(viewport, context, mainRow - 1, mainCol, BordersIndex.DiagonalUp
                          , true, BordersIndex.EdgeTop);

                        bottomDiagonalUpLine = borderLineLayoutEngine.GetBorderLine(viewport, context, mainRow, mainCol, BordersIndex.DiagonalDown
                         , true, BordersIndex.EdgeTop);
                        bottomDiagonalDownLine = borderLineLayoutEngine.GetBorderLine(viewport, context, mainRow, mainCol, BordersIndex.DiagonalUp
                        , true, BordersIndex.EdgeTop);
                    }
                    else
                    {
                        // For a bottom edge the "top" lines come from this row and the "bottom"
                        // lines from the row below, with the same crossed naming.
                        topDiagonalUpLine = borderLineLayoutEngine.GetBorderLine(viewport, context, mainRow, mainCol, BordersIndex.DiagonalDown
                         , true, BordersIndex.EdgeBottom);
                        topDiagonalDownLine = borderLineLayoutEngine.GetBorderLine(viewport, context, mainRow, mainCol, BordersIndex.DiagonalUp
                          , true, BordersIndex.EdgeBottom);

                        bottomDiagonalUpLine = borderLineLayoutEngine.GetBorderLine(viewport, context, mainRow + 1, mainCol, BordersIndex.DiagonalDown
                           , true, BordersIndex.EdgeBottom);
                        bottomDiagonalDownLine = borderLineLayoutEngine.GetBorderLine(viewport, context, mainRow + 1, mainCol, BordersIndex.DiagonalUp
                          , true, BordersIndex.EdgeBottom);
                    }

                    BorderLine previousLine, nextLine, previousBreaker1, previousBreaker2, nextBreaker1, nextBreaker2;
                    // previousLine and nextLine are the same edge on the cells just left of
                    // StartCol and just right of EndCol. The breakers are the vertical edges that
                    // meet the run's two ends: on the row above and this row for a top edge, or on
                    // this row and the row below for a bottom edge.
                    if (_bordersIndex == BordersIndex.EdgeTop)
                    {
                        previousLine = borderLineLayoutEngine.GetBorderLine(viewport, context, mainRow, mainCol - 1, BordersIndex.EdgeTop
                            , false, BordersIndex.EdgeLeft);
                        nextLine = borderLineLayoutEngine.GetBorderLine(viewport, context, mainRow, endCol + 1, BordersIndex.EdgeTop
                            , false, BordersIndex.EdgeLeft);
                        previousBreaker1 = borderLineLayoutEngine.GetBorderLine(viewport, context, mainRow - 1, mainCol, BordersIndex.EdgeLeft
                            , false, BordersIndex.EdgeLeft);
                        previousBreaker2 = borderLineLayoutEngine.GetBorderLine(viewport, context, mainRow, mainCol, BordersIndex.EdgeLeft
                            , false, BordersIndex.EdgeLeft);
                        nextBreaker1 = borderLineLayoutEngine.GetBorderLine(viewport, context, mainRow - 1, endCol, BordersIndex.EdgeRight
                            , false, BordersIndex.EdgeLeft);
                        nextBreaker2 = borderLineLayoutEngine.GetBorderLine(viewport, context, mainRow, endCol, BordersIndex.EdgeRight
                            , false, BordersIndex.EdgeLeft);
                    }
                    else
                    {
                        previousLine = borderLineLayoutEngine.GetBorderLine(viewport, context, mainRow, mainCol - 1, BordersIndex.EdgeBottom
                            , false, BordersIndex.EdgeLeft);
                        nextLine = borderLineLayoutEngine.GetBorderLine(viewport, context, mainRow, endCol + 1, BordersIndex.EdgeBottom
                            , false, BordersIndex.EdgeLeft);
                        previousBreaker1 = borderLineLayoutEngine.GetBorderLine(viewport, context, mainRow, mainCol, BordersIndex.EdgeLeft
                            , false, BordersIndex.EdgeLeft);
                        previousBreaker2 = borderLineLayoutEngine.GetBorderLine(viewport, context, mainRow + 1, mainCol, BordersIndex.EdgeLeft
                            , false, BordersIndex.EdgeLeft);
                        nextBreaker1 = borderLineLayoutEngine.GetBorderLine(viewport, context, mainRow, endCol, BordersIndex.EdgeRight
                            , false, BordersIndex.EdgeLeft);
                        nextBreaker2 = borderLineLayoutEngine.GetBorderLine(viewport, context, mainRow + 1, endCol, BordersIndex.EdgeRight
                            , false, BordersIndex.EdgeLeft);
                    }

                    // The diagonal arguments are ordered so that previousDiagonalDown,
                    // previousDiagonalUp, nextDiagonalDown and nextDiagonalUp each get the line of
                    // that name.
                    Layout(borderLineLayoutEngine, this._bordersIndex, this._borderLine, previousLine, nextLine, previousBreaker1, previousBreaker2, nextBreaker1, nextBreaker2, topDiagonalUpLine, topDiagonalDownLine, bottomDiagonalUpLine, bottomDiagonalDownLine);
                }
                else
                {
                    int mainCol = StartCol;
                    int mainRow = StartRow;
                    int endRow = EndRow;


                    BorderLine leftDiagonalUpLine, rightDiagonalUpLine, leftDiagonalDownLine, rightDiagonalDownLine;
                    // As with horizontal runs, a line over more than one row meets no diagonals
                    // here and all four are NoLine.
                    if (this.EndRow != this.StartRow)
                    {
                        leftDiagonalUpLine = BorderLine.NoLine;
                        rightDiagonalUpLine = BorderLine.NoLine;
                        leftDiagonalDownLine = BorderLine.NoLine;
                        rightDiagonalDownLine = BorderLine.NoLine;
                    }
                    else if (_bordersIndex == BordersIndex.EdgeLeft)
                    {
                        // For a left edge the "right" lines come from the column to the left and
                        // the "left" lines from this cell. For a right edge they come from this
                        // cell and the column to the right. The ...Up names again hold
                        // DiagonalDown lines.
                        rightDiagonalUpLine = borderLineLayoutEngine.GetBorderLine(viewport, context, mainRow, mainCol - 1, BordersIndex.DiagonalDown
                            , true, BordersIndex.EdgeLeft);

                        rightDiagonalDownLine = borderLineLayoutEngine.GetBorderLine(viewport, context, mainRow, mainCol - 1, BordersIndex.DiagonalUp
                        , true, BordersIndex.EdgeLeft);

                        leftDiagonalUpLine = borderLineLayoutEngine.GetBorderLine(viewport, context, mainRow, mainCol, BordersIndex.DiagonalDown
                        , true, BordersIndex.EdgeLeft);
                        leftDiagonalDownLine = borderLineLayoutEngine.GetBorderLine(viewport, context, mainRow, mainCol, BordersIndex.DiagonalUp
                        , true, BordersIndex.EdgeLeft);
                    }
                    else
                    {
                        rightDiagonalUpLine = borderLineLayoutEngine.GetBorderLine(viewport, context, mainRow, mainCol, BordersIndex.DiagonalDown
                         , true, BordersIndex.EdgeRight);
                        rightDiagonalDownLine = borderLineLayoutEngine.GetBorderLine(viewport, context, mainRow, mainCol, BordersIndex.DiagonalUp
                         , true, BordersIndex.EdgeRight);

                        leftDiagonalUpLine = borderLineLayoutEngine.GetBorderLine(viewport, context, mainRow, mainCol + 1, BordersIndex.DiagonalDown
                         , true, BordersIndex.EdgeRight);
                        leftDiagonalDownLine = borderLineLayoutEngine.GetBorderLine(viewport, context, mainRow, mainCol + 1, BordersIndex.DiagonalUp
                        , true, BordersIndex.EdgeRight);
                    }
                    BorderLine previousLine, nextLine, previousBreaker1, previousBreaker2, nextBreaker1, nextBreaker2;
                    // previousLine and nextLine are the same edge on the rows above StartRow and
                    // below EndRow. The breakers are the top edges at StartRow and the bottom
                    // edges at EndRow on the two columns touching the line.
                    if (_bordersIndex == BordersIndex.EdgeLeft)
                    {
                        previousLine = borderLineLayoutEngine.GetBorderLine(viewport, context, mainRow - 1, mainCol, BordersIndex.EdgeLeft
                            , false, BordersIndex.EdgeLeft);
                        nextLine = borderLineLayoutEngine.GetBorderLine(viewport, context, endRow + 1, mainCol, BordersIndex.EdgeLeft
                            , false, BordersIndex.EdgeLeft);
                        previousBreaker1 = borderLineLayoutEngine.GetBorderLine(viewport, context, mainRow, mainCol - 1, BordersIndex.EdgeTop
                            , false, BordersIndex.EdgeLeft);
                        previousBreaker2 = borderLineLayoutEngine.GetBorderLine(viewport, context, mainRow, mainCol, BordersIndex.EdgeTop
                            , false, BordersIndex.EdgeLeft);
                        nextBreaker1 = borderLineLayoutEngine.GetBorderLine(viewport, context, endRow, mainCol - 1, BordersIndex.EdgeBottom
                            , false, BordersIndex.EdgeLeft);
                        nextBreaker2 = borderLineLayoutEngine.GetBorderLine(viewport, context, endRow, mainCol, BordersIndex.EdgeBottom
                            , false, BordersIndex.EdgeLeft);
                    }
                    else
                    {
                        previousLine = borderLineLayoutEngine.GetBorderLine(viewport, context, mainRow - 1, mainCol, BordersIndex.EdgeRight
                            , false, BordersIndex.EdgeLeft);
                        nextLine = borderLineLayoutEngine.GetBorderLine(viewport, context, endRow + 1, mainCol, BordersIndex.EdgeRight
                            , false, BordersIndex.EdgeLeft);
                        previousBreaker1 = borderLineLayoutEngine.GetBorderLine(viewport, context, mainRow, mainCol, BordersIndex.EdgeTop
                            , false, BordersIndex.EdgeLeft);
                        previousBreaker2 = borderLineLayoutEngine.GetBorderLine(viewport, context, mainRow, mainCol + 1, BordersIndex.EdgeTop
                            , false, BordersIndex.EdgeLeft);
                        nextBreaker1 = borderLineLayoutEngine.GetBorderLine(viewport, context, endRow, mainCol, BordersIndex.EdgeBottom
                            , false, BordersIndex.EdgeLeft);
                        nextBreaker2 = borderLineLayoutEngine.GetBorderLine(viewport, context, endRow, mainCol + 1, BordersIndex.EdgeBottom
                            , false, BordersIndex.EdgeLeft);
                    }

                    // The crossed names line up again, so each ...Down parameter of Layout
                    // receives a DiagonalDown line.
                    Layout(borderLineLayoutEngine, this._bordersIndex, this._borderLine, previousLine, nextLine, previousBreaker1, previousBreaker2, nextBreaker1, nextBreaker2, rightDiagonalUpLine, rightDiagonalDownLine, leftDiagonalUpLine, leftDiagonalDownLine);

                }
                // Set only after the helper has filled the adjustment arrays that Layout(viewport,
                // ...) reads.
                IsGetCellBorder = true;
            }
        }

    }
}
