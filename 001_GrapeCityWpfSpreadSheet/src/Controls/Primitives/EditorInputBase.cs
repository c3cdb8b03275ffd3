/*
 * Draws a one-line text, supplied by subclasses through GetDisplayText, in the font inherited
 * through TextElement, and makes the element focusable by click. Measuring fits the text but keeps
 * at least the size of one digit. Rendering picks gray when disabled, highlight colors while
 * focused, else the inherited foreground. Subclasses call InvalidateText whenever their text
 * changes, and read IsReadOnly from the attached property that EditorInputGroup lets its items
 * inherit.
 */
using System;
using System.Globalization;
using System.Windows;
using System.Windows.Documents;
using System.Windows.Input;
using System.Windows.Media;

namespace GrapeCity.Wpf.SpreadSheet.Controls.Primitives
{
    /// <summary>
    /// Base of the input parts of an input control: a focusable element that draws its text in
    /// the inherited font, highlighted while it has the keyboard focus.
    /// </summary>
    internal abstract class EditorInputBase : FrameworkElement
    {
        static EditorInputBase()
        {
            // Without this, Focus() in OnMouseLeftButtonDown would fail and the part could never
            // take typed keys.
            FocusableProperty.OverrideMetadata(typeof(EditorInputBase), new FrameworkPropertyMetadata(true));
        }

        /// <summary>
        /// Whether the group holding this part is read-only.
        /// </summary>
        protected bool IsReadOnly
        {
            // Falls back to the registered default of false when no enclosing group sets it.
            get { return (bool)GetValue(EditorInputGroup.IsReadOnlyProperty); }
        }

        /// <summary>
        /// The text the part shows.
        /// </summary>
        protected abstract string GetDisplayText();

        /// <summary>
        /// Call when the shown text has changed.
        /// </summary>
        protected void InvalidateText()
        {
            // Both steps are needed: the width depends on the text, and OnRender draws it.
            InvalidateMeasure();
            InvalidateVisual();
        }

        private FormattedText CreateText(string text, Brush brush)
        {
            Typeface typeface = new Typeface(TextElement.GetFontFamily(this), TextElement.GetFontStyle(this),
                TextElement.GetFontWeight(this), TextElement.GetFontStretch(this));
            // PixelsPerDip comes from this element's DPI, so text measures to the real pixel size
            // on scaled displays.
            return new FormattedText(text, CultureInfo.CurrentCulture, FlowDirection, typeface,
                TextElement.GetFontSize(this), brush, VisualTreeHelper.GetDpi(this).PixelsPerDip);
        }

        protected override Size MeasureOverride(Size availableSize)
        {
            // An empty part still keeps the width of one digit, so it can be clicked and seen.
            FormattedText text = CreateText(GetDisplayText() ?? "", Brushes.Black);
            FormattedText digit = CreateText("0", Brushes.Black);
            // Ceiling rounds up, so a 7.3-wide text gets 8 and its last pixel is not clipped.
            return new Size(Math.Ceiling(Math.Max(text.WidthIncludingTrailingWhitespace, digit.Width)),
                Math.Ceiling(Math.Max(text.Height, digit.Height)));
        }

        protected override void OnRender(DrawingContext drawingContext)
        {
            string display = GetDisplayText() ?? "";
            Brush brush;
            if (!IsEnabled)
            {
                // Disabled wins over focus: a focused disabled part is drawn gray and without a
                // highlight.
                brush = SystemColors.GrayTextBrush;
            }
            else if (IsKeyboardFocused)
            {
                brush = SystemColors.HighlightTextBrush;
            }
            else
            {
                brush = TextElement.GetForeground(this) ?? SystemColors.ControlTextBrush;
            }
            FormattedText text = CreateText(display, brush);
            if (IsKeyboardFocused && IsEnabled)
            {
                // The rectangle is at least 1 wide, so an empty focused part still shows a mark;
                // its height never exceeds the part.
                drawingContext.DrawRectangle(SystemColors.HighlightBrush, null,
                    new Rect(0, 0, Math.Max(text.WidthIncludingTrailingWhitespace, 1), Math.Min(text.Height, RenderSize.Height)));
            }
            // Centers the text vertically; when the text is taller than the part, Max keeps it at
            // the top.
            drawingContext.DrawText(text, new Point(0, Math.Max(0, (RenderSize.Height - text.Height) / 2)));
        }

        protected override void OnMouseLeftButtonDown(MouseButtonEventArgs e)
        {
            if (Focus())
            {
                // Only a click that moved the focus is handled; otherwise it goes on to other
                // handlers.
                e.Handled = true;
            }
            base.OnMouseLeftButtonDown(e);
        }

        protected override void OnGotKeyboardFocus(KeyboardFocusChangedEventArgs e)
        {
            // Redraws to show the highlight.
            InvalidateVisual();
            base.OnGotKeyboardFocus(e);
        }

        protected override void OnLostKeyboardFocus(KeyboardFocusChangedEventArgs e)
        {
            // Redraws to remove the highlight.
            InvalidateVisual();
            base.OnLostKeyboardFocus(e);
        }

        protected override void OnPropertyChanged(DependencyPropertyChangedEventArgs e)
        {
            base.OnPropertyChanged(e);
            if (e.Property == IsEnabledProperty)
            {
                // Redraws so the brush switches to or from gray.
                InvalidateVisual();
            }
        }
    }
}
