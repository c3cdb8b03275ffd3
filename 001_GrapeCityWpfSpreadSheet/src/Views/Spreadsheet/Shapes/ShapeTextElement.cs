/*
 * Lays out and draws the text of a shape's TextDocument inside a text rectangle with the WPF
 * TextFormatter. The constructor resolves a default format, builds the text source and paragraph
 * properties, and runs DrawText once without a drawing context to measure the lines into
 * _textBounds. When a paragraph or run format has a stroke, that same pass turns each run into
 * filled geometry with its brush and pen, and OnRender only draws those. Otherwise the formatter,
 * source and properties are kept, and OnRender lays the lines out again on each render, offset by
 * the vertical anchor. The Create factories return null when the rectangle has no area and
 * overflow is not allowed.
 */
using System.Collections.Generic;
using System.Windows;
using System.Windows.Media;
using System.Windows.Media.TextFormatting;
using GrapeCity.Drawing;
using GrapeCity.Spreadsheet.Drawing;
using GrapeCity.Windows.Media.TextFormatting;
using Point = System.Windows.Point;
using Brush = System.Windows.Media.Brush;

namespace GrapeCity.Wpf.SpreadSheet.Views.Spreadsheet.Shapes
{
    internal sealed class ShapeTextElement : UIElement, System.ICloneable
    {
        /// <summary>
        /// Set only when text is turned into geometry, and whether it is null decides which path
        /// OnRender takes.
        /// </summary>
        private List<WpfTextGeometry> _textRunGeometries;
        /// <summary>
        /// Used only by Clone, which fills the fields itself.
        /// </summary>
        ShapeTextElement()
        {
            
        }


        BelnoRex _spread;
        GrapeCity.Drawing.Rectangle _textRect;
        Rect _textBounds;
        TextDocument _txDoc;
        /// <summary>
        /// These three are kept only on the non-geometry path, where OnRender passes them back to
        /// DrawText; they stay null when geometries are built.
        /// </summary>
        TextFormatter _textFormatter;
        TextFormatTextSource _textSource;
        GenericTextParagraphProperties _textParagraphProperties;
        double _textZoom;
        
        internal string Text
        {
            get { return _txDoc.Text; }
        }

        /// <summary>
        /// Order matters here: the format must be resolved before the source and run properties are
        /// built, and DrawText must run before the choice of which objects to keep.
        /// </summary>
        ShapeTextElement(BelnoRex spread, 
            GrapeCity.Drawing.TextDocument txDoc, 
            GrapeCity.Drawing.TextFormat defaultFormat,
            GrapeCity.Drawing.Rectangle textRect,
            double textZoom)
        {
            _spread = spread;
            _textRect = textRect;
            _txDoc = txDoc;
            _textZoom = textZoom;

            // With no default format, the first paragraph's default format is used, then its
            // end-of-paragraph format, and TextFormat.Empty when the document has no paragraphs or
            // neither format is set.
            if (defaultFormat == null)
            {
                if (txDoc.ParagraphCount > 0)
                {
                    var p = txDoc[0];
                    defaultFormat = p.DefaultFormat ?? p.EndParagraphFormat;
                }
                if (defaultFormat == null)
                {
                    defaultFormat = GrapeCity.Drawing.TextFormat.Empty;
                }
            }

            var textSource = new TextFormatTextSource(spread, txDoc, defaultFormat, textZoom);

            double fontSize = DrawingHelper.GetFontSize(spread.WorkbookInternal, txDoc);
            // The document's font size decides the formatting mode passed to TextFormatter.Create.
            var textFormatter = TextFormatter.Create(DrawingHelper.GetTextFormattingMode(spread, fontSize));
            var defaultTextRunProperties = new TextFormatRunProperties(spread, defaultFormat, textZoom);
            var textAlignment = DrawingHelper.GetLayoutTextAlignment(txDoc);
            var bodyProperties = txDoc.BodyProperties;
            // Wrapping is on only when body properties exist and ask for it; a missing
            // BodyProperties means no wrapping.
            var textWrapping = bodyProperties != null && bodyProperties.WrapText
                ? TextWrapping.Wrap
                : TextWrapping.NoWrap;
            var textParagraphProperties = new GenericTextParagraphProperties(FlowDirection.LeftToRight,
                textAlignment, false, false, defaultTextRunProperties, textWrapping, 0, 0);

            // Decided before DrawText so the measuring pass can build the geometries in the same
            // run.
            bool shouldUseGeometries = ShouldUseGeometries(txDoc);

            // Measuring pass: with a null drawing context, DrawText lays lines out from y = 0 in a
            // rectangle at the origin and writes the union of line boxes to _textBounds. When
            // geometries are requested, it also returns them.
            this._textRunGeometries = DrawText(null, txDoc, textFormatter, textSource, textParagraphProperties,
                new Rect(0, 0, textRect.Width, textRect.Height), shouldUseGeometries, out this._textBounds);

            if (!shouldUseGeometries)
            {
                this._textFormatter = textFormatter;
                this._textSource = textSource;
                this._textParagraphProperties = textParagraphProperties;
            }
        }

        /// <summary>
        /// Shared by measuring and drawing: a null drawingContext means measure only, and
        /// buildGeometries also turns each run into geometry. Lines are formatted one after another
        /// from lineStart, each resuming from the previous line break, until the text is used up or
        /// a clipped overflow stops it. unionRect collects every line's box.
        /// </summary>
        internal List<WpfTextGeometry> DrawText(DrawingContext drawingContext,
            TextDocument txDoc,
            TextFormatter textFormatter,
            TextFormatTextSource textSource,
            GenericTextParagraphProperties textParagraphProperties,
            Rect textRect,
            bool buildGeometries,
            out Rect unionRect)
        {
            bool shouldStop = false;
            int lineStart = 0;
            int lineEnd = txDoc.Text.Length;
            // TextFormatter needs a positive width, so a zero-width rect, which Create allows when
            // overflow is on, is laid out as if it were 1 wide.
            double maxLineWidth = System.Math.Max(1, textRect.Width);
            TextBodyProperties bodyProperties = txDoc.BodyProperties;
            // Only a vertical overflow of Clip triggers the stop-and-ellipsis logic; any other
            // value, or no body properties, lays out every line.
            bool shouldStopAtLowestOverflow = bodyProperties != null && bodyProperties.VerticalOverflow == TextOverflowType.Clip;
            bool shouldDisposeTextLine;
            // One-run source, reused on the geometry path to format each run alone.
            TextRunTextSource textRunTextSource = buildGeometries ? new TextRunTextSource() : null;

            double lineYPos;
            double lowestYPos;
            // Measuring works in local coordinates from 0 to the rect height, while drawing works
            // from the rect's own top to its bottom.
            if (drawingContext == null)
            {
                lineYPos = 0;
                lowestYPos = textRect.Height;
                shouldDisposeTextLine = true;
            }
            else
            {
                lineYPos = textRect.Y;
                lowestYPos = textRect.Bottom;
                shouldDisposeTextLine = !shouldStopAtLowestOverflow;
            }
            // The bottom limit is rounded to one decimal, as line bottoms are, so tiny layout
            // differences do not count as overflow. A line ending at 100.04 against a limit of 100
            // rounds to 100.0 and still fits.
            double lowestYPos0 = System.Math.Round(lowestYPos, 1, System.MidpointRounding.AwayFromZero);

            unionRect = Rect.Empty;
            var geometries = buildGeometries ? new List<WpfTextGeometry>() : null;
            TextLineBreak previousLineBreak = null;
            TextLine lastTextLine = null;
            double lastTextLineX = 0;
            double lastTextLineY = 0;
            FormattedText textEllipsis = null;
            double maxTextWidth = maxLineWidth;

            do
            {
                var curTextLine = textFormatter.FormatLine(textSource, lineStart, maxTextWidth, textParagraphProperties, previousLineBreak);
                double lineYPos0 = lineYPos + curTextLine.Height;

                // A line overflows when its rounded bottom lies below the limit. The first line
                // never counts as overflowing: when drawing there must be a held previous line,
                // and when measuring the line must not start at 0. So at least one line is always
                // laid out.
                if (shouldStopAtLowestOverflow && System.Math.Round(lineYPos0, 1, System.MidpointRounding.AwayFromZero) > lowestYPos0 && (lastTextLine != null || (drawingContext == null && lineStart > 0)))
                {
                    // Measuring stops before the overflowing line, so _textBounds covers only the
                    // lines that fit.
                    if (drawingContext == null)
                    {
                        curTextLine.Dispose();
                        return geometries;
                    }
                    int textLocation = 0;
                    TextRunProperties firstRunProperties = textParagraphProperties.DefaultTextRunProperties;

                    int lastLineLength = lastTextLine.Length;
                    // Steps back to the start of the held previous line, so the ellipsis text runs
                    // from there to the end of the document and takes that line's place when
                    // drawn.
                    lineStart -= lastLineLength;
                    // Built with the default run properties, then restyled run by run below.
                    textEllipsis = new FormattedText(txDoc.Text.Substring(lineStart), firstRunProperties.CultureInfo, FlowDirection.LeftToRight,
                        firstRunProperties.Typeface, firstRunProperties.FontRenderingEmSize, firstRunProperties.ForegroundBrush, firstRunProperties.PixelsPerDip);
                    textEllipsis.Trimming = TextTrimming.CharacterEllipsis;
                    var lines = new TextLine[] { lastTextLine, curTextLine };
                    // Copies each run's font, size, style, weight, brush, stretch, decorations and
                    // number substitution onto the matching character span. Spans are counted from
                    // 0 across the held line and then the current one. Runs with null properties
                    // keep the defaults, as does any text past the two lines.
                    foreach (var line in lines)
                    {
                        IList<TextSpan<TextRun>> runs = line.GetTextRunSpans();
                        for (int i = 0, iCount = runs.Count; i < iCount; i++)
                        {
                            var textRun = runs[i];
                            lastLineLength = textRun.Length;
                            var run = (TextFormatRunProperties)runs[i].Value.Properties;
                            if (run != null)
                            {
                                textEllipsis.SetFontFamily(run.Typeface.FontFamily, textLocation, lastLineLength);
                                textEllipsis.SetFontSize(run.FontRenderingEmSize, textLocation, lastLineLength);
                                textEllipsis.SetFontStyle(run.Typeface.Style, textLocation, lastLineLength);
                                textEllipsis.SetFontWeight(run.Typeface.Weight, textLocation, lastLineLength);
                                textEllipsis.SetForegroundBrush(run.ForegroundBrush, textLocation, lastLineLength);
                                textEllipsis.SetFontStretch(run.Typeface.Stretch, textLocation, lastLineLength);
                                textEllipsis.SetTextDecorations(run.TextDecorations, textLocation, lastLineLength);
                                textEllipsis.SetNumberSubstitution(run.NumberSubstitution, textLocation, lastLineLength);
                            }
                            textLocation += lastLineLength;
                        }
                    }
                    curTextLine.Dispose();

                    // The width is the rect width, and the height is the current line's height
                    // (lineYPos0 minus lineYPos), which limits how much trimmed text shows before
                    // CharacterEllipsis cuts it.
                    textEllipsis.MaxTextWidth = textRect.Width;
                    textEllipsis.MaxTextHeight = lineYPos0 - lineYPos;

                    #region A workaround to fix wrong paragraph alignment

                    // The x offset is recomputed for the ellipsis text's own width: for a 100-wide
                    // rect and an 80-wide ellipsis text, Right gives 20 and Center 10.
                    switch (textParagraphProperties.TextAlignment)
                    {
                        case TextAlignment.Right:
                            lastTextLineX = textRect.Width - textEllipsis.Width;
                            break;
                        case TextAlignment.Center:
                            lastTextLineX = (textRect.Width - textEllipsis.Width) / 2; 
                            break;
                        default:
                            lastTextLineX = 0;
                            break;
                    }
                    lastTextLineX -= curTextLine.Start;

                    #endregion

                    // Drawn at the held line's y in place of that line; the held line itself is
                    // disposed without being drawn.
                    drawingContext.DrawText(textEllipsis, new Point(lastTextLineX, lastTextLineY));
                    lastTextLine.Dispose();
                    shouldStop = true;

                    return geometries;
                }

                double alignedX;
                // Horizontal position from paragraph alignment: for a 100-wide rect and a 60-wide
                // line, Right gives 40, Center 20 and any other alignment 0.
                switch (textParagraphProperties.TextAlignment)
                {
                    case TextAlignment.Right:
                        alignedX = textRect.Width - curTextLine.Width;
                        break;
                    case TextAlignment.Center:
                        alignedX = (textRect.Width - curTextLine.Width) / 2;
                        break;
                    default:
                        alignedX = 0;
                        break;
                }
                double lineX = alignedX - curTextLine.Start; //a workaround to fix wrong paragraph alignment

                // Geometry path: each run of the line is formatted again on its own through the
                // one-run source, drawn into a DrawingGroup at its bounds shifted by lineX, and
                // flattened into one GeometryGroup. The group is moved down by lineYPos and stored
                // with the run's foreground brush and pen. Runs that yield no geometry are
                // dropped.
                if (buildGeometries)
                {
                    IList<TextBounds> lineTextBounds = curTextLine.GetTextBounds(lineStart, curTextLine.Length);
                    for (int i = 0, iCount = lineTextBounds.Count; i < iCount; i++)
                    {
                        TextBounds txBounds = lineTextBounds[i];
                        IList<TextRunBounds> textRunBounds = txBounds.TextRunBounds;
                        if (textRunBounds != null)
                        {
                            for (int j = 0, jCount = textRunBounds.Count; j < jCount; j++)
                            {
                                TextRunBounds textRunBounds2 = textRunBounds[j];
                                TextRun textRun = textRunBounds2.TextRun;
                                textRunTextSource.TextRun = textRun;
                                Rect textRunBoundsRect = textRunBounds2.Rectangle;
                                textRunBoundsRect.X += lineX;
                                var tempTextLine = textFormatter.FormatLine(textRunTextSource, 0, textRunBoundsRect.Width, textParagraphProperties, null);
                                var drawingGroup = new DrawingGroup();
                                var groupContext = drawingGroup.Open();
                                tempTextLine.Draw(groupContext, textRunBoundsRect.Location, InvertAxes.None);
                                groupContext.Close();

                                GeometryGroup accumulatedGeometry = null;
                                CombineGeometryRecursive(drawingGroup, ref accumulatedGeometry);
                                if (accumulatedGeometry != null && !accumulatedGeometry.IsEmpty())
                                {
                                    accumulatedGeometry.Transform = new TranslateTransform(0, lineYPos);
                                    var ttxProperties = (TextFormatRunProperties)textRun.Properties;
                                    Brush foreground = ttxProperties.ForegroundBrush;
                                    WpfTextGeometry wpfTextGeometry = new WpfTextGeometry(accumulatedGeometry, foreground, ttxProperties.Pen);
                                    geometries.Add(wpfTextGeometry);
                                }
                                tempTextLine.Dispose();
                            }
                        }
                    }
                }
                else if (drawingContext != null)
                {
                    // With clipping, each line is drawn one step late: the held previous line is
                    // drawn and disposed, and the current one is held. If the next line then
                    // overflows, the held line can be swapped for the ellipsis text.
                    if (shouldStopAtLowestOverflow)
                    {
                        if (lastTextLine != null)
                        {
                            if (shouldStop)
                                lastTextLineX = lineX;
                            lastTextLine.Draw(drawingContext, new Point(lastTextLineX, lastTextLineY), InvertAxes.None);
                            if (shouldStop && textEllipsis != null)
                                drawingContext.DrawText(textEllipsis, new Point(lastTextLineX + lastTextLine.Width, lastTextLineY));
                            lastTextLine.Dispose();
                        }
                        lastTextLineX = lineX;
                        lastTextLineY = lineYPos;
                        lastTextLine = curTextLine;
                    }
                    else
                    {
                        // Without clipping, every line is drawn at once at its aligned x and
                        // running y.
                        curTextLine.Draw(drawingContext, new Point(lineX, lineYPos), InvertAxes.None);
                    }
                }
                // The box uses alignedX without the Start adjustment, in the coordinates of the
                // rect passed in, which start at 0, 0 when measuring.
                Rect cbBounds = new Rect(alignedX, lineYPos, curTextLine.Width, curTextLine.Height);
                if (unionRect.IsEmpty)
                    unionRect = cbBounds;
                else
                    unionRect = Rect.Union(unionRect, cbBounds);
                lineYPos = lineYPos0;
                // The break is passed to the next FormatLine call so the next line continues where
                // this one ended.
                previousLineBreak = curTextLine.GetTextLineBreak();

                lineStart += curTextLine.Length;
                // Disposing after GetTextLineBreak and Length are read. When drawing with
                // clipping the line is not disposed here, since it is still held as lastTextLine.
                if (shouldDisposeTextLine)
                    curTextLine.Dispose();
            } while (!shouldStop && lineStart < lineEnd);

            // Draws the line still held when the text ran out; it is only set on the clipping draw
            // path, so a drawing context exists here.
            if (lastTextLine != null)
            {
                lastTextLine.Draw(drawingContext, new Point(lastTextLineX, lastTextLineY), InvertAxes.None);
                lastTextLine.Dispose();
            }

            return geometries;
        }

        /// <summary>
        /// Union of line boxes from the measuring pass, relative to the origin; OnRender uses its
        /// height as the content height for vertical anchoring.
        /// </summary>
        internal System.Windows.Rect TextBounds
        {
            get { return _textBounds; }
        }

        internal GrapeCity.Drawing.Rectangle TextRect
        {
            get { return _textRect; }
            set { _textRect = value; }
        }
        internal GrapeCity.Drawing.Rectangle TextRect3D { get; set; }

        /// <summary>
        /// Builds an element only when the rect has positive width and height, or when the body
        /// allows horizontal or vertical overflow; otherwise it returns null. The default format
        /// comes from the shape's properties, and when it has no fill it takes the shape's default
        /// text fill.
        /// </summary>
        internal static ShapeTextElement Create(BelnoRex spread, GrapeCity.Drawing.TextDocument txDoc, GrapeCity.Spreadsheet.Drawing.Shape shape,
            GrapeCity.Drawing.Rectangle textRect, double textZoom)
        {
            GrapeCity.Drawing.TextBodyProperties txProperties = txDoc.BodyProperties;
            if ((textRect.Width > 0 && textRect.Height > 0) ||
                (txProperties.HorizontalOverflow == TextOverflowType.Overflow || txProperties.VerticalOverflow == TextOverflowType.Overflow))
            {
                var defaultFormat = ShapeProperties.GetDefaultFont(spread.WorkbookInternal, shape.ShapeProperties);
                if (defaultFormat != null && defaultFormat.Fill == null)
                    defaultFormat.Fill = shape.GetDefaultTextFill();
                return new ShapeTextElement(spread, txDoc, defaultFormat, textRect, textZoom);
            }
            else
                return null;
        }

        /// <summary>
        /// Same rule, except that missing body properties also allow text. The given default format
        /// is used as is, and a null one is then resolved by the constructor.
        /// </summary>
        internal static ShapeTextElement Create(BelnoRex spread, GrapeCity.Drawing.TextDocument txDoc, GrapeCity.Drawing.TextFormat defaultFormat,
            GrapeCity.Drawing.Rectangle textRect, double textZoom)
        {
            GrapeCity.Drawing.TextBodyProperties txProperties = txDoc.BodyProperties;
            if ((textRect.Width > 0 && textRect.Height > 0) ||
                (txProperties == null || txProperties.HorizontalOverflow == TextOverflowType.Overflow || txProperties.VerticalOverflow == TextOverflowType.Overflow))
            {
                return new ShapeTextElement(spread, txDoc, defaultFormat, textRect, textZoom);
            }
            else
                return null;
        }

        private void BuildTextAsFormattedText(BelnoRex spread,
            GrapeCity.Drawing.TextDocument txDoc,
            GrapeCity.Drawing.TextFormat defaultFormat,
            GrapeCity.Drawing.Rectangle textRect)
        {
            var tempText = DrawingHelper.ToFormattedText(spread, txDoc, defaultFormat, 1);
            tempText.MaxTextWidth = textRect.Width;
            tempText.MaxTextHeight = textRect.Height;
        }

        protected override void OnRender(DrawingContext dc)
        {
            // Nothing is drawn when measuring gave no bounds.
            if (_textBounds.IsEmpty)
                return;

            double textY;
            double contentHeight = _textBounds.Height;
            var bodyProperties = _txDoc.BodyProperties;
            // The vertical anchor picks the top offset: for a rect height of 100 and content
            // height 40, Middle gives 30, Bottom 60, and Top or no body properties 0. Content of
            // 120 under Middle gives -10.
            switch (bodyProperties == null ? VerticalAnchor.Top : bodyProperties.VerticalAnchor)
            {
                case VerticalAnchor.Middle:
                    textY = (TextRect.Height - contentHeight) / 2;
                    break;
                case VerticalAnchor.Bottom:
                    textY = TextRect.Height - contentHeight;
                    break;
                default:
                    textY = 0;
                    break;
            }

            var runGeometries = this._textRunGeometries;
            // The geometries already carry their positions from construction, so they are drawn as
            // stored with their own brush and pen.
            if (runGeometries != null)
            {
                for (int i = 0, iCount = runGeometries.Count; i < iCount; i++)
                {
                    var runGeometry = runGeometries[i];
                    dc.DrawGeometry(runGeometry.Brush, runGeometry.Pen, runGeometry.GetGeometry());
                }
            }
            else
            {
                // Lays the text out again in a rect at the anchored top with the measured content
                // height, so the clipping limit matches what fit when measuring.
                this.DrawText(dc, this._txDoc, this._textFormatter, this._textSource, this._textParagraphProperties,
                    new Rect(this._textRect.X, textY, this._textRect.Width, contentHeight), false, out Rect unionRect);
            }
        }

        /// <summary>
        /// Geometry is needed only for stroked text. This returns true at the first paragraph
        /// default format or run format with a stroke, and false for null or empty text or when
        /// none has a stroke.
        /// </summary>
        private bool ShouldUseGeometries(GrapeCity.Drawing.TextDocument txDoc)
        {
            if (!string.IsNullOrEmpty(txDoc.Text))
            {
                for (int i = 0, iCount = txDoc.ParagraphCount; i < iCount; i++)
                {
                    GrapeCity.Drawing.TextParagraph paragraph = txDoc[i];
                    GrapeCity.Drawing.TextFormat txFormat = paragraph.DefaultFormat;
                    if (txFormat != null && txFormat.Stroke != null)
                    {
                        return true;
                    }

                    for (int j = 0, jCount = paragraph.TextRunCount; j < jCount; j++)
                    {
                        var txFormat0 = paragraph.GetRun(j, out int startIndex, out int length).Stroke;
                        if (txFormat0 != null)
                        {
                            return true;
                        }
                    }
                }
            }
            return false;
        }
        private Rect BuildTextAsGeometries(BelnoRex spread,
            GrapeCity.Drawing.TextDocument txDoc,
            GrapeCity.Drawing.TextFormat defaultFormat,
            GrapeCity.Drawing.Rectangle textRect, double textZoom)
        {
            textRect.Location = new GrapeCity.Drawing.Point();
            var geometries = new List<WpfTextGeometry>();
            var TTXTextSource = new TextFormatTextSource(spread, txDoc, defaultFormat, textZoom);
            double fontSize = DrawingHelper.GetFontSize(spread.WorkbookInternal, txDoc);
            var textFormatter = TextFormatter.Create(DrawingHelper.GetTextFormattingMode(spread, fontSize));
            var defaultTextRunProperties = new TextFormatRunProperties(spread, defaultFormat, textZoom);
            var textAlignment = DrawingHelper.GetLayoutTextAlignment(txDoc);
            var textWrapping = txDoc.BodyProperties.WrapText
                ? TextWrapping.Wrap
                : TextWrapping.NoWrap;
            TextParagraphProperties textParagraphProperties = new GenericTextParagraphProperties(FlowDirection.LeftToRight,
                textAlignment, false, false, defaultTextRunProperties, textWrapping, 0, 0);

            int lineStart = 0;
            int lineEnd = txDoc.Text.Length;
            double maxLineWidth = System.Math.Max(1, textRect.Width);
            var tempRunTextSource = new TextRunTextSource();
            double lineYPos = 0;
            Rect unionRect = Rect.Empty;
            do
            {
                var curTextLine = textFormatter.FormatLine(TTXTextSource, lineStart, maxLineWidth, textParagraphProperties, null);
                var textBounds = curTextLine.GetTextBounds(lineStart, curTextLine.Length);
                for (int i = 0, iCount = textBounds.Count; i < iCount; i++)
                {
                    TextBounds txBounds = textBounds[i];
                    IList<TextRunBounds> textRunBounds = txBounds.TextRunBounds;
                    if (textRunBounds != null)
                    {
                        for (int j = 0, jCount = textRunBounds.Count; j < jCount; j++)
                        {
                            TextRunBounds textRunBounds2 = textRunBounds[j];
                            var textRun = textRunBounds2.TextRun;
                            tempRunTextSource.TextRun = textRun;
                            var textRunBoundsRect = textRunBounds2.Rectangle;
                            var tempTextLine = textFormatter.FormatLine(tempRunTextSource, 0, textRunBoundsRect.Width + 1e-7, textParagraphProperties, null);
                            GeometryGroup accumulatedGeometry = null;
                            var drawingGroup = new DrawingGroup();
                            var drawingContext = drawingGroup.Open();
                            tempTextLine.Draw(drawingContext, textRunBoundsRect.Location, InvertAxes.None);
                            tempTextLine.Dispose();
                            drawingContext.Close();

                            CombineGeometryRecursive(drawingGroup, ref accumulatedGeometry);
                            if (accumulatedGeometry != null && !accumulatedGeometry.IsEmpty())
                            {
                                accumulatedGeometry.Transform = new TranslateTransform(0, lineYPos);
                                var ttxProperties = (TextFormatRunProperties)textRun.Properties;
                                Brush foreground = ttxProperties.ForegroundBrush;
                                WpfTextGeometry wpfTextGeometry = new WpfTextGeometry(accumulatedGeometry, foreground, ttxProperties.Pen);
                                geometries.Add(wpfTextGeometry);
                                Rect bounds = wpfTextGeometry.GetGeometry().Bounds;
                                   
                                if (unionRect.IsEmpty)
                                    unionRect = bounds;
                                else
                                    unionRect = Rect.Union(unionRect, bounds);
                            }
                        }
                    }
                }
                lineYPos += curTextLine.Height;
                curTextLine.Dispose();

                lineStart += curTextLine.Length;
            } while (lineStart < lineEnd);

            this._textRunGeometries = geometries;
            return unionRect;
        }

        /// <summary>
        /// Walks a drawing tree depth first and collects fillable geometry into
        /// accumulatedGeometry, creating it on first use with a Nonzero fill rule so overlapping
        /// outlines stay filled. Glyph runs become their outline geometry, other geometries are
        /// added as they are, and drawings of any other kind are ignored. It stays null when
        /// nothing is found.
        /// </summary>
        private static void CombineGeometryRecursive(System.Windows.Media.Drawing drawing, ref GeometryGroup accumulatedGeometry)
        {
            DrawingGroup drawingGroup = drawing as DrawingGroup;
            if (drawingGroup != null)
            {
                foreach (System.Windows.Media.Drawing d in drawingGroup.Children)
                    CombineGeometryRecursive(d, ref accumulatedGeometry);
            }
            else
            {
                GlyphRunDrawing glyphRunDrawing = drawing as GlyphRunDrawing;
                if (glyphRunDrawing != null)
                {
                    GlyphRun glyphRun = glyphRunDrawing.GlyphRun;
                    if(glyphRun != null)
                    {
                        var runGeometry = glyphRun.BuildGeometry();
                        if(runGeometry.IsEmpty() == false)
                        {
                            if(accumulatedGeometry == null)
                            {
                                accumulatedGeometry = new GeometryGroup();
                                accumulatedGeometry.FillRule = FillRule.Nonzero;
                            }
                            accumulatedGeometry.Children.Add(runGeometry);
                        }
                    }
                }
                else
                {
                    GeometryDrawing geometryDrawing = drawing as GeometryDrawing;
                    if (geometryDrawing != null)
                    {
                        Geometry geometry2 = geometryDrawing.Geometry;
                        if (geometry2 != null)
                        {
                            // A line has no area, so filling it would draw nothing; it is widened
                            // into a rectangle whose zero side takes the pen thickness. A
                            // horizontal underline 50 long with a 1-thick pen becomes a 50 by 1
                            // rectangle.
                            LineGeometry lineGeometry = geometry2 as LineGeometry;
                            if (lineGeometry != null)
                            {
                                var bounds = lineGeometry.Bounds;
                                if (bounds.Height == 0)
                                    bounds.Height = geometryDrawing.Pen.Thickness;
                                else if (bounds.Width == 0)
                                    bounds.Width = geometryDrawing.Pen.Thickness;
                                geometry2 = new RectangleGeometry(bounds);
                            }
                            if (accumulatedGeometry == null)
                            {
                                accumulatedGeometry = new GeometryGroup();
                                accumulatedGeometry.FillRule = FillRule.Nonzero;
                            }
                            accumulatedGeometry.Children.Add(geometry2);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Copies every field into a new element. The text document, formatter, source and
        /// properties are shared, while the geometry list is a new list holding the same geometry
        /// objects.
        /// </summary>
        object System.ICloneable.Clone()
        {
            ShapeTextElement textElement = new ShapeTextElement();
            textElement._spread = _spread;
            textElement._textRect = this._textRect;
            textElement._textBounds = _textBounds;
            textElement._textFormatter = this._textFormatter;
            textElement._textParagraphProperties = _textParagraphProperties;
            textElement._textSource = _textSource;
            textElement._textZoom = _textZoom;
            textElement._txDoc = _txDoc;

            if (_textRunGeometries != null)
            {
                textElement._textRunGeometries = new List<WpfTextGeometry>(_textRunGeometries);
            }
            return textElement;
        }
    }
}
