/*
 * Draws a fixed literal as a centred TextBlock with a Rectangle behind it that can show the
 * selection brush. CreateVisuals hands both elements to the base box, ComputeDesiredSize sizes the
 * box from the literal, and ArrangeVisuals lays both over the base Bounds. SetState shows or hides
 * the rectangle from the _eyy bit of the state. Colours and character sizes come from _y, and each
 * step leaves those parts unset while _y is null.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Shapes;

namespace GrapeCity.Wpf.SpreadSheet.CellType.Editors
{
    /// <summary>
    /// A literal box of a character mask control: it shows fixed text that takes no typing but
    /// is part of the control's text, and is highlighted with the selection like an input box.
    /// </summary>
    internal class CellEditorSettings : CellEditorBase
    {
        private readonly string _literal;
        private readonly TextBlock _textBlock = new TextBlock();
        private readonly Rectangle _selectionRect = new Rectangle();

        public CellEditorSettings(string literal)
        {
            _literal = literal ?? string.Empty;
        }

        internal override bool SupportsEditing
        {
            get { return true; }
        }

        internal override string ShownText
        {
            get { return _literal; }
        }

        internal override CellEditorBase Clone()
        {
            // The clone builds its own TextBlock and Rectangle, because those fields are made per
            // instance; only the literal and what CopyStateTo carries are shared.
            CellEditorSettings clone = new CellEditorSettings(_literal);
            CopyStateTo(clone);
            return clone;
        }

        internal override FrameworkElement[] CreateVisuals()
        {
            _textBlock.Text = _literal;
            _textBlock.TextAlignment = TextAlignment.Center;
            // A Stretch alignment is shown as Center; any other alignment is used as given.
            _textBlock.HorizontalAlignment = _horizontalAlignment == HorizontalAlignment.Stretch ? HorizontalAlignment.Center : _horizontalAlignment;
            _textBlock.VerticalAlignment = _verticalAlignment == VerticalAlignment.Stretch ? VerticalAlignment.Center : _verticalAlignment;
            _selectionRect.Visibility = Visibility.Collapsed;
            UpdateForeground();
            return new FrameworkElement[] { _textBlock, _selectionRect };
        }

        /// <summary>
        /// A fixed width or height is kept; a NaN one is the literal's measured size in the
        /// control's font, plus margin and padding.
        /// </summary>
        internal override Size ComputeDesiredSize(Size constraint)
        {
            double width = _boxWidth;
            double height = _boxHeight;
            if (double.IsNaN(width) || double.IsNaN(height))
            {
                Size size = new Size(0.0, 0.0);
                if (_y != null)
                {
                    size = CharSizeMeasurer.MeasureCharacter(_y);
                }
                if (double.IsNaN(width))
                {
                    // Width is the character width times _widthInCharacters times the literal
                    // length, which counts as at least one character, plus horizontal margin and
                    // padding, rounded up. For example, a 7.2-wide character, a factor of 1, a
                    // literal of "/", margins of 1 and 1 and no padding give ceil(7.2 + 2) = 10.
                    width = System.Math.Ceiling(size.Width * _widthInCharacters * System.Math.Max(1, _literal.Length) + _margin.Left + _margin.Right + _padding.Left + _padding.Right);
                }
                if (double.IsNaN(height))
                {
                    // Height does not depend on the literal's length; it is one character height
                    // times _heightInLines plus vertical margin and padding.
                    height = System.Math.Ceiling(size.Height * _heightInLines + _margin.Top + _margin.Bottom + _padding.Top + _padding.Bottom);
                }
            }
            return new Size(width, height);
        }

        internal override void ArrangeVisuals(Rect rect)
        {
            base.ArrangeVisuals(rect);
            // Both elements get the same Bounds from the base arrange, so the rectangle covers
            // exactly the area of the text.
            _selectionRect.Arrange(Bounds);
            _textBlock.Arrange(Bounds);
        }

        internal override void UpdateForeground()
        {
            if (_y != null)
            {
                // A disabled _y always gives DisabledForeground; when it is enabled, a foreground
                // set on this box wins over _y's own.
                _textBlock.Foreground = _y.IsEnabled ? (_foreground ?? _y.Foreground) : _y.DisabledForeground;
            }
        }

        internal override void SetState(CharBoxState state)
        {
            base.SetState(state);
            if ((state & CharBoxState._eyy) == CharBoxState._eyy)
            {
                ShowSelection();
            }
            else
            {
                _selectionRect.Visibility = Visibility.Collapsed;
            }
        }

        internal void ShowSelection()
        {
            if ((_state & CharBoxState._eyy) == CharBoxState._eyy && _y != null)
            {
                _selectionRect.Fill = _y.SelectionBrush;
                _selectionRect.Opacity = _y.SelectionOpacity;
                _selectionRect.Visibility = Visibility.Visible;
            }
        }

        internal void HideSelection()
        {
            // Hides only while the _eyy bit is set; without that bit, SetState has already
            // collapsed the rectangle.
            if ((_state & CharBoxState._eyy) == CharBoxState._eyy)
            {
                _selectionRect.Visibility = Visibility.Collapsed;
            }
        }
    }
}
