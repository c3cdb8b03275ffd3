using System;
using System.Globalization;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;

namespace GrapeCity.Wpf.SpreadSheet.CellType.Editors
{
    /// <summary>
    /// One character box of a character mask control: it shows one character (typed, prompt or
    /// literal) in a cell of fixed size and takes its font, alignment and colours from the
    /// control, which arranges the boxes in a row. Boxes are dependency objects so their
    /// settings can be properties with change callbacks.
    /// </summary>
    internal abstract class CellEditorBase : DependencyObject
    {
        // The control the box belongs to.
        internal GcCharMask _y;
        // Alignment of the character in the box.
        internal HorizontalAlignment _horizontalAlignment = HorizontalAlignment.Stretch;
        internal VerticalAlignment _verticalAlignment = VerticalAlignment.Stretch;
        // Fixed width and height of the box; NaN sizes the box from the font.
        internal double _boxWidth = double.NaN;
        internal double _boxHeight = double.NaN;
        // Padding inside the box and the margin around the character.
        internal Thickness _padding;
        internal Thickness _margin;
        // The box size in characters and lines of the font.
        internal double _widthInCharacters = 1.0;
        internal double _heightInLines = 1.0;
        // The colour of typed characters.
        internal Brush _foreground;

        // The box's selection state.
        internal CharBoxState _state = CharBoxState.Normal;
        private Rect _contentBounds = Rect.Empty;
        private FrameworkElement[] _visuals;

        /// <summary>
        /// The area inside the box's margin and padding, set when the box is arranged.
        /// </summary>
        internal Rect Bounds
        {
            get { return _contentBounds; }
        }

        internal CharBoxState State
        {
            get { return _state; }
        }

        /// <summary>
        /// The elements that draw the box, created on first use.
        /// </summary>
        internal FrameworkElement[] Visuals
        {
            get
            {
                if (_visuals == null)
                {
                    _visuals = CreateVisuals() ?? new FrameworkElement[0];
                }
                return _visuals;
            }
        }

        /// <summary>
        /// Whether typed characters go into this box.
        /// </summary>
        internal virtual bool SupportsTextInput
        {
            get { return false; }
        }

        /// <summary>
        /// Whether the box's character is part of the text the control edits.
        /// </summary>
        internal virtual bool SupportsEditing
        {
            get { return false; }
        }

        /// <summary>
        /// The typed character, or empty while none is typed.
        /// </summary>
        internal virtual string CellDisplayText
        {
            get { return string.Empty; }
        }

        /// <summary>
        /// The character the box shows.
        /// </summary>
        internal virtual string ShownText
        {
            get { return CellDisplayText; }
        }

        internal abstract CellEditorBase Clone();

        /// <summary>
        /// Copies the box's settings (not its character) to another box.
        /// </summary>
        internal virtual void CopyStateTo(CellEditorBase target)
        {
            target._y = _y;
            target._horizontalAlignment = _horizontalAlignment;
            target._verticalAlignment = _verticalAlignment;
            target._boxWidth = _boxWidth;
            target._boxHeight = _boxHeight;
            target._padding = _padding;
            target._margin = _margin;
            target._widthInCharacters = _widthInCharacters;
            target._heightInLines = _heightInLines;
            target._foreground = _foreground;
        }

        internal abstract FrameworkElement[] CreateVisuals();

        internal abstract Size ComputeDesiredSize(Size constraint);

        /// <summary>
        /// Places the box: its content bounds are the rectangle less the margin and padding.
        /// </summary>
        internal virtual void ArrangeVisuals(Rect rect)
        {
            double left = rect.X + _margin.Left + _padding.Left;
            double top = rect.Y + _margin.Top + _padding.Top;
            double width = Math.Max(0.0, rect.Width - _margin.Left - _margin.Right - _padding.Left - _padding.Right);
            double height = Math.Max(0.0, rect.Height - _margin.Top - _margin.Bottom - _padding.Top - _padding.Bottom);
            _contentBounds = new Rect(left, top, width, height);
        }

        internal virtual void InvalidateEditor()
        {
        }

        internal virtual void OnSelectionChanged()
        {
        }

        internal virtual void OnFocusChanged()
        {
        }

        internal virtual void OnEditModeChanged()
        {
        }

        internal virtual void OnThemeChanged()
        {
        }

        internal virtual void UpdateForeground()
        {
        }

        internal virtual void ApplyHorizontalAlignment()
        {
        }

        internal virtual void ApplyVerticalAlignment()
        {
        }

        /// <summary>
        /// Takes the selection state the control gives the box.
        /// </summary>
        internal virtual void SetState(CharBoxState state)
        {
            _state = state;
        }
    }

    /// <summary>
    /// Measures the size of one character in a text box's font.
    /// </summary>
    internal static class CharSizeMeasurer
    {
        /// <summary>
        /// The size of the widest common character ("W") in the control's font.
        /// </summary>
        internal static Size MeasureCharacter(Control control)
        {
            Typeface typeface = new Typeface(control.FontFamily, control.FontStyle, control.FontWeight, control.FontStretch);
            FormattedText text = new FormattedText("W", CultureInfo.CurrentCulture, FlowDirection.LeftToRight, typeface, control.FontSize, Brushes.Black, 1.0);
            return new Size(text.WidthIncludingTrailingWhitespace, text.Height);
        }
    }
}
