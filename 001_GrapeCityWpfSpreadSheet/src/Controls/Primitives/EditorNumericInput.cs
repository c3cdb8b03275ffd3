using System.Windows;
using System.Windows.Input;

namespace GrapeCity.Wpf.SpreadSheet.Controls.Primitives
{
    /// <summary>
    /// An input part for numbers: typed characters and Backspace edit the number, the Up and Down
    /// keys and the mouse wheel step it, unless the group is read-only.
    /// </summary>
    internal abstract class EditorNumericInput : EditorInputBase
    {
        public static readonly DependencyProperty NavigationKeyValueChangeProperty =
            DependencyProperty.Register("NavigationKeyValueChange", typeof(bool), typeof(EditorNumericInput),
                new FrameworkPropertyMetadata(true));

        public static readonly DependencyProperty MouseWheelValueChangeEnabledProperty =
            DependencyProperty.Register("MouseWheelValueChangeEnabled", typeof(bool), typeof(EditorNumericInput),
                new FrameworkPropertyMetadata(true));

        public static readonly DependencyProperty AutoOverwriteProperty =
            DependencyProperty.Register("AutoOverwrite", typeof(bool), typeof(EditorNumericInput),
                new FrameworkPropertyMetadata(true));

        /// <summary>
        /// Whether the Up and Down keys step the value.
        /// </summary>
        public bool NavigationKeyValueChange
        {
            get { return (bool)GetValue(NavigationKeyValueChangeProperty); }
            set { SetValue(NavigationKeyValueChangeProperty, value); }
        }

        /// <summary>
        /// Whether the mouse wheel steps the value while the part has the focus.
        /// </summary>
        public bool MouseWheelValueChangeEnabled
        {
            get { return (bool)GetValue(MouseWheelValueChangeEnabledProperty); }
            set { SetValue(MouseWheelValueChangeEnabledProperty, value); }
        }

        /// <summary>
        /// Whether the first character typed after the part gets the focus replaces the whole number.
        /// </summary>
        public bool AutoOverwrite
        {
            get { return (bool)GetValue(AutoOverwriteProperty); }
            set { SetValue(AutoOverwriteProperty, value); }
        }

        /// <summary>
        /// Steps the value up by its increment.
        /// </summary>
        internal abstract void Increase();

        /// <summary>
        /// Steps the value down by its increment.
        /// </summary>
        internal abstract void Decrease();

        /// <summary>
        /// Takes characters the user typed.
        /// </summary>
        protected abstract void InputText(string text);

        /// <summary>
        /// Removes the last character of the number.
        /// </summary>
        protected abstract void RemoveLastCharacter();

        protected override void OnKeyDown(KeyEventArgs e)
        {
            if (!IsReadOnly)
            {
                if (e.Key == Key.Up && NavigationKeyValueChange)
                {
                    Increase();
                    e.Handled = true;
                }
                else if (e.Key == Key.Down && NavigationKeyValueChange)
                {
                    Decrease();
                    e.Handled = true;
                }
                else if (e.Key == Key.Back)
                {
                    RemoveLastCharacter();
                    e.Handled = true;
                }
            }
            base.OnKeyDown(e);
        }

        protected override void OnTextInput(TextCompositionEventArgs e)
        {
            if (!IsReadOnly && !string.IsNullOrEmpty(e.Text))
            {
                InputText(e.Text);
                e.Handled = true;
            }
            base.OnTextInput(e);
        }

        protected override void OnMouseWheel(MouseWheelEventArgs e)
        {
            if (!IsReadOnly && MouseWheelValueChangeEnabled && IsKeyboardFocused && e.Delta != 0)
            {
                if (e.Delta > 0)
                {
                    Increase();
                }
                else
                {
                    Decrease();
                }
                e.Handled = true;
            }
            base.OnMouseWheel(e);
        }
    }
}
