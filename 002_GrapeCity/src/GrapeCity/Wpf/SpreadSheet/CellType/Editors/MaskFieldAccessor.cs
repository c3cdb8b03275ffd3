/*
 * Adds underlines to the field's usual overlay drawing: while the field is editing its pattern,
 * each position listed in FilledPositions gets a one-unit line under its character in the
 * foreground brush. X coordinates come from measuring the shown text up to, and up to and
 * including, that character, so characters of different widths are placed correctly.
 */
using System.Windows;
using System.Windows.Media;

namespace GrapeCity.Wpf.SpreadSheet.CellType.Editors
{
    /// <summary>
    /// Draws a pattern field: its shown text over its selection ranges, and, while the user's
    /// input is composed over the pattern, the positions filled from that input underlined.
    /// </summary>
    internal class MaskFieldAccessor : FieldTextVisual
    {
        readonly MaskPatternField _field;

        internal MaskFieldAccessor(MaskPatternField field)
            : base(field)
        {
            _field = field;
        }

        internal override System.Windows.Media.Drawing CreateOverlayDrawing()
        {
            System.Windows.Media.Drawing text = base.CreateOverlayDrawing();
            // Outside pattern editing, or with no filled position, the base drawing is returned
            // untouched.
            if (!_field.IsEditingPattern || _field.FilledPositions.Count == 0)
            {
                return text;
            }
            string shown = _field.DisplayText ?? string.Empty;
            Brush brush = ForegroundBrush;
            // With no foreground brush no lines are drawn and the base drawing is returned.
            if (brush == null)
            {
                return text;
            }
            DrawingGroup group = new DrawingGroup();
            if (text != null)
            {
                group.Children.Add(text);
            }
            Pen pen = new Pen(brush, 1);
            Point origin = GetPosition();
            // One height for the whole text, so every line sits one unit above the bottom of the
            // measured text.
            double height = TextSizeHelper.MeasureText(shown, _field).Height;
            foreach (int position in _field.FilledPositions)
            {
                // Positions past the end of the shown text are skipped, so the Substring calls
                // below never overrun.
                if (position >= shown.Length)
                {
                    continue;
                }
                // For shown text "AB_D" and position 1, the line runs from the width of "A" to the
                // width of "AB".
                double left = TextSizeHelper.MeasureText(shown.Substring(0, position), _field).Width;
                double right = TextSizeHelper.MeasureText(shown.Substring(0, position + 1), _field).Width;
                group.Children.Add(new GeometryDrawing(null, pen, new LineGeometry(new Point(origin.X + left, origin.Y + height - 1), new Point(origin.X + right, origin.Y + height - 1))));
            }
            return group;
        }
    }
}
