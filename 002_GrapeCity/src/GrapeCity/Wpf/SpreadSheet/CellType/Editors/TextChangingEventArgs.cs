using System.ComponentModel;

namespace GrapeCity.Wpf.SpreadSheet.CellType.Editors
{
    /// <summary>
    /// Raised before the text changes; Text is the text the change would give, and setting Cancel
    /// asks for the change to be dropped.
    /// </summary>
    internal class TextChangingEventArgs : CancelEventArgs
    {
        private readonly string _text;

        public TextChangingEventArgs(bool cancel, string text)
            : base(cancel)
        {
            _text = text;
        }

        public string Text
        {
            get
            {
                return _text;
            }
        }
    }

    internal delegate void TextChangingEventHandler(object sender, TextChangingEventArgs e);
}
