/*
 * Keeps its own copy of the text and selection, and every text change ends in SetTextCore: the
 * Text setter, typed input, paste, SelectedText and the container's own edits. Input first goes
 * through FilterText (line breaks, then the Format filter), is then cut to MaxLength with
 * FitLength, and only then replaces the selection. SetTextCore raises a cancelable changing event,
 * keeps the replaced text as a single undo step, pushes the new text to the container and the
 * owning control, then reselects. The container callbacks copy its edits and selection back, so
 * the two copies stay equal.
 */
using System;
using System.Text;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Documents;
using System.Windows.Input;
using GrapeCity.Windows.Text.Filters;
using GrapeCity.Windows.Views;

namespace GrapeCity.Wpf.SpreadSheet.CellType.Editors
{
    /// <summary>
    /// The typing logic of a GcTextBox: its text box container does the caret and native
    /// editing, while typed and pasted text comes here to be filtered, line breaks handled and
    /// the length limit kept.
    /// </summary>
    internal class TextEditor : TextEditorBase
    {
        /// <summary>
        /// Holds Format and AutoConvert; FilterText uses it only while Format is non-empty.
        /// </summary>
        private readonly TextFilter _filter = new TextFilter();
        /// <summary>
        /// Never null; it starts empty, so Select and SelectedText work before any text is set.
        /// </summary>
        private string _text = string.Empty;
        /// <summary>
        /// Both selection fields are kept inside _text by Select and
        /// OnInputContainerSelectionChanged.
        /// </summary>
        private int _selectionStart;
        private int _selectionLength;
        private int _maxLength;
        private LengthUnit _maxLengthUnit = LengthUnit.Char;
        private CrLfMode _acceptsCrLf = CrLfMode.NoControl;
        private bool _multiLine;
        /// <summary>
        /// One undo step, or null when there is none. Undo goes through SetTextCore, which stores
        /// the text being replaced here again, so a second Undo brings the change back.
        /// </summary>
        private string _undoText;

        public TextEditor(GcTextBox owner)
            : base(owner)
        {
        }

        #region Settings

        public string Format
        {
            get { return _filter.Format; }
            set { _filter.Format = value; }
        }

        public bool AutoConvert
        {
            get { return _filter.AutoConvert; }
            set { _filter.AutoConvert = value; }
        }

        /// <summary>
        /// The longest text, counted in MaxLengthUnit; 0 for no limit.
        /// </summary>
        public int MaxLength
        {
            get { return _maxLength; }
            set
            {
                if (value < 0)
                {
                    throw new ArgumentOutOfRangeException("value");
                }
                // A lower limit does not trim text already in the box; only later input and Text
                // sets are cut to it.
                _maxLength = value;
            }
        }

        public LengthUnit MaxLengthUnit
        {
            get { return _maxLengthUnit; }
            set { _maxLengthUnit = value; }
        }

        public CrLfMode AcceptsCrLf
        {
            get { return _acceptsCrLf; }
            set { _acceptsCrLf = value; }
        }

        public bool MultiLine
        {
            get { return _multiLine; }
            set
            {
                _multiLine = value;
                // Re-coerced only when a container exists, so its AcceptsReturn and TextWrapping
                // are recomputed after the change.
                if (InputContainer != null)
                {
                    InputContainer.CoerceValue(TextBoxBase.AcceptsReturnProperty);
                    InputContainer.CoerceValue(TextBox.TextWrappingProperty);
                }
            }
        }

        private PureTextInputContainer Container
        {
            // Null when there is no container or when it is some other InputContainer type; every
            // caller checks before use.
            get { return InputContainer as PureTextInputContainer; }
        }

        #endregion

        #region Text and selection

        public override string Text
        {
            get { return _text; }
            set
            {
                // Null counts as empty; the value is filtered and cut to MaxLength but, unlike
                // typed input, raises no invalid-input event, and the caret goes to the end.
                string text = TrimToMaxLength(FilterText(value ?? string.Empty));
                SetTextCore(text, text.Length, 0);
            }
        }

        public override int SelectionStart
        {
            get { return _selectionStart; }
            // Setting the start collapses the selection to a caret.
            set { Select(value, 0); }
        }

        public override int SelectionLength
        {
            get { return _selectionLength; }
            set { Select(_selectionStart, value); }
        }

        public override string SelectedText
        {
            get { return _text.Substring(_selectionStart, _selectionLength); }
            // Goes through InsertText, so the value is filtered and limited exactly as typed text
            // is.
            set { InsertText(value ?? string.Empty); }
        }

        public override bool CanUndo
        {
            get { return _undoText != null; }
        }

        public override void Undo()
        {
            // Read-only blocks undo even when a previous text is stored.
            if (_undoText != null && !ReadOnly)
            {
                string text = _undoText;
                _undoText = null;
                // The stored text goes back as it is, without FilterText or the length limit, with
                // the caret at its end.
                SetTextCore(text, text.Length, 0);
            }
        }

        public override void ClearUndo()
        {
            _undoText = null;
        }

        /// <summary>
        /// Negative arguments throw; values that are too large are clamped, so with text "abc"
        /// Select(2, 5) selects one character from 2. When the clamped selection equals the current
        /// one nothing is raised.
        /// </summary>
        public override void Select(int start, int length)
        {
            if (start < 0)
            {
                throw new ArgumentOutOfRangeException("start");
            }
            if (length < 0)
            {
                throw new ArgumentOutOfRangeException("length");
            }
            start = Math.Min(start, _text.Length);
            length = Math.Min(length, _text.Length - start);
            if (start != _selectionStart || length != _selectionLength)
            {
                _selectionStart = start;
                _selectionLength = length;
                if (Container != null)
                {
                    Container.SelectInternal(start, length);
                }
                OnSelectionChanged(EventArgs.Empty);
            }
        }

        public override void Paste()
        {
            // Read-only or a clipboard without text does nothing and raises no event.
            if (ReadOnly || !Clipboard.ContainsText())
            {
                return;
            }
            InsertText(Clipboard.GetText());
        }

        private void SetTextCore(string text, int caret, int selectionLength)
        {
            if (text != _text)
            {
                TextChangingEventArgs changing = new TextChangingEventArgs(false, text);
                OnTextChanging(changing);
                // A handler that cancels leaves the text, the undo step and the selection all as
                // they were.
                if (changing.Cancel)
                {
                    return;
                }
                _undoText = _text;
                _text = text;
                // In this class NeedCheckModified is on only around the calls from InsertText and
                // the container callback, so the Text setter and Undo leave Modified unchanged.
                if (NeedCheckModified)
                {
                    Modified = true;
                }
                // A change that came from the container itself is not written back to it.
                if (Container != null && Container.Text != text)
                {
                    Container.SetText(text);
                }
                UiScope.SetTextFromEditor(text);
                OnTextChanged(EventArgs.Empty);
            }
            // Resetting the start makes Select always see a change, so after every text set the
            // container's selection is refreshed and SelectionChanged is raised.
            _selectionStart = -1;
            Select(Math.Min(caret, _text.Length), selectionLength);
        }

        /// <summary>
        /// Puts text in place of the selection (or after the caret when overwriting) as far as
        /// the filter and the length limit allow.
        /// </summary>
        private void InsertText(string input)
        {
            string accepted = FilterText(input);
            // Any character the filter dropped raises InvalidInput once, but the rest still goes
            // in; a Format that refuses letters turns input "1a2" into "12".
            if (accepted.Length < input.Length)
            {
                OnInvalidInput(EventArgs.Empty);
            }
            int start = _selectionStart;
            int removeLength = _selectionLength;
            // Overwriting at a caret removes as many characters as are inserted, never past the
            // end: text "abcd", caret 2 and input "xyz" remove "cd" and give "abxyz".
            if (removeLength == 0 && OverWrite)
            {
                removeLength = Math.Min(accepted.Length, _text.Length - start);
            }
            string rest = _text.Remove(start, removeLength);
            if (_maxLength > 0)
            {
                // Room is what the limit leaves once the replaced part is removed: MaxLength 5 in
                // Char units, text "abcd" with "b" selected and input "xyz" leave "acd", room 2,
                // so the result is "axycd" and InvalidInput is raised. Room of zero or less lets
                // nothing in.
                int room = _maxLength - MeasureLength(rest);
                string fitted = FitLength(accepted, room);
                if (fitted.Length < accepted.Length)
                {
                    OnInvalidInput(EventArgs.Empty);
                }
                accepted = fitted;
            }
            // Nothing to insert and nothing removed means no change; this also happens when a
            // two-unit character is refused for want of one unit of room.
            if (accepted.Length == 0 && removeLength == 0)
            {
                return;
            }
            // Turned on only for this SetTextCore call so the change marks Modified; the finally
            // block turns it off again even if a handler throws.
            NeedCheckModified = true;
            try
            {
                SetTextCore(rest.Insert(start, accepted), start + accepted.Length, 0);
            }
            finally
            {
                NeedCheckModified = false;
            }
            // Checked on the final text, so a paste that fills the limit exits as well, but only
            // while the caret sits at the very end.
            if (ExitOnLastChar && _maxLength > 0 && MeasureLength(_text) >= _maxLength && _selectionStart == _text.Length)
            {
                OnKeyExit(new KeyExitEventArgs(ExitKey.CharInput));
            }
        }

        protected override void ProcessTextInputCore(string text)
        {
            // Typed text takes the same path as paste and SelectedText.
            InsertText(text);
        }

        /// <summary>
        /// Line breaks go as AcceptsCrLf says (kept, dropped, or the text cut at the first one;
        /// a single-line box takes none), then each character goes through the format filter.
        /// </summary>
        private string FilterText(string text)
        {
            // Only the first break's position is needed, for Cut.
            int lineBreak = text.IndexOfAny(new char[] { '\r', '\n' });
            if (lineBreak >= 0)
            {
                if (_acceptsCrLf == CrLfMode.Cut)
                {
                    text = text.Substring(0, lineBreak);
                }
                else if (_acceptsCrLf == CrLfMode.Filter || !_multiLine)
                {
                    text = text.Replace("\r", string.Empty).Replace("\n", string.Empty);
                }
            }
            // With no Format only the line-break handling applies, so AutoConvert has no effect
            // either.
            if (string.IsNullOrEmpty(Format))
            {
                return text;
            }
            StringBuilder builder = new StringBuilder(text.Length);
            int index = 0;
            while (index < text.Length)
            {
                // Breaks that survived the step above bypass the format check, so no Format can
                // refuse them.
                if (text[index] == '\r' || text[index] == '\n')
                {
                    builder.Append(text[index]);
                    index++;
                    continue;
                }
                string accepted = _filter.Check(text, ref index);
                // When Check returns nothing the character is stepped over here, so a refused
                // character is dropped and the loop moves on.
                if (accepted.Length == 0)
                {
                    index++;
                }
                builder.Append(accepted);
            }
            return builder.ToString();
        }

        private string TrimToMaxLength(string text)
        {
            // A limit of 0 means no limit, so the text passes whole.
            return _maxLength > 0 ? FitLength(text, _maxLength) : text;
        }

        /// <summary>
        /// The longest start of the text that fits the room.
        /// </summary>
        private string FitLength(string text, int room)
        {
            int length = 0;
            int count = 0;
            while (count < text.Length)
            {
                int size = CharLength(text[count]);
                // Stops at the first character that would overshoot rather than skipping to a
                // shorter one after it: room 3 in a byte unit keeps "aé" of "aéb" (1+2+1). Room of
                // 0 or less returns an empty string.
                if (length + size > room)
                {
                    break;
                }
                length += size;
                count++;
            }
            return text.Substring(0, count);
        }

        /// <summary>
        /// The length in MaxLengthUnit: characters, or bytes where a full-width character
        /// counts two.
        /// </summary>
        internal int MeasureLength(string text)
        {
            int length = 0;
            foreach (char c in text)
            {
                length += CharLength(c);
            }
            return length;
        }

        private int CharLength(char c)
        {
            if (_maxLengthUnit == LengthUnit.Char)
            {
                return 1;
            }
            bool singleByte = c <= '\u007f' || (c >= '\uff61' && c <= '\uff9f');
            return singleByte ? 1 : 2;
        }

        #endregion

        #region Input container

        /// <summary>
        /// The container edited its text itself (a delete or cut): the editor takes it.
        /// </summary>
        internal void OnInputContainerTextChanged(TextChangedEventArgs e)
        {
            PureTextInputContainer container = Container;
            // Equal text means the change was this editor's own push through SetText, so nothing
            // is done; this also stops the two copies from echoing changes back and forth.
            if (container == null || container.Text == _text)
            {
                return;
            }
            NeedCheckModified = true;
            try
            {
                // The container's text is filtered and cut like input, but no InvalidInput is
                // raised; if that changes it, SetTextCore writes the result back. The caret takes
                // the container's selection, clamped to the new text, and the event data is never
                // read.
                SetTextCore(TrimToMaxLength(FilterText(container.Text)), container.SelectionStart, container.SelectionLength);
            }
            finally
            {
                NeedCheckModified = false;
            }
        }

        internal void OnInputContainerSelectionChanged()
        {
            PureTextInputContainer container = Container;
            if (container != null && (container.SelectionStart != _selectionStart || container.SelectionLength != _selectionLength))
            {
                // Copies the container's selection without pushing it back, clamped so it stays
                // inside _text.
                _selectionStart = Math.Min(container.SelectionStart, _text.Length);
                _selectionLength = Math.Min(container.SelectionLength, _text.Length - _selectionStart);
                OnSelectionChanged(EventArgs.Empty);
            }
        }

        internal void OnInputContainerMouseDown()
        {
            OnInputContainerSelectionChanged();
        }

        internal void OnInputContainerMouseMove(MouseEventArgs e)
        {
            // Only dragging with the left button pressed can change the selection.
            if (e.LeftButton == MouseButtonState.Pressed)
            {
                OnInputContainerSelectionChanged();
            }
        }

        internal void OnInputContainerMouseLeave()
        {
            UiScope.UpdateVisualState();
        }

        internal void OnInputContainerKeyboardFocusChanged(DependencyPropertyChangedEventArgs e)
        {
            UiScope.UpdateVisualState();
            UpdateSelectionVisual();
        }

        /// <summary>
        /// Left at the start or Right at the end leaves the box when ExitOnLeftRightKey says so.
        /// </summary>
        internal void OnInputContainerKeyDown(KeyEventArgs e)
        {
            // Any held modifier, such as Shift+Left extending a selection, never exits.
            if (Keyboard.Modifiers != ModifierKeys.None)
            {
                return;
            }
            // Exiting needs a bare caret at the edge; a selection that starts at 0 does not count.
            bool left = e.Key == Key.Left && _selectionStart == 0 && _selectionLength == 0;
            bool right = e.Key == Key.Right && _selectionStart == _text.Length && _selectionLength == 0;
            if (left && (ExitOnLeftRightKey == ExitOnLeftRightKey.Left || ExitOnLeftRightKey == ExitOnLeftRightKey.Both))
            {
                OnKeyExit(new KeyExitEventArgs(ExitKey.Left));
                e.Handled = true;
            }
            else if (right && (ExitOnLeftRightKey == ExitOnLeftRightKey.Right || ExitOnLeftRightKey == ExitOnLeftRightKey.Both))
            {
                OnKeyExit(new KeyExitEventArgs(ExitKey.Right));
                e.Handled = true;
            }
        }

        internal void OnContentAlignmentChanged()
        {
            if (InputContainer != null)
            {
                InputContainer.InvalidateArrange();
            }
        }

        internal void OnTextWrappingChanged()
        {
            if (InputContainer != null)
            {
                InputContainer.InvalidateMeasure();
            }
        }

        /// <summary>
        /// Redraws the layers over the text.
        /// </summary>
        internal void SyncUpdateDecoratorVisual()
        {
            PureTextInputContainer container = Container;
            if (container != null && container.MultiLayerScrollViewer != null)
            {
                container.MultiLayerScrollViewer.InvalidateVisual();
            }
        }

        /// <summary>
        /// True while no IME composition is open.
        /// </summary>
        internal bool IsTextInputCompleted
        {
            get { return !IsInIMEProcessing; }
        }

        /// <summary>
        /// A caret move made while a composition was open is replayed from where the composition
        /// started, before its text goes in.
        /// </summary>
        internal void ProcessPendingNavigationCommand(int position, RoutedCommand command)
        {
            // The position is clamped into the text and then moved by exactly one character for
            // any forward or backward command, even word, line and document moves: position 3 with
            // MoveToLineEnd gives 4 when the text is at least that long. Other commands leave the
            // caret at the clamped position.
            int caret = Math.Max(0, Math.Min(position, _text.Length));
            if (IsForwardNavigationCommand(command))
            {
                caret = Math.Min(caret + 1, _text.Length);
            }
            else if (IsBackwardNavigationCommand(command))
            {
                caret = Math.Max(caret - 1, 0);
            }
            Select(caret, 0);
        }

        /// <summary>
        /// A delete during a composition edits the container's text; the editor takes it.
        /// </summary>
        internal void ProcessDeleteCommandDuringTextInput(RoutedCommand command)
        {
            // The command is not read; the editor just takes the container's current text and
            // selection.
            OnInputContainerTextChanged(null);
        }

        internal static bool IsForwardNavigationCommand(RoutedCommand command)
        {
            // Line-down and line-up count as forward and backward as well.
            return command == EditingCommands.MoveRightByCharacter || command == EditingCommands.MoveRightByWord
                || command == EditingCommands.MoveToLineEnd || command == EditingCommands.MoveToDocumentEnd
                || command == EditingCommands.MoveDownByLine;
        }

        internal static bool IsBackwardNavigationCommand(RoutedCommand command)
        {
            return command == EditingCommands.MoveLeftByCharacter || command == EditingCommands.MoveLeftByWord
                || command == EditingCommands.MoveToLineStart || command == EditingCommands.MoveToDocumentStart
                || command == EditingCommands.MoveUpByLine;
        }

        internal static bool IsDeleteCommand(RoutedCommand command)
        {
            return command == EditingCommands.Backspace || command == EditingCommands.Delete
                || command == EditingCommands.DeletePreviousWord || command == EditingCommands.DeleteNextWord;
        }

        /// <summary>
        /// Paste goes through the editor, so pasted text is filtered and limited like typed text.
        /// </summary>
        internal static void RegisterTextBoxCommandHandlers(Type containerType)
        {
            // Registered on the container type, so every container of that type pastes through its
            // editor with no binding per instance.
            CommandManager.RegisterClassCommandBinding(containerType, new CommandBinding(ApplicationCommands.Paste, OnPaste, OnCanPaste));
        }

        private static void OnPaste(object sender, ExecutedRoutedEventArgs e)
        {
            InputContainer container = sender as InputContainer;
            // A container whose editor is not a TextEditor leaves the command unhandled, so it
            // keeps routing.
            TextEditor editor = container == null ? null : container.Editor as TextEditor;
            if (editor != null)
            {
                editor.Paste();
                e.Handled = true;
            }
        }

        private static void OnCanPaste(object sender, CanExecuteRoutedEventArgs e)
        {
            InputContainer container = sender as InputContainer;
            TextEditor editor = container == null ? null : container.Editor as TextEditor;
            // Marked handled even when the answer is false, so the query goes no further.
            e.CanExecute = editor != null && editor.Enabled && !editor.ReadOnly && Clipboard.ContainsText();
            e.Handled = true;
        }

        #endregion
    }
}
