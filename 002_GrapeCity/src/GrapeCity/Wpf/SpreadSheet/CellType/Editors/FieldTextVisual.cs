/*
 * Renders one field of an editor as two drawings, both placed at a stored position: a background
 * of selection rectangles and an overlay of the field's display text. Each selection rectangle is
 * found by measuring the text up to the range's start and up to its end, so its edges follow the
 * real text widths. The sealed subclasses add nothing and share this drawing.
 */
using System;
using System.Windows;
using System.Windows.Media;

namespace GrapeCity.Wpf.SpreadSheet.CellType.Editors
{
    /// <summary>
    /// Draws a field's shown text with its selection ranges behind it.
    /// </summary>
    internal class FieldTextVisual : CellEditorVisual
    {
        /// <summary>
        /// Top-left point of the text; set by SetPosition or ArrangeContent and used by both
        /// drawings.
        /// </summary>
        private Point _position;

        internal FieldTextVisual(Field field)
            : base(field)
        {
        }

        internal override void SetPosition(Point point)
        {
            _position = point;
            // The stored position feeds both drawings, so the visual is redrawn.
            InvalidateVisual();
        }

        internal override Point GetPosition()
        {
            return _position;
        }

        internal override void AttachVisual(Visual visual)
        {
            AddVisualChild(visual);
        }

        internal override void DetachVisual(Visual visual)
        {
            RemoveVisualChild(visual);
        }

        internal override void ArrangeContent(Point point, Size size)
        {
            _position = point;
            // Arranges at the new position without a separate invalidation; arranging takes care
            // of the layout.
            Arrange(new Rect(point, size));
        }

        internal override void RebuildContent()
        {
            Refresh();
            InvalidateMeasure();
        }

        internal override Size MeasureContent(Size size)
        {
            // The size offered is not used; the result is the measured size of the display text
            // alone.
            return TextSizeHelper.MeasureText(OwnerField.DisplayText ?? string.Empty, OwnerField);
        }

        /// <summary>
        /// The selection ranges of the field.
        /// </summary>
        internal override System.Windows.Media.Drawing CreateBackgroundDrawing()
        {
            string text = OwnerField.DisplayText ?? string.Empty;
            // With no ranges or no brush there is nothing to draw, and the result is null.
            if (OwnerField._selectionRanges.Count == 0 || SelectionBrush == null)
            {
                return null;
            }
            DrawingGroup group = new DrawingGroup();
            // The opacity is set on the group, so overlapping rectangles do not get darker.
            group.Opacity = SelectionOpacity;
            // The rectangles are at least as tall as the text, even before the visual has been
            // arranged.
            double height = Math.Max(RenderSize.Height, TextSizeHelper.MeasureText(text, OwnerField).Height);
            foreach (DisplayTextRun range in OwnerField._selectionRanges)
            {
                // The range ends are clipped to the text. With text "12:34" and a range starting
                // at 3 with length 5, start is 3 and end is 5, so the rectangle covers the width
                // of "34".
                int start = Math.Min(range.Start, text.Length);
                int end = Math.Min(range.Start + range.Length, text.Length);
                double left = TextSizeHelper.MeasureText(text.Substring(0, start), OwnerField).Width;
                double right = TextSizeHelper.MeasureText(text.Substring(0, end), OwnerField).Width;
                // A range that clips to nothing, or lies wholly past the text, adds no rectangle.
                if (right > left)
                {
                    group.Children.Add(new GeometryDrawing(SelectionBrush, null, new RectangleGeometry(new Rect(_position.X + left, _position.Y, right - left, height))));
                }
            }
            // Null when no rectangle was added, the same as having no ranges.
            return group.Children.Count == 0 ? null : group;
        }

        /// <summary>
        /// The field's text.
        /// </summary>
        internal override System.Windows.Media.Drawing CreateOverlayDrawing()
        {
            string text = OwnerField.DisplayText;
            // Null or empty text gives no overlay, while the background treats null as empty text.
            if (string.IsNullOrEmpty(text))
            {
                return null;
            }
            FormattedText formatted = TextSizeHelper.CreateFormattedText(text, OwnerField, ForegroundBrush);
            DrawingGroup group = new DrawingGroup();
            using (DrawingContext context = group.Open())
            {
                context.DrawText(formatted, _position);
            }
            return group;
        }
    }

    /// <summary>
    /// The visual of the integer part.
    /// </summary>
    internal sealed class FieldPeerAdapter : FieldTextVisual
    {
        internal FieldPeerAdapter(Field field)
            : base(field)
        {
        }
    }

    /// <summary>
    /// The visual of the decimal part.
    /// </summary>
    internal sealed class DecimalPartFieldState : FieldTextVisual
    {
        internal DecimalPartFieldState(Field field)
            : base(field)
        {
        }
    }

    /// <summary>
    /// The visual of the decimal separator.
    /// </summary>
    internal sealed class DecimalSeparatorState : FieldTextVisual
    {
        internal DecimalSeparatorState(Field field)
            : base(field)
        {
        }
    }
}
