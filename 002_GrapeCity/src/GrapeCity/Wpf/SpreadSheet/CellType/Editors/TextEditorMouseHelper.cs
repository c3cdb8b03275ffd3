using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

namespace GrapeCity.Wpf.SpreadSheet.CellType.Editors
{
    /// <summary>
    /// Puts the caret of a just opened cell editor where the mouse or touch that opened it lies.
    /// </summary>
    internal static class TextEditorMouseHelper
    {
        public static bool TryTranslatePoint(Control editor, MouseEventArgs e)
        {
            TextBox textBox = FindEditHost(editor) as TextBox;
            if (textBox == null)
            {
                return false;
            }
            return PlaceCaret(textBox, e.GetPosition(textBox));
        }

        public static bool TryTranslatePoint(Control editor, TouchEventArgs e)
        {
            TextBox textBox = FindEditHost(editor) as TextBox;
            if (textBox == null)
            {
                return false;
            }
            return PlaceCaret(textBox, e.GetTouchPoint(textBox).Position);
        }

        /// <summary>
        /// For an editor whose typing part is a text box inside it (not named as the edit host,
        /// as in the mask): the caret goes where the mouse that opened the editor lies.
        /// </summary>
        internal static bool TryTranslatePointToTextBox(Control editor, MouseEventArgs e)
        {
            TextBox textBox = (FindEditHost(editor) as TextBox) ?? FindTextBox(editor);
            if (textBox == null)
            {
                return false;
            }
            return PlaceCaret(textBox, e.GetPosition(textBox));
        }

        /// <summary>
        /// As <see cref="TryTranslatePointToTextBox(Control, MouseEventArgs)"/>, for the touch that opened the editor.
        /// </summary>
        internal static bool TryTranslatePointToTextBox(Control editor, TouchEventArgs e)
        {
            TextBox textBox = (FindEditHost(editor) as TextBox) ?? FindTextBox(editor);
            if (textBox == null)
            {
                return false;
            }
            return PlaceCaret(textBox, e.GetTouchPoint(textBox).Position);
        }

        static TextBox FindTextBox(DependencyObject parent)
        {
            int count = System.Windows.Media.VisualTreeHelper.GetChildrenCount(parent);
            for (int i = 0; i < count; i++)
            {
                DependencyObject child = System.Windows.Media.VisualTreeHelper.GetChild(parent, i);
                TextBox textBox = (child as TextBox) ?? FindTextBox(child);
                if (textBox != null)
                {
                    return textBox;
                }
            }
            return null;
        }

        static FrameworkElement FindEditHost(Control editor)
        {
            if (editor.Template == null)
            {
                return null;
            }
            return editor.Template.FindName("PART_EditHost", editor) as FrameworkElement;
        }

        /// <summary>
        /// A point outside the text part, or beside no character, leaves the caret where it is.
        /// </summary>
        static bool PlaceCaret(TextBox textBox, Point point)
        {
            if (point.X < 0 || point.Y < 0 || point.X > textBox.ActualWidth || point.Y > textBox.ActualHeight)
            {
                return false;
            }
            int index = textBox.GetCharacterIndexFromPoint(point, true);
            if (index < 0)
            {
                return false;
            }
            textBox.Select(index, 0);
            return true;
        }
    }
}
