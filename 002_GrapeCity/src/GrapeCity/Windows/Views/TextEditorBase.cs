/*
 * Holds the editing state behind an input control and the base behavior that concrete editors
 * build on. The constructor registers the editor on its owner through Editor and the attached
 * InstanceProperty, and the InputContainer setter moves that property from one container to the
 * next, so command handlers can reach the editor from either element. Typed text enters through
 * OnTextInput or ProcessTextInput; both wrap ProcessTextInputCore in OnBeforeEditing and
 * OnAfterEditing and set IsTyping while it runs. Events are stored in a lazily created
 * EventHandlerList under private key objects and raised by the protected On methods. Text,
 * selection and most key handling are left to derived editors.
 */
using System;
using System.ComponentModel;
using System.Windows;
using System.Windows.Input;
using GrapeCity.Wpf.SpreadSheet.CellType.Editors;

namespace GrapeCity.Windows.Views
{
    /// <summary>
    /// The typing logic behind an input control (its UiScope): text, selection, edit mode,
    /// undo and the key handling the control's commands route to. The control shows it through
    /// its InputContainer.
    /// </summary>
    internal abstract class TextEditorBase
    {
        /// <summary>
        /// Set locally on the control (and its input container) so command handlers find the
        /// editor from the element a command reaches.
        /// </summary>
        internal static readonly DependencyProperty InstanceProperty = DependencyProperty.RegisterAttached(
            "Instance", typeof(TextEditorBase), typeof(TextEditorBase), new FrameworkPropertyMetadata(null));

        /// <summary>
        /// Identity keys for the entries in Events; each event is found by reference to its own
        /// object, so the keys must stay distinct and are never reassigned.
        /// </summary>
        private static readonly object TextChangedEventKey = new object();
        private static readonly object TextChangingEventKey = new object();
        private static readonly object SelectionChangedEventKey = new object();
        private static readonly object KeyExitEventKey = new object();
        private static readonly object EnabledChangedEventKey = new object();
        private static readonly object HideSelectionChangedEventKey = new object();
        private static readonly object InvalidInputEventKey = new object();
        private static readonly object EditStatusChangedEventKey = new object();
        private static readonly object ModifiedChangedEventKey = new object();
        private static readonly object ReadOnlyChangedEventKey = new object();

        /// <summary>
        /// The owning control, which may be null; without it Enabled reports true, and ReadOnly and
        /// HideSelection report false.
        /// </summary>
        private readonly EditBase _uiScope;
        private EventHandlerList _events;
        private InputContainer _inputContainer;
        private EditMode _editMode = EditMode.Insert;
        private HighlightText _highlightText = HighlightText.None;
        private bool _modified;
        private bool _needCheckModified;
        private bool _isInIMEProcessing;
        private bool _isTyping;
        /// <summary>
        /// Counts nested OnBeforeEditing and OnAfterEditing pairs; IsEditing is true while it is
        /// above zero.
        /// </summary>
        private int _editingDepth;
        private bool _exitOnLastChar;
        private ExitOnLeftRightKey _exitOnLeftRightKey = ExitOnLeftRightKey.None;

        /// <summary>
        /// Links editor and control both ways before anything else runs: the control's Editor
        /// points back here and InstanceProperty is set on it. With a null owner the editor stays
        /// unattached.
        /// </summary>
        protected TextEditorBase(EditBase owner)
        {
            _uiScope = owner;
            if (owner != null)
            {
                owner.Editor = this;
                owner.SetValue(InstanceProperty, this);
            }
        }

        public EditBase UiScope
        {
            get { return _uiScope; }
        }

        /// <summary>
        /// Created on first access, so an editor whose handlers are never looked up never allocates
        /// the list.
        /// </summary>
        protected EventHandlerList Events
        {
            get
            {
                if (_events == null)
                {
                    _events = new EventHandlerList();
                }
                return _events;
            }
        }

        #region Events

        protected virtual void OnTextChanged(EventArgs e)
        {
            // Each On method reads its handler from Events by its key and calls it only when one
            // is registered; derived editors can override these methods to act around the call.
            EventHandler handler = (EventHandler)Events[TextChangedEventKey];
            if (handler != null)
            {
                handler(this, e);
            }
        }

        protected virtual void OnTextChanging(TextChangingEventArgs e)
        {
            TextChangingEventHandler handler = (TextChangingEventHandler)Events[TextChangingEventKey];
            if (handler != null)
            {
                handler(this, e);
            }
        }

        protected virtual void OnSelectionChanged(EventArgs e)
        {
            EventHandler handler = (EventHandler)Events[SelectionChangedEventKey];
            if (handler != null)
            {
                handler(this, e);
            }
        }

        /// <summary>
        /// The caret left the editor by a key (tab, arrow past the end, last character typed);
        /// the control moves the focus on.
        /// </summary>
        protected internal virtual void OnKeyExit(KeyExitEventArgs e)
        {
            EventHandler<KeyExitEventArgs> handler = (EventHandler<KeyExitEventArgs>)Events[KeyExitEventKey];
            if (handler != null)
            {
                handler(this, e);
            }
        }

        protected virtual void OnEnabledChanged(EventArgs e)
        {
            EventHandler handler = (EventHandler)Events[EnabledChangedEventKey];
            if (handler != null)
            {
                handler(this, e);
            }
        }

        protected virtual void OnHideSelectionChanged(EventArgs e)
        {
            EventHandler handler = (EventHandler)Events[HideSelectionChangedEventKey];
            if (handler != null)
            {
                handler(this, e);
            }
            // The selection is redrawn after the handlers run, whether or not any are registered.
            UpdateSelectionVisual();
        }

        /// <summary>
        /// Input was refused (a character the field does not take, a value out of range).
        /// </summary>
        protected virtual void OnInvalidInput(EventArgs e)
        {
            EventHandler handler = (EventHandler)Events[InvalidInputEventKey];
            if (handler != null)
            {
                handler(this, e);
            }
        }

        protected virtual void OnEditStatusChanged(EditStatusArgs e)
        {
            EventHandler<EditStatusArgs> handler = (EventHandler<EditStatusArgs>)Events[EditStatusChangedEventKey];
            if (handler != null)
            {
                handler(this, e);
            }
        }

        protected virtual void OnModifiedChanged(EventArgs e)
        {
            EventHandler handler = (EventHandler)Events[ModifiedChangedEventKey];
            if (handler != null)
            {
                handler(this, e);
            }
        }

        protected virtual void OnReadOnlyChanged(EventArgs e)
        {
            EventHandler handler = (EventHandler)Events[ReadOnlyChangedEventKey];
            if (handler != null)
            {
                handler(this, e);
            }
        }

        /// <summary>
        /// Reports that the editor switched between inserting and overwriting.
        /// </summary>
        protected void ChangeEditStatus(bool isInsertMode)
        {
            OnEditStatusChanged(new EditStatusArgs());
        }

        /// <summary>
        /// Internal entry points that let other classes in the assembly raise these protected
        /// notifications.
        /// </summary>
        internal void RaiseEnabledChanged(EventArgs e)
        {
            OnEnabledChanged(e);
        }

        internal void RaiseHideSelectionChanged(EventArgs e)
        {
            OnHideSelectionChanged(e);
        }

        #endregion

        #region State

        public bool Enabled
        {
            get { return _uiScope == null || _uiScope.IsEnabled; }
        }

        public bool ReadOnly
        {
            get { return _uiScope != null && _uiScope.IsReadOnly; }
        }

        public bool HideSelection
        {
            get { return _uiScope != null && _uiScope.HideSelection; }
        }

        public virtual EditMode EditMode
        {
            get { return _editMode; }
            set { _editMode = value; }
        }

        /// <summary>
        /// True in the overwrite modes, where a typed character replaces the one after the caret.
        /// </summary>
        public bool OverWrite
        {
            get { return EditMode == EditMode.Overwrite || EditMode == EditMode.FixedOverwrite; }
        }

        public HighlightText HighlightText
        {
            get { return _highlightText; }
            set { _highlightText = value; }
        }

        /// <summary>
        /// Raises ModifiedChanged only on an actual change; setting the same value again raises
        /// nothing.
        /// </summary>
        public bool Modified
        {
            get { return _modified; }
            set
            {
                if (_modified != value)
                {
                    _modified = value;
                    OnModifiedChanged(EventArgs.Empty);
                }
            }
        }

        /// <summary>
        /// Whether typing the last character moves the focus to the next control.
        /// </summary>
        public bool ExitOnLastChar
        {
            get { return _exitOnLastChar; }
            set { _exitOnLastChar = value; }
        }

        /// <summary>
        /// Which arrow key leaves the control when the caret stands at that end.
        /// </summary>
        public ExitOnLeftRightKey ExitOnLeftRightKey
        {
            get { return _exitOnLeftRightKey; }
            set { _exitOnLeftRightKey = value; }
        }

        /// <summary>
        /// Set around a user action so the change it makes marks the editor Modified.
        /// </summary>
        internal bool NeedCheckModified
        {
            get { return _needCheckModified; }
            set { _needCheckModified = value; }
        }

        internal bool IsInIMEProcessing
        {
            get { return _isInIMEProcessing; }
            set { _isInIMEProcessing = value; }
        }

        /// <summary>
        /// Reports the stored flag by default; derived editors may override it to report their own
        /// IME state.
        /// </summary>
        internal virtual bool IsIMEProcessing
        {
            get { return _isInIMEProcessing; }
        }

        /// <summary>
        /// True while typed text is being processed.
        /// </summary>
        internal bool IsTyping
        {
            get { return _isTyping; }
            set { _isTyping = value; }
        }

        internal bool IsEditing
        {
            get { return _editingDepth > 0; }
        }

        /// <summary>
        /// True exactly when a TextChanging handler is registered in Events; the setter ignores its
        /// value, so the answer cannot be forced.
        /// </summary>
        public virtual bool NeedRaiseTextChangingEvent
        {
            get { return Events[TextChangingEventKey] != null; }
            set { }
        }

        internal InputContainer InputContainer
        {
            get { return _inputContainer; }
            set
            {
                // Assigning the same container again does nothing. The attached property is
                // cleared on the old container first, so command lookup no longer reaches this
                // editor through a container it has stopped using.
                if (_inputContainer != value)
                {
                    if (_inputContainer != null)
                    {
                        _inputContainer.ClearValue(InstanceProperty);
                    }
                    _inputContainer = value;
                    if (_inputContainer != null)
                    {
                        _inputContainer.SetValue(InstanceProperty, this);
                    }
                }
            }
        }

        #endregion

        #region Text and selection

        public abstract string Text { get; set; }

        public virtual int TextLength
        {
            // A null Text counts as length zero.
            get { return Text == null ? 0 : Text.Length; }
        }

        public abstract int SelectionStart { get; set; }

        public abstract int SelectionLength { get; set; }

        public virtual string SelectedText
        {
            get
            {
                // Clamps the selection to the text before cutting it out, so out-of-range values
                // never throw. For example, Text "abcde" with SelectionStart 3 and SelectionLength
                // 10 gives start 3 and length min(10, 5 - 3) = 2, so "de"; a start of 9 becomes 5
                // and yields the empty string.
                string text = Text ?? string.Empty;
                int start = Math.Min(Math.Max(0, SelectionStart), text.Length);
                int length = Math.Min(Math.Max(0, SelectionLength), text.Length - start);
                return text.Substring(start, length);
            }
            set
            {
                // Replacing the selection is not done at this level; Cut and Paste write through
                // this setter, so they depend on a derived editor overriding it.
                throw new NotSupportedException();
            }
        }

        public virtual bool CanUndo
        {
            // No undo history is kept here; Undo and ClearUndo below are empty as well.
            get { return false; }
        }

        public virtual void Select(int start, int length)
        {
            // Only negative values are refused; values past the end of the text go on to the
            // SelectionStart and SelectionLength setters, start first.
            if (start < 0)
            {
                throw new ArgumentOutOfRangeException("start");
            }
            if (length < 0)
            {
                throw new ArgumentOutOfRangeException("length");
            }
            SelectionStart = start;
            SelectionLength = length;
        }

        public virtual void SelectAll()
        {
            // Uses TextLength, so a null Text selects (0, 0).
            Select(0, TextLength);
        }

        public virtual void AppendText(string text)
        {
            // A null Text is treated as empty before appending.
            Text = (Text ?? string.Empty) + text;
        }

        public virtual void Clear()
        {
            Text = string.Empty;
        }

        public virtual void Undo()
        {
        }

        public virtual void ClearUndo()
        {
        }

        public virtual void Copy()
        {
            string text = SelectedText;
            // An empty selection leaves the clipboard as it was.
            if (!string.IsNullOrEmpty(text))
            {
                Clipboard.SetText(text);
            }
        }

        public virtual void Cut()
        {
            // A read-only editor neither copies nor changes text on Cut.
            if (ReadOnly)
            {
                return;
            }
            Copy();
            SelectedText = string.Empty;
        }

        public virtual void Paste()
        {
            // Nothing happens when the editor is read-only or the clipboard holds no text.
            if (ReadOnly || !Clipboard.ContainsText())
            {
                return;
            }
            SelectedText = Clipboard.GetText();
        }

        public virtual void ScrollToCaret()
        {
        }

        #endregion

        #region Input

        /// <summary>
        /// True when the element a command started on is this control or inside it.
        /// </summary>
        internal bool IsSourceInScope(object source)
        {
            DependencyObject element = source as DependencyObject;
            // Sources that are not dependency objects, and any source when no control is attached,
            // are never in scope.
            if (element == null || _uiScope == null)
            {
                return false;
            }
            if (element == _uiScope || element == _inputContainer)
            {
                return true;
            }
            // Walks up the visual tree, or the logical tree for elements outside it (content
            // elements, drop-down popups), until the control or the root is reached.
            while (element != null)
            {
                if (element == _uiScope)
                {
                    return true;
                }
                // Only Visual and Visual3D have visual parents; for other elements, and when the
                // visual parent is null, the logical parent is tried, and the loop ends once
                // neither exists.
                DependencyObject parent = (element is System.Windows.Media.Visual || element is System.Windows.Media.Media3D.Visual3D)
                    ? System.Windows.Media.VisualTreeHelper.GetParent(element)
                    : null;
                element = parent ?? LogicalTreeHelper.GetParent(element);
            }
            return false;
        }

        protected internal virtual void OnTextInput(TextCompositionEventArgs e)
        {
            // Input that is already handled or empty is left for other handlers and is not marked
            // handled.
            if (e.Handled || string.IsNullOrEmpty(e.Text))
            {
                return;
            }
            // The finally block restores IsTyping and the editing depth even when
            // ProcessTextInputCore throws; in that case the event is not marked handled.
            OnBeforeEditing();
            try
            {
                _isTyping = true;
                ProcessTextInputCore(e.Text);
            }
            finally
            {
                _isTyping = false;
                OnAfterEditing();
            }
            e.Handled = true;
        }

        /// <summary>
        /// Empty here; typed text takes effect only through an override.
        /// </summary>
        protected virtual void ProcessTextInputCore(string text)
        {
        }

        /// <summary>
        /// Called by the input container for typed text.
        /// </summary>
        internal void ProcessTextInput(string text)
        {
            // Unlike OnTextInput, this path also drops input when the editor is disabled or
            // read-only.
            if (string.IsNullOrEmpty(text) || !Enabled || ReadOnly)
            {
                return;
            }
            OnBeforeEditing();
            try
            {
                _isTyping = true;
                ProcessTextInputCore(text);
            }
            finally
            {
                _isTyping = false;
                OnAfterEditing();
            }
        }

        protected internal virtual void OnBeforeEditing()
        {
            _editingDepth++;
        }

        protected internal virtual void OnAfterEditing()
        {
            // The count never goes below zero; an extra OnAfterEditing leaves it at zero.
            if (_editingDepth > 0)
            {
                _editingDepth--;
            }
        }

        protected internal virtual void ProcessBackSpaceKey()
        {
        }

        protected internal virtual void ProcessDeleteKey()
        {
        }

        /// <summary>
        /// Insert toggles between inserting and overwriting.
        /// </summary>
        protected internal virtual void ProcessInsertKey()
        {
            // Only Insert and Overwrite toggle; FixedOverwrite and any other mode stay unchanged
            // and raise no status event.
            switch (EditMode)
            {
                case EditMode.Insert:
                    EditMode = EditMode.Overwrite;
                    break;
                case EditMode.Overwrite:
                    EditMode = EditMode.Insert;
                    break;
                default:
                    return;
            }
            ChangeEditStatus(!OverWrite);
        }

        protected internal virtual void ProcessTabKey()
        {
            // Tab always raises KeyExit with ExitKey.Tab, wherever the caret stands.
            OnKeyExit(new KeyExitEventArgs(ExitKey.Tab));
        }

        internal virtual void OnKeyboardFocusChanged(KeyboardFocusChangedEventArgs e)
        {
            // Gaining or losing focus only triggers a redraw of the selection.
            UpdateSelectionVisual();
        }

        /// <summary>
        /// Redraws the caret where the selection ends.
        /// </summary>
        internal virtual void UpdateCaretInternal()
        {
            // Both redraw methods invalidate the whole input container and do nothing until a
            // container is attached.
            if (_inputContainer != null)
            {
                _inputContainer.InvalidateVisual();
            }
        }

        internal virtual void UpdateSelectionVisual()
        {
            if (_inputContainer != null)
            {
                _inputContainer.InvalidateVisual();
            }
        }

        #endregion
    }
}
