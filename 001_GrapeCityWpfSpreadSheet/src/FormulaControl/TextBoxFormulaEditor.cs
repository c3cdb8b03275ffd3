/*
 * Adapts a WPF TextBox to IFormulaEditor so reference picking can run on it. Most capabilities are
 * fixed answers, and text and selection map straight onto the text box. The three events are
 * re-raised from the text box's own events, with this adapter as sender. Each event hooks the text
 * box on its first subscriber and unhooks it after the last one leaves, so an adapter with no
 * listeners leaves no handlers on the control.
 */
using System;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;

namespace GrapeCity.Wpf.SpreadSheet.FormulaControl
{
    /// <summary>
    /// Lets a plain text box (the default cell editor, the formula bar) take part in picking
    /// references. A text box has one colour, so references are not coloured in it.
    /// </summary>
    internal sealed class TextBoxFormulaEditor : IFormulaEditor
    {
        private readonly TextBox _textBox;
        private bool _appending;

        internal TextBoxFormulaEditor(TextBox textBox)
        {
            _textBox = textBox;
        }

        public string Text
        {
            get => _textBox.Text;
            set => _textBox.Text = value;
        }

        public bool IsSupportedFormula => true;

        public Brush Foreground => _textBox.Foreground;

        public int CurrentPosition => _textBox.CaretIndex;

        public int SelectionStart
        {
            get => _textBox.SelectionStart;
            // Setting moves the caret, clamped to 0..Length, which also collapses any selection;
            // 99 on a 5-character text puts the caret at 5.
            set => _textBox.CaretIndex = Math.Max(0, Math.Min(value, _textBox.Text.Length));
        }

        public int SelectionLength => _textBox.SelectionLength;

        public bool FormulaAsRelative => true;

        public bool IsAppendingMode
        {
            get => _appending;
            set => _appending = value;
        }

        public bool IncludeReferenceSource => true;

        public bool FocusOnWorkingSheet => false;

        public bool CanChangeReferenceSource => true;

        public bool IncludeStructureObjectReference => false;

        public bool StartWithEqualSign => true;

        private EventHandler _textChanged;
        private EventHandler<KeyEventArgs> _keyDown;
        private EventHandler _clicked;

        /// <summary>
        /// Raised when the text changes; the text box is listened to only while someone listens.
        /// </summary>
        public event EventHandler TextChanged
        {
            add
            {
                // The text box is hooked only when the first handler arrives, so it is never
                // hooked twice.
                if (_textChanged == null)
                {
                    _textBox.TextChanged += TextBox_TextChanged;
                }
                _textChanged += value;
            }
            remove
            {
                _textChanged -= value;
                // Once the last handler is gone the delegate is null, and the text box is
                // unhooked.
                if (_textChanged == null)
                {
                    _textBox.TextChanged -= TextBox_TextChanged;
                }
            }
        }

        /// <summary>
        /// A text box holds only text, so every text change is a formula change.
        /// </summary>
        public event EventHandler FormulaChanged
        {
            // FormulaChanged shares TextChanged's handler list, so a handler added to both runs
            // twice per change, and removing it from either removes one copy.
            add => TextChanged += value;
            remove => TextChanged -= value;
        }

        public event EventHandler<KeyEventArgs> OnKeyDown
        {
            add
            {
                if (_keyDown == null)
                {
                    _textBox.KeyDown += TextBox_KeyDown;
                }
                _keyDown += value;
            }
            remove
            {
                _keyDown -= value;
                if (_keyDown == null)
                {
                    _textBox.KeyDown -= TextBox_KeyDown;
                }
            }
        }

        public event EventHandler Clicked
        {
            add
            {
                if (_clicked == null)
                {
                    // The preview event raises Clicked in the tunnelling phase, before the text
                    // box handles the press itself.
                    _textBox.PreviewMouseLeftButtonDown += TextBox_PreviewMouseLeftButtonDown;
                }
                _clicked += value;
            }
            remove
            {
                _clicked -= value;
                if (_clicked == null)
                {
                    _textBox.PreviewMouseLeftButtonDown -= TextBox_PreviewMouseLeftButtonDown;
                }
            }
        }

        private void TextBox_TextChanged(object sender, TextChangedEventArgs e)
        {
            // Handlers get this adapter as sender and empty EventArgs, not the text box's own
            // arguments.
            _textChanged?.Invoke(this, EventArgs.Empty);
        }

        private void TextBox_KeyDown(object sender, KeyEventArgs e)
        {
            // The original KeyEventArgs is passed on, so handlers see the real key and can mark it
            // handled.
            _keyDown?.Invoke(this, e);
        }

        private void TextBox_PreviewMouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            _clicked?.Invoke(this, EventArgs.Empty);
        }

        public void SelectEntireText()
        {
            _textBox.SelectAll();
        }

        /// <summary>
        /// Nothing is drawn, and the text keeps its single Foreground whatever range or colour is
        /// given.
        /// </summary>
        public void ApplyStyleForRange(int start, int limit, Brush color)
        {
        }
    }
}
