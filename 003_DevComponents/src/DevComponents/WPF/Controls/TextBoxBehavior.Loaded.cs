using System.Windows;

namespace DevComponents.WPF.Controls
{
    public static partial class TextBoxBehavior
    {
        private partial class TextBoxHelper
        {
            /// <summary>
            /// Runs the load-time features once the box is loaded and its Text comes from its binding:
            /// the initial text (kept in StringFormat) replaces the text, the mask is applied, and the
            /// text is selected when SelectAllOnLoad is set. The Loaded hook is then removed.
            /// </summary>
            private void LoadedHandler(object sender, RoutedEventArgs e)
            {
                if (this._initialText != null)
                {
                    this._textBox.Text = this._initialText;
                    this._textBox.CaretIndex = this._textBox.Text.Length;
                }
                if (this._maskProvider != null)
                    this.TrySetTextWithMask();
                if (this._selectAllOnLoad)
                    this._textBox.SelectAll();
                this.InstallOrRemoveLoadedEvent();
            }
        }
    }
}
