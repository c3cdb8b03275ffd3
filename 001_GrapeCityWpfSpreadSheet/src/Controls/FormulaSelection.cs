using System.Windows.Controls;
using System.Windows.Input;

namespace GrapeCity.Wpf.SpreadSheet.Controls
{
    /// <summary>
    /// The box a rule dialog takes a value or formula in. A value starting with "=" is a
    /// formula; Escape puts back the text the box had when it took the focus.
    /// </summary>
    internal class FormulaSelection : TextBox
    {
        private string _textOnFocus;

        public FormulaSelection()
        {
            VerticalContentAlignment = System.Windows.VerticalAlignment.Center;
        }

        protected override void OnGotKeyboardFocus(KeyboardFocusChangedEventArgs e)
        {
            base.OnGotKeyboardFocus(e);
            _textOnFocus = Text;
        }

        protected override void OnKeyDown(KeyEventArgs e)
        {
            if (e.Key == Key.Escape && _textOnFocus != null && Text != _textOnFocus)
            {
                Text = _textOnFocus;
                SelectAll();
                e.Handled = true;
                return;
            }
            base.OnKeyDown(e);
        }
    }
}
