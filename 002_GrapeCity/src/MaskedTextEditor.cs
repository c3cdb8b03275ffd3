/*
 * Implements the editing engine behind a character-box masked input control. The owner supplies a
 * collection of per-character boxes: some accept typed characters, others show fixed literal text.
 * This class keeps only the typed characters in `_value` and builds the displayed text by walking
 * the boxes. Static methods register, per control type, routed command and mouse handlers; these
 * and the key, text-composition and mouse handlers turn input into small action objects. Those
 * actions move the anchor and caret gap indices, or call CaretDirection, which raises a
 * cancellable TextChanging from a trial replace, commits the splice, records undo, raises changed
 * events and repositions the caret. Positions are converted between caret gaps, box indices and
 * value indices by CaretMoveAction.ToValuePosition and ToCaretPosition, with int.MinValue and
 * int.MaxValue meaning before the start and past the end, and most calculations branch on the
 * input direction.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Security;
using System.Text;
using System.Windows;
using System.Windows.Input;
using GrapeCity.Windows.Views;
using GrapeCity.Windows.Views.Documents;
using GrapeCity.Wpf.SpreadSheet.CellType.Editors;

internal class MaskedTextEditor : TextEditorBase
{
    /// <summary>
    /// Any value other than '\0' makes IsEditingLocked return true, which blocks cut, copy and
    /// applying the recommended value.
    /// </summary>
    private char _placeholderChar;
    /// <summary>
    /// Sentinel returned by GetEditableOffset for a box that shows literal text. It is one above
    /// int.MinValue, so it cannot be mistaken for the before-start or past-end markers that the
    /// same method returns.
    /// </summary>
    private const int NonEditableIndex = -2147483647;
    /// <summary>
    /// Number of boxes whose SupportsTextInput is true, recounted by RefreshState.
    /// ReplaceValueRange uses it as the capacity of `_value`.
    /// </summary>
    private int _editableLength;
    /// <summary>
    /// Caret gap where the selection began, in the range 0..CharBoxes.Count (gap i lies just before
    /// box i). It may be greater than `_caretIndex` when the selection was made backwards.
    /// </summary>
    private int _anchorIndex;
    /// <summary>
    /// Caret gap where the selection ends and where the caret is drawn; equal to `_anchorIndex`
    /// when nothing is selected.
    /// </summary>
    private int _caretIndex;
    /// <summary>
    /// Text captured before a change. While TextChanging handlers run, the Text getter returns it,
    /// so handlers see the old text. RefreshState compares it with the new text to decide whether
    /// TextChanged is due.
    /// </summary>
    private string _textSnapshot;
    /// <summary>
    /// When true, IsEditingLocked reports the editor as locked.
    /// </summary>
    private bool _suspendEditing;
    /// <summary>
    /// True only while OnTextChanging is inside base.OnTextChanging. It makes Text return the
    /// snapshot and makes ShouldRaiseTextChanging false, so an edit made by a handler does not
    /// raise TextChanging again.
    /// </summary>
    private bool _isRaisingTextChanging;
    private bool _needRaiseTextChanging;
    /// <summary>
    /// Set by OnBeforeEditing after HighlightText selects everything, so the drag that follows the
    /// activating click does not replace that selection. Cleared on mouse up and on lost capture.
    /// </summary>
    private bool _ignoreMouseDrag;
    private bool _raiseTextEvents;
    /// <summary>
    /// While true, NotifySelectionChanged only records that a change is pending, so Select can move
    /// both ends and raise SelectionChanged once.
    /// </summary>
    private bool _selectionBatching;
    private bool _selectionChangedPending;
    /// <summary>
    /// When true, empty recommended-value boxes may show characters taken from RawText (see
    /// GetRawCharAt), and the recommended-value command can run.
    /// </summary>
    private bool _showFormattedContent;
    /// <summary>
    /// Horizontal scroll offset computed by ScrollToCaret; X is kept non-negative and the presenter
    /// is re-arranged after each change.
    /// </summary>
    private Rect _viewportOffset;
    private Undo _undo;
    private EditMode _editMode;
    private GcCharMask _owner;
    private MaskFormatter _formatter;
    private CharMaskInputDirection _inputDirection;
    private static RoutedUICommand _tabNavigationCommand;
    private bool _isMouseDown;
    private bool _selectAllOnDrag;
    private bool _isMouseOutside;
    /// <summary>
    /// Remembers whether keyboard focus moved into the control's drop-down, so the selection
    /// highlight stays visible while focus is there.
    /// </summary>
    private bool _focusInDropDown;
    /// <summary>
    /// Text offered as a recommended value; never null because SetRawText replaces null with an
    /// empty string.
    /// </summary>
    private string _rawText = string.Empty;
    /// <summary>
    /// Only the typed characters, without literals. ReplaceValueRange and RefreshState keep its
    /// length at or below EditableLength.
    /// </summary>
    private string _value = string.Empty;
    /// <summary>
    /// Starts in insert mode; the EditMode setter and ToggleInsertAction change it.
    /// </summary>
    private bool _insertMode = true;
    /// <summary>
    /// When false, RaiseTextChanged and RaiseValueChanged stop pushing Text and Value back to the
    /// owner control.
    /// </summary>
    private bool _syncWithOwner = true;
    /// <summary>
    /// When false, the editor reports IME processing, so HandleKeyDown ignores keys, and most
    /// command handlers skip their work.
    /// </summary>
    private bool _acceptsInput = true;
    private Point _lastMousePosition = new Point(0.0, 0.0);

    /// <summary>
    /// Types that already have class handlers from RegisterEditorCommands. The list is shared by
    /// all instances and guarded by locking the list itself.
    /// </summary>
    private static List<Type> _registeredTypes = new List<Type>();

    /// <summary>
    /// Most members read the owner's CharBoxes and CharBoxPresenter, so the owner must provide them
    /// before the editor is used.
    /// </summary>
    public MaskedTextEditor(GcCharMask owner)
        : base(owner)
    {
        this._owner = owner;
    }

    #region static

    /// <summary>
    /// Removes every occurrence of each listed character, one character at a time; for example
    /// "a\r\nb" with CR, LF and tab gives "ab". A null input comes back as an empty string from the
    /// single-character overload.
    /// </summary>
    internal static string RemoveChars(string str, char[] removeChars)
    {
        foreach (char removeChar in removeChars)
        {
            str = RemoveChars(str, removeChar);
        }
        return str;
    }

    /// <summary>
    /// Removes the first occurrence and recurses on the shorter string, so the recursion depth
    /// equals the number of occurrences of the character.
    /// </summary>
    static string RemoveChars(string str, char removeChar)
    {
        if (str == null)
            return string.Empty;
        if (str.IndexOf(removeChar) != -1)
        {
            return RemoveChars(str.Remove(str.IndexOf(removeChar), 1), removeChar);
        }
        return str;
    }

    /// <summary>
    /// Attaches command, key-gesture and mouse class handlers to a control type, once per type
    /// hierarchy. If the type or one of its base types is already registered, it returns, because
    /// class handlers on a base type also run for derived types. If a type derived from this one is
    /// already registered, it throws, since registering the base as well would give the derived
    /// type a second set of handlers.
    /// </summary>
    [SecurityCritical, SecuritySafeCritical]
    public static void RegisterEditorCommands(Type type)
    {
        // The check and the add happen under the lock so two threads cannot register the same
        // type; the handler registration itself runs after the lock is released.
        lock (_registeredTypes)
        {
            for (int i = 0; i < _registeredTypes.Count; ++i)
            {
                if (_registeredTypes[i].IsAssignableFrom(type))
                {
                    return;
                }
                else if (type.IsAssignableFrom(_registeredTypes[i]))
                {
                    throw new InvalidOperationException(SR.GetString("CanNotRegisterCommandHandler", (object)_registeredTypes[i].Name, (object)type.Name));
                }
            }
            _registeredTypes.Add(type);
        }
        // The select-all key gesture and its display string are read from resources rather than
        // fixed in code.
        CommandHelper.RegisterClassHandler(type, ApplicationCommands.SelectAll, new ExecutedRoutedEventHandler(ExecuteSelectAll), new CanExecuteRoutedEventHandler(CanExecuteSelectAll),
            CommandHelper.ParseKeyGesture(SR.GetString("KeySelectAll"), SR.GetString("KeySelectAllDisplayString")));
        // Backspace and Delete share ExecuteDeleteKey, which picks BackspaceAction or DeleteAction
        // by checking which command arrived.
        CommandHelper.RegisterClassHandler(type, System.Windows.Documents.EditingCommands.Backspace, Key.Back, new ExecutedRoutedEventHandler(ExecuteDeleteKey), new CanExecuteRoutedEventHandler(CanExecuteEditing));
        CommandHelper.RegisterClassHandler(type, System.Windows.Documents.EditingCommands.Delete, Key.Delete, new ExecutedRoutedEventHandler(ExecuteDeleteKey), new CanExecuteRoutedEventHandler(CanExecuteEditing));
        // F2 with no modifiers clears the whole value through ClearAction.
        CommandHelper.RegisterClassHandler(type, GcCharMask.ClearValueCommand, Key.F2, ModifierKeys.None, new ExecutedRoutedEventHandler(ExecuteClear), new CanExecuteRoutedEventHandler(CanExecuteEditing));
        CommandHelper.RegisterClassHandler(type, System.Windows.Documents.EditingCommands.ToggleInsert, Key.Insert, new ExecutedRoutedEventHandler(ExecuteToggleInsert), new CanExecuteRoutedEventHandler(CanExecuteEditing));
        // Copy, cut and paste get command bindings without CanExecute handlers.
        CommandManager.RegisterClassCommandBinding(type, new CommandBinding(ApplicationCommands.Copy, new ExecutedRoutedEventHandler(ExecuteCopy)));
        CommandManager.RegisterClassCommandBinding(type, new CommandBinding(ApplicationCommands.Cut, new ExecutedRoutedEventHandler(ExecuteCut)));
        CommandManager.RegisterClassCommandBinding(type, new CommandBinding(ApplicationCommands.Paste, new ExecutedRoutedEventHandler(ExecutePaste)));
        CommandHelper.RegisterClassHandler(type, GcTextBox.ApplyRecommendedValueCommand, new ExecutedRoutedEventHandler(ExecuteRecommendedValue), new CanExecuteRoutedEventHandler(CanExecuteRecommendedValue));
        // Tab and Shift+Tab share one handler; ProcessTabKey reads Keyboard.Modifiers to tell them
        // apart.
        CommandHelper.RegisterClassHandler(type, TabNavigationCommand, new ExecutedRoutedEventHandler(ExecuteTabNavigation),
            new KeyGesture(Key.Tab), new KeyGesture(Key.Tab, ModifierKeys.Shift));
        // Ctrl+Enter applies the recommended value through the same handlers as
        // GcTextBox.ApplyRecommendedValueCommand.
        CommandHelper.RegisterClassHandler(type, GcCharMask.ApplyRecommendedValueShortcutCommand, new ExecutedRoutedEventHandler(ExecuteRecommendedValue), new CanExecuteRoutedEventHandler(CanExecuteRecommendedValue),
            CommandHelper.CreateKeyGesture(Key.Enter, ModifierKeys.Control));
        CommandHelper.RegisterClassHandler(type, ControlNavigationCommands.NextControl, new ExecutedRoutedEventHandler(ExecuteNextControl), new CanExecuteRoutedEventHandler(CanExecuteControlNavigation));
        CommandHelper.RegisterClassHandler(type, ControlNavigationCommands.PreviousControl, new ExecutedRoutedEventHandler(ExecutePreviousControl), new CanExecuteRoutedEventHandler(CanExecuteControlNavigation));
        MouseBindingHelper.RegisterMouseHandlers(type, true);
    }

    /// <summary>
    /// Binds only the clipboard commands. Unlike RegisterEditorCommands it keeps no record of
    /// registered types.
    /// </summary>
    public static void RegisterClipboardBindings(Type type)
    {
        CommandManager.RegisterClassCommandBinding(type, new CommandBinding(ApplicationCommands.Copy, new ExecutedRoutedEventHandler(ExecuteCopy)));
        CommandManager.RegisterClassCommandBinding(type, new CommandBinding(ApplicationCommands.Cut, new ExecutedRoutedEventHandler(ExecuteCut)));
        CommandManager.RegisterClassCommandBinding(type, new CommandBinding(ApplicationCommands.Paste, new ExecutedRoutedEventHandler(ExecutePaste)));
    }

    /// <summary>
    /// The command is created by CommandHelper.EnsureCommand on first read and cached in the static
    /// field afterwards.
    /// </summary>
    internal static RoutedUICommand TabNavigationCommand
    {
        get
        {
            if (_tabNavigationCommand == null)
            {
                return CommandHelper.EnsureCommand(ref _tabNavigationCommand, "TabNavigationCommand", "TabNavigationCommand", typeof(MaskedTextEditor));
            }
            return _tabNavigationCommand;
        }
    }

    /// <summary>
    /// The editor is found through the value of TextEditorBase.InstanceProperty set locally on the
    /// element. Null is returned when there is no element, no value, or the value is another editor
    /// type.
    /// </summary>
    static MaskedTextEditor GetEditorFromElement(FrameworkElement fe)
    {
        if (fe != null)
        {
            return fe.ReadLocalValue(TextEditorBase.InstanceProperty) as MaskedTextEditor;
        }
        return null;
    }

    /// <summary>
    /// Marks the command handled before checking which command it is, so any command routed here
    /// stops at this editor once the checks pass.
    /// </summary>
    internal static void ExecuteSelectAll(object sender, ExecutedRoutedEventArgs e)
    {
        MaskedTextEditor editor = GetEditorFromElement(sender as FrameworkElement);
        if (editor != null && editor.Enabled && editor.AcceptsInput && editor.IsSourceInScope(e.Source))
        {
            e.Handled = true;
            if (e.Command == ApplicationCommands.SelectAll)
            {
                editor.SelectAll();
            }
        }
    }

    /// <summary>
    /// Moves focus out through ProcessTabKey but leaves the event unhandled.
    /// </summary>
    internal static void ExecuteTabNavigation(object sender, ExecutedRoutedEventArgs e)
    {
        MaskedTextEditor editor = GetEditorFromElement(sender as FrameworkElement);
        if (editor != null && editor.Enabled && editor.AcceptsInput)
        {
            editor.ProcessTabKey();
        }
    }

    /// <summary>
    /// CanExecute is set only when the editor is enabled and accepts input; otherwise the event is
    /// left untouched for other handlers.
    /// </summary>
    internal static void CanExecuteSelectAll(object sender, CanExecuteRoutedEventArgs e)
    {
        MaskedTextEditor editor = GetEditorFromElement(sender as FrameworkElement);
        if (editor != null && editor.Enabled && editor.AcceptsInput)
        {
            e.CanExecute = true;
            e.Handled = true;
        }
    }

    /// <summary>
    /// Shared by backspace, delete, clear and insert toggling. Read-only editors report nothing
    /// here, so those commands fall through to other handlers.
    /// </summary>
    internal static void CanExecuteEditing(object sender, CanExecuteRoutedEventArgs e)
    {
        MaskedTextEditor editor = GetEditorFromElement(sender as FrameworkElement);
        if (editor != null && editor.Enabled && !editor.ReadOnly && editor.AcceptsInput)
        {
            e.CanExecute = true;
            e.Handled = true;
        }
    }

    /// <summary>
    /// Builds the action with no modifiers, whereas HandleKeyDown passes the real modifiers, so
    /// Ctrl and Shift variants come only from the key path.
    /// </summary>
    internal static void ExecuteDeleteKey(object sender, ExecutedRoutedEventArgs e)
    {
        MaskedTextEditor editor = GetEditorFromElement(sender as FrameworkElement);
        if (editor != null && editor.Enabled && !editor.ReadOnly && editor.AcceptsInput && editor.IsSourceInScope(e.Source))
        {
            e.Handled = true;
            if (e.Command == System.Windows.Documents.EditingCommands.Backspace)
            {
                BackspaceAction backspace = new BackspaceAction(ModifierKeys.None);
                backspace.Execute(editor);
                return;
            }
            if (e.Command == System.Windows.Documents.EditingCommands.Delete)
            {
                DeleteAction delete = new DeleteAction(ModifierKeys.None);
                delete.Execute(editor);
            }
        }
    }

    /// <summary>
    /// ProcessInsertKey ignores the toggle when modifiers are held or the edit mode is fixed, but
    /// the command is still marked handled.
    /// </summary>
    internal static void ExecuteToggleInsert(object sender, ExecutedRoutedEventArgs e)
    {
        MaskedTextEditor editor = GetEditorFromElement(sender as FrameworkElement);
        if (editor != null && editor.Enabled && !editor.ReadOnly && editor.AcceptsInput)
        {
            editor.ProcessInsertKey();
            e.Handled = true;
        }
    }

    /// <summary>
    /// Clearing goes through ClearAction, which does not set Modified.
    /// </summary>
    internal static void ExecuteClear(object sender, ExecutedRoutedEventArgs e)
    {
        MaskedTextEditor editor = GetEditorFromElement(sender as FrameworkElement);
        if (editor != null && editor.Enabled && !editor.ReadOnly && editor.IsSourceInScope(e.Source) && editor.AcceptsInput)
        {
            editor.Clear();
            e.Handled = true;
        }
    }

    /// <summary>
    /// Requires ShowFormattedContent; ExecuteRecommendedValue applies the value only if
    /// CanApplyRecommendedValue also allows it.
    /// </summary>
    internal static void CanExecuteRecommendedValue(object sender, CanExecuteRoutedEventArgs e)
    {
        MaskedTextEditor editor = GetEditorFromElement(sender as FrameworkElement);
        if (editor != null && editor.Enabled && !editor.ReadOnly && editor.AcceptsInput && editor.ShowFormattedContent)
        {
            e.CanExecute = true;
            e.Handled = true;
        }
    }

    internal static void ExecuteRecommendedValue(object sender, ExecutedRoutedEventArgs e)
    {
        MaskedTextEditor editor = GetEditorFromElement(sender as FrameworkElement);
        if (editor != null && editor.Enabled && !editor.ReadOnly && editor.AcceptsInput)
        {
            editor.ApplyRecommendedValue();
            e.Handled = true;
        }
    }

    /// <summary>
    /// Unlike the other CanExecute handlers, this one sets CanExecute explicitly, to false, when no
    /// editor is attached.
    /// </summary>
    static void CanExecuteControlNavigation(object sender, CanExecuteRoutedEventArgs e)
    {
        MaskedTextEditor editor = GetEditorFromElement(sender as FrameworkElement);
        if (editor != null)
        {
            e.CanExecute = editor.Enabled;
            return;
        }
        e.CanExecute = false;
    }

    /// <summary>
    /// Raises KeyExit for the next control and leaves the command unhandled.
    /// </summary>
    static void ExecuteNextControl(object sender, ExecutedRoutedEventArgs e)
    {
        MaskedTextEditor editor = GetEditorFromElement(sender as FrameworkElement);
        if (editor != null)
        {
            editor.OnKeyExit(new KeyExitEventArgs(ExitKey.NextControl));
        }
    }

    static void ExecutePreviousControl(object sender, ExecutedRoutedEventArgs e)
    {
        MaskedTextEditor editor = GetEditorFromElement(sender as FrameworkElement);
        if (editor != null)
        {
            editor.OnKeyExit(new KeyExitEventArgs(ExitKey.PreviousControl));
        }
    }

    /// <summary>
    /// Any exception thrown by Cut is swallowed and the command is still marked handled. Cut is
    /// refused for read-only editors, while copy is not.
    /// </summary>
    internal static void ExecuteCut(object sender, ExecutedRoutedEventArgs e)
    {
        MaskedTextEditor editor = GetEditorFromElement(sender as FrameworkElement);
        if (editor != null && editor.Enabled && !editor.ReadOnly && editor.IsSourceInScope(e.Source))
        {
            try
            {
                editor.Cut();
            }
            catch
            {
            }
            e.Handled = true;
        }
    }

    /// <summary>
    /// Any exception thrown by Paste is swallowed and the command is still marked handled.
    /// </summary>
    internal static void ExecutePaste(object sender, ExecutedRoutedEventArgs e)
    {
        MaskedTextEditor editor = GetEditorFromElement(sender as FrameworkElement);
        if (editor != null && editor.Enabled && !editor.ReadOnly && editor.IsSourceInScope(e.Source))
        {
            try
            {
                editor.Paste();
            }
            catch
            {
            }
            e.Handled = true;
        }
    }

    /// <summary>
    /// Copy needs only an enabled editor and a source in scope; read-only and AcceptsInput are not
    /// checked.
    /// </summary>
    internal static void ExecuteCopy(object sender, ExecutedRoutedEventArgs e)
    {
        MaskedTextEditor editor = GetEditorFromElement(sender as FrameworkElement);
        if (editor != null && editor.Enabled && editor.IsSourceInScope(e.Source))
        {
            try
            {
                editor.Copy();
            }
            catch
            {
            }
            e.Handled = true;
        }
    }

    #endregion

    #region Properties

    /// <summary>
    /// Stored on the formatter. On change, the char boxes are re-synchronised so their conversion
    /// follows the new setting.
    /// </summary>
    public bool AutoConvert
    {
        get
        {
            return this.Formatter.AutoConvert;
        }

        set
        {
            if (this.AutoConvert != value)
            {
                this.Formatter.AutoConvert = value;
                if (this._owner.CharBoxPresenter != null)
                {
                    this._owner.CharBoxPresenter.SyncCharBox();
                }
            }
        }
    }

    public bool SuspendEditing
    {
        get
        {
            return this._suspendEditing;
        }

        set
        {
            if (this._suspendEditing != value)
            {
                this._suspendEditing = value;
            }
        }
    }

    /// <summary>
    /// Set to false when the owner must not be told about text and value changes, for example while
    /// it is pushing its own values in.
    /// </summary>
    internal bool SyncWithOwner
    {
        get
        {
            return this._syncWithOwner;
        }

        set
        {
            this._syncWithOwner = value;
        }
    }

    /// <summary>
    /// Gates the TextChanging, TextChanged and ValueChanged notifications raised by this editor.
    /// </summary>
    internal bool RaiseTextEvents
    {
        get
        {
            return this._raiseTextEvents;
        }

        set
        {
            this._raiseTextEvents = value;
        }
    }

    /// <summary>
    /// Gets a value indicating whether an Undo operation can be performed.
    /// </summary>
    public override bool CanUndo
    {
        get
        {
            return (_undo != null && _undo.CanUndo);
        }
    }

    /// <summary>
    /// Validates that the value is a defined member of the enum, then maps FixedInsert and Insert
    /// to insert mode and every other mode to overwrite.
    /// </summary>
    public override EditMode EditMode
    {
        get
        {
            return this._editMode;
        }

        set
        {
            if (!Enum.IsDefined(typeof(EditMode), value))
                throw new InvalidEnumArgumentException("value", (int)value, typeof(EditMode));

            if (this._editMode != value)
            {
                this._editMode = value;
                bool old = this.InsertMode;
                if (this._editMode == EditMode.FixedInsert || this._editMode == EditMode.Insert)
                {
                    this.InsertMode = true;
                }
                else
                {
                    this.InsertMode = false;
                }
                // The edit status and the boxes are notified only when insert mode actually flips;
                // for example, Insert to FixedInsert changes the mode but notifies nothing.
                if (old != this.InsertMode)
                {
                    ChangeEditStatus(!OverWrite);
                    foreach (CellEditorBase cb in this.CharBoxes)
                        cb.OnEditModeChanged();
                }
            }
        }
    }

    public ClipContent ClipContent
    {
        get
        {
            return this._owner.ClipContent;
        }
    }

    public Rect ViewportOffset
    {
        get
        {
            return this._viewportOffset;
        }

        set
        {
            this._viewportOffset = value;
        }
    }

    /// <summary>
    /// Switching direction re-lays the same value into the boxes, because right-to-left fills them
    /// from the end. If the displayed text differs, TextChanging is raised, but its Cancel flag is
    /// not read, and TextChanged follows.
    /// </summary>
    public CharMaskInputDirection InputDirection
    {
        get
        {
            return this._inputDirection;
        }
        set
        {
            if (this._inputDirection != value)
            {
                string oldText = this.Text;
                // The snapshot is taken before the direction changes, because the Text getter
                // returns it while TextChanging handlers run.
                this._textSnapshot = this.Text;
                this._inputDirection = value;
                string newText = GetDisplayedText(0, this.CharBoxes.Count);
                if (newText != oldText)
                {
                    OnTextChanging(new TextChangingEventArgs(false, newText));
                    this.RaiseTextChanged(EventArgs.Empty);
                }
                RaisePropertyChanged(new PropertyChangedEventArgs("InputDirection"));
            }
        }
    }

    public char PlaceholderChar
    {
        get
        {
            return this._placeholderChar;
        }
        set
        {
            if (value != this._placeholderChar)
            {
                this._placeholderChar = value;
            }
        }
    }

    /// <summary>
    /// Changing the format clears undo, because the recorded positions refer to the old value. The
    /// current value is then re-filtered through the formatter, and the boxes are re-synchronised.
    /// </summary>
    public string Format
    {
        get
        {
            return this.Formatter.Format;
        }
        set
        {
            if (Format != value)
            {
                ClearUndo();
                this.Formatter.Format = value;

                string str = this._value;
                string newStr = string.Empty;

                int i2 = 0;

                for (int i = 0; i < str.Length; i++)
                {
                    char ch = str[i];

                    i2 = i;
                    // Check starts at index i2, advances i2 past the characters it consumed, and
                    // returns the accepted text, or empty to drop the character.
                    string checkstr = this.Formatter.Check(str, ref i2);
                    if (checkstr != null && checkstr.Length != 0)
                    {
                        newStr += checkstr;
                        // Moves i to i2 - 1 so that the loop's i++ lands exactly on i2; when Check
                        // returns nothing, i simply advances by one. For example, if Check rejects
                        // the middle character of "a1b", newStr becomes "ab".
                        i = i2 - 1;
                    }
                }
                if (str.Length != newStr.Length || !str.Equals(newStr))
                {
                    // Cancellation is not honoured here (honorCancel false). The Format property
                    // change is announced only when the value was really replaced, and
                    // RaisePropertyChanged then treats it like a text change.
                    if (SetValue(newStr, false, false))
                    {
                        RaisePropertyChanged(new PropertyChangedEventArgs("Format"));
                    }
                }
                if (this._owner.CharBoxPresenter != null)
                {
                    this._owner.CharBoxPresenter.SyncCharBox();
                }
            }
        }
    }

    /// <summary>
    /// Returns the text as displayed, literals included, except while TextChanging is being raised,
    /// when the pre-change snapshot is returned.
    /// </summary>
    public override string Text
    {
        get
        {
            if (this._isRaisingTextChanging)
            {
                return this._textSnapshot;
            }
            return this.GetDisplayedText(0, this.CharBoxes.Count);
        }

        set
        {
            bool update_text = false;
            string oldStr = this.Text;
            // Null or empty clears the value. TextChanging is raised only if there was text
            // before, and a cancel pushes the old text back to the owner and stops.
            if (string.IsNullOrEmpty(value))
            {
                if (!string.IsNullOrEmpty(oldStr) && this.ShouldRaiseTextChanging)
                {
                    TextChangingEventArgs e = new TextChangingEventArgs(false, string.Empty);
                    OnTextChanging(e);
                    if (e.Cancel)
                    {
                        this._owner.UpdateText(oldStr);
                        return;
                    }
                }
                this._value = string.Empty;
                update_text = true;
            }
            else
            {
                string editString = string.Empty;
                // Carriage returns, line feeds and tabs can never be typed into a box, so they are
                // stripped first.
                editString = RemoveChars(value, new char[] { '\r', '\n', '\t' });
                string newEditStr = editString;

                if (this.Formatter.Format == null || this.Formatter.Format.Length == 0)
                {
                    newEditStr = editString;
                }
                else
                {
                    newEditStr = this.ApplyFormat(editString);
                }
                // The formatted string is compared with the displayed text, literals included.
                // Equal means there is nothing to insert.
                if (newEditStr != Text)
                {
                    if (this.ShouldRaiseTextChanging)
                    {
                        string newText;
                        // A trial insertion computes the text that would result without changing
                        // `_value`, so handlers get the real future text before anything is
                        // committed.
                        bool replace_ok = TryInsertText(0, this.CharBoxes.Count, editString, out newText);
                        if (replace_ok && newText != oldStr)
                        {
                            TextChangingEventArgs e = new TextChangingEventArgs(false, newText);
                            OnTextChanging(e);
                            if (e.Cancel)
                            {
                                this._owner.UpdateText(oldStr);
                                return;
                            }
                        }
                    }
                    // The incoming string is treated as display text spread across every box, so
                    // any literals it contains must match the literal boxes.
                    update_text = InsertValidatedText(0, this.CharBoxes.Count, editString);
                }
                else
                {
                    // The formatted result already equals the current text but the raw input
                    // differed, so the owner is given the normalized text instead.
                    if (editString != Text)
                    {
                        this._owner.UpdateText(Text);
                    }
                    return;
                }
            }

            // The owner is updated unless its text is null and the editor's text is empty, which
            // both mean no text.
            if (this._owner.Text != Text)
            {
                if (this._owner.Text != null || Text != string.Empty)
                {
                    this._owner.UpdateText(Text);
                }
            }

            // Text is announced only when the insertion succeeded and the visible text really
            // changed.
            if (update_text && oldStr != Text)
            {
                RaisePropertyChanged(new PropertyChangedEventArgs("Text"));
            }
        }
    }

    /// <summary>
    /// The getter returns the whole of `_value` through GetValueSubstring. The setter formats,
    /// strips line breaks and raises a cancellable TextChanging through SetValue.
    /// </summary>
    public string Value
    {
        get
        {
            return GetValueSubstring(0, this.ValueLength);
        }
        set
        {
            if (SetValue(value, true, false))
            {
                RaisePropertyChanged(new PropertyChangedEventArgs("Value"));
                return;
            }
            // When SetValue refused the change, or the value was stored in a different form, the
            // owner is resynchronised with the value actually held.
            if (value != Value)
            {
                this._owner.UpdateValue(Value);
            }
        }
    }

    /// <summary>
    /// True when every input box holds a character.
    /// </summary>
    public bool IsFull
    {
        get { return this.ValueLength >= this.EditableLength; }
    }

    public int ValueLength
    {
        get { return this._value.Length; }
    }

    public override bool NeedRaiseTextChangingEvent
    {
        get
        {
            return this._needRaiseTextChanging;
        }
        set
        {
            this._needRaiseTextChanging = value;
        }
    }

    public override int TextLength
    {
        get
        {
            if (!string.IsNullOrEmpty(this.Text))
            {
                return this.Text.Length;
            }
            return 0;
        }
    }

    /// <summary>
    /// The getter returns the character offset in Text where the selection starts, literals
    /// included. The setter maps such an offset back to a box gap.
    /// </summary>
    public override int SelectionStart
    {
        get
        {
            return GetValueSelectionStart();
        }
        set
        {
            // Negative offsets throw; offsets past the end are clamped by SetSelectionStartIndex.
            if (value < 0)
                throw new ArgumentOutOfRangeException("SelectionStart", SR.GetString("ArgumentOutOfRangeException.InvalidLowBoundArgument", "SelectionStart", value.ToString(), 0));
            SetSelectionStartIndex(value);
        }
    }

    public int CaretIndex
    {
        get
        {
            return this._caretIndex;
        }
    }

    /// <summary>
    /// The getter is the length of the displayed text between anchor and caret, literals included.
    /// The setter re-anchors the selection at its current start and then extends it by the given
    /// number of text characters.
    /// </summary>
    public override int SelectionLength
    {
        get
        {
            return GetDisplayedText(this.AnchorIndex, this.CaretIndex).Length;
        }
        set
        {
            if (value < 0)
                throw new ArgumentOutOfRangeException("SelectionLength", SR.GetString("ArgumentOutOfRangeException.InvalidLowBoundArgument", "SelectionLength", value.ToString(), 0));

            int selectStart = this.GetValueSelectionStart();
            this.SetSelectionStartIndex(selectStart);
            this.SetSelectionEndIndex(selectStart + value);
        }
    }

    /// <summary>
    /// With ClipContent.IncludeLiterals the displayed text of the range is returned. Otherwise both
    /// ends are mapped to value positions and only typed characters are returned, taking the
    /// left-side box for right-to-left input.
    /// </summary>
    public override string SelectedText
    {
        get
        {
            if (this.ClipContent == ClipContent.IncludeLiterals)
            {
                return GetDisplayedText(this.AnchorIndex, this.CaretIndex);
            }

            int start = CaretMoveAction.ToValuePosition(this, this.AnchorIndex, (this.InputDirection == CharMaskInputDirection.RightToLeft ? CharMaskKind.Left : CharMaskKind.Right));
            int end = CaretMoveAction.ToValuePosition(this, this.CaretIndex, (this.InputDirection == CharMaskInputDirection.RightToLeft ? CharMaskKind.Left : CharMaskKind.Right));
            return GetValueSubstring(start, end);
        }
        // While the owner is syncing, the text is also parked on the owner as PendingSelectedText.
        // The text is stripped and formatted, and it replaces the selection through CaretDirection
        // unless it already equals the selected value.
        set
        {
            string str = string.Empty;
            if (this._owner.IsSyncing)
            {
                this._owner.PendingSelectedText = value;
            }
            str = RemoveChars(value, new char[] { '\r', '\n', '\t' });
            if (this.Formatter.Format != null && this.Formatter.Format.Length != 0 && value != null)
            {
                // Formatting is skipped only when the incoming string equals the whole Text and
                // has the same length as the whole value.
                if (this.ValueLength != value.Length || Text != value)
                {
                    str = this.ApplyFormat(str);
                }
            }
            if (this.SelectedValue != str)
            {
                CaretDirection command = new CaretDirection(this.AnchorIndex, this.CaretIndex, str);
                command.Execute(this);
            }
        }
    }

    /// <summary>
    /// Same extraction as the SelectedText getter. The setter differs only in not parking text on a
    /// syncing owner.
    /// </summary>
    public string SelectedValue
    {
        get
        {
            if (this.ClipContent == ClipContent.IncludeLiterals)
            {
                return GetDisplayedText(this.AnchorIndex, this.CaretIndex);
            }

            int start = CaretMoveAction.ToValuePosition(this, this.AnchorIndex, (this.InputDirection == CharMaskInputDirection.RightToLeft ? CharMaskKind.Left : CharMaskKind.Right));
            int end = CaretMoveAction.ToValuePosition(this, this.CaretIndex, (this.InputDirection == CharMaskInputDirection.RightToLeft ? CharMaskKind.Left : CharMaskKind.Right));
            return GetValueSubstring(start, end);
        }
        set
        {
            string str = string.Empty;
            str = RemoveChars(value, new char[] { '\r', '\n', '\t' });
            if (this.Formatter.Format != null && this.Formatter.Format.Length != 0 && value != null)
            {
                if (this.ValueLength != value.Length || Text != value)
                {
                    str = this.ApplyFormat(str);
                }
            }
            if (this.SelectedValue != str)
            {
                CaretDirection command = new CaretDirection(this.AnchorIndex, this.CaretIndex, str);
                command.Execute(this);
            }
        }
    }

    /// <summary>
    /// A change refreshes every recommended-value box, so suggested characters appear or disappear.
    /// </summary>
    public bool ShowFormattedContent
    {
        get
        {
            return this._showFormattedContent;
        }
        set
        {
            if (this._showFormattedContent != value)
            {
                this._showFormattedContent = value;
                this.UpdateCharBoxContents();
            }
        }
    }

    public string RawText
    {
        get
        {
            return this._rawText;
        }
        // Box contents are refreshed only when recommended content is being shown.
        set
        {
            SetRawText(value);
            if (this.ShowFormattedContent)
                this.UpdateCharBoxContents();
        }
    }

    internal int EditableLength
    {
        get { return this._editableLength; }
    }

    /// <summary>
    /// True only when TextChanging is wanted and is not already being raised, which stops the event
    /// from being raised again inside its own handlers.
    /// </summary>
    internal bool ShouldRaiseTextChanging
    {
        get
        {
            return (this._needRaiseTextChanging && !this._isRaisingTextChanging);
        }
    }

    internal bool AcceptsInput
    {
        get
        {
            return this._acceptsInput;
        }
        set
        {
            this._acceptsInput = value;
        }
    }

    /// <summary>
    /// Reporting IME processing while input is not accepted makes HandleKeyDown return before
    /// handling any key.
    /// </summary>
    internal override bool IsIMEProcessing
    {
        get
        {
            return !this.AcceptsInput;
        }
    }

    int AnchorIndex
    {
        get
        {
            return this._anchorIndex;
        }
    }

    /// <summary>
    /// Raises the InsertMode property notification. Actions that switch the mode only for a moment
    /// use SetInsertEnabled, which skips it.
    /// </summary>
    internal bool InsertMode
    {
        get
        {
            return this._insertMode;
        }
        set
        {
            if (this._insertMode != value)
            {
                this._insertMode = value;
                RaisePropertyChanged(new PropertyChangedEventArgs("InsertMode"));
            }
        }
    }

    private bool HighlightText
    {
        get { return this._owner.HighlightText; }
    }

    /// <summary>
    /// Created on first use, so Format, AutoConvert and filtering work even before a format is
    /// assigned.
    /// </summary>
    private MaskFormatter Formatter
    {
        get
        {
            if (this._formatter == null)
            {
                this._formatter = new MaskFormatter();
            }
            return this._formatter;
        }
    }

    private CharBoxCollection CharBoxes
    {
        get
        {
            return this._owner.CharBoxes;
        }
    }

    /// <summary>
    /// Created on first use. CanUndo and ClearUndo read `_undo` directly, so they never create one.
    /// </summary>
    private Undo UndoManager
    {
        get
        {
            if (this._undo == null)
            {
                this._undo = new Undo();
            }
            return this._undo;
        }
    }

    /// <summary>
    /// Needs recommended content shown, an unlocked editor and at least one box.
    /// </summary>
    private bool CanApplyRecommendedValue
    {
        get
        {
            return this.ShowFormattedContent && !this.IsEditingLocked() && this.CharBoxes.Count > 0;
        }
    }

    /// <summary>
    /// Merges the typed value with the formatted raw text: the typed characters are kept and the
    /// rest of the boxes are filled from the raw text. If either string is empty the other is
    /// returned, and if the value already covers the raw text or all input boxes it is returned
    /// unchanged.
    /// </summary>
    private string RecommendedValue
    {
        get
        {
            string text = string.Empty;
            if (this.Formatter.Format == null || this.Formatter.Format.Length == 0)
            {
                text = this._rawText;
            }
            else
            {
                text = this.ApplyFormat(this._rawText);
            }
            if (string.IsNullOrEmpty(text))
            {
                return this._value;
            }
            if (string.IsNullOrEmpty(this._value))
            {
                return text;
            }
            int count = this.CountEditableBoxes();
            if (this._value.Length >= text.Length || this._value.Length >= count)
            {
                return this._value;
            }
            // Left-to-right keeps the first count raw characters and replaces their head. Example
            // with 5 input boxes, value "12" and raw "98765": "12" + "765" gives "12765".
            if (this.InputDirection == CharMaskInputDirection.LeftToRight)
            {
                if (text.Length > count)
                {
                    text = text.Substring(0, count);
                }
                return this._value + text.Substring(this._value.Length);
            }
            // Right-to-left keeps the last count raw characters and replaces their tail, so the
            // same example gives "987" + "12", which is "98712".
            if (text.Length > count)
            {
                text = text.Substring(text.Length - count);
            }
            return text.Substring(0, text.Length - this._value.Length) + this._value;
        }
    }

    #endregion

    /// <summary>
    /// Clears the history only if an undo manager was ever created.
    /// </summary>
    public override void ClearUndo()
    {
        if (this._undo != null)
        {
            this._undo.ClearHistory();
        }
    }

    #region Undo, Copy, Cut,Paste

    /// <summary>
    /// Undo a previous edit.
    /// </summary>
    public override void Undo()
    {
        // Undo runs as an action, so it goes through CaretDirection like any edit and is checked
        // against the current selection and capacity.
        UndoLastEditAction command = new UndoLastEditAction();
        command.Execute(this);
    }

    /// <summary>
    /// Copy the current selection to the clipboard. If no text is selected, copies nothing.
    /// </summary>
    public override void Copy()
    {
        CopyAction command = new CopyAction();
        command.Execute(this);
    }

    /// <summary>
    /// Cut the current selection to the clipboard. If no text is selected, copies nothing.
    /// </summary>
    public override void Cut()
    {
        CutAction command = new CutAction();
        command.Execute(this);
    }

    /// <summary>
    /// Paste the contents of the clip board.
    /// </summary>
    public override void Paste()
    {
        PasteAction command = new PasteAction();
        command.Execute(this);
    }
    #endregion

    #region Select

    /// <summary>
    /// Start and length are offsets into the displayed text, not box gaps. A negative length
    /// selects backwards; for example Select(5, -3) gives start 2 and end 5.
    /// </summary>
    public override void Select(int start, int length)
    {
        int end = start + length;
        if (end < start)
        {
            int temp = end;
            end = start;
            start = temp;
        }

        if (start < 0)
            start = 0;

        // Batching holds back the SelectionChanged raised while both ends move, so it fires once
        // from EndSelectionBatch, which the finally block guarantees runs.
        try
        {
            this.BeginSelectionBatch();
            this.SetSelectionStartIndex(start);
            this.SetSelectionEndIndex(end);
        }
        finally
        {
            this.EndSelectionBatch();
        }
    }

    /// <summary>
    /// Sets the selection directly in box-gap terms, the anchor at start and the caret at end,
    /// without any snapping. Out-of-range input is ignored without error.
    /// </summary>
    public void SelectByIndex(int start, int end)
    {
        int realStart = Math.Min(start, end);
        int realEnd = Math.Max(start, end);
        if (realStart < 0 || realEnd > this.CharBoxes.Count)
            return;

        int oldSelectStart = this._anchorIndex;
        int oldSelectEnd = this._caretIndex;

        if (start <= end)
        {
            this._anchorIndex = realStart;
            this._caretIndex = realEnd;
        }
        else
        {
            this._anchorIndex = realEnd;
            this._caretIndex = realStart;
        }

        UpdateCaretVisual();

        // SelectionChanged is raised only when an end actually moved.
        if (oldSelectStart != this._anchorIndex || oldSelectEnd != this._caretIndex)
            NotifySelectionChanged();

        // When the selection was collapsed before and after, no box changes its selected state, so
        // repainting the boxes is skipped.
        if (oldSelectStart == oldSelectEnd && this._anchorIndex == this._caretIndex)
            return;

        this.UpdateSelectionVisual(realStart, realEnd);
    }

    /// <summary>
    /// With input boxes, left-to-right input puts the caret at value position 0 and right-to-left
    /// input puts it after the last typed character, then scrolls it into view. Without input
    /// boxes, the selection collapses at the far left or far right edge through
    /// ApplySelectionRange.
    /// </summary>
    public virtual void MoveCaretToEnd()
    {
        if (this.EditableLength > 0)
        {
            int position = this.InputDirection == CharMaskInputDirection.LeftToRight ? 0 : this.ValueLength;
            CharMaskKind kind = this.InputDirection != CharMaskInputDirection.LeftToRight ? CharMaskKind.Left : CharMaskKind.Right;
            int index = CaretMoveAction.ToCaretPosition(this, position, kind);
            this.SelectByIndex(index, index);
            ScrollToCaret();
            return;
        }
        int edge = this.InputDirection == CharMaskInputDirection.LeftToRight ? int.MinValue : int.MaxValue;
        new ApplySelectionRange(edge, edge).Execute(this);
    }

    /// <summary>
    /// Runs the current selection through ApplySelectionRange again so it snaps to valid positions
    /// after the boxes or the mode change.
    /// </summary>
    public virtual void ReapplySelection()
    {
        new ApplySelectionRange(this.AnchorIndex, this.CaretIndex).Execute(this);
    }

    /// <summary>
    /// The int.MinValue and int.MaxValue markers let ApplySelectionRange choose the real first and
    /// last positions.
    /// </summary>
    public override void SelectAll()
    {
        new ApplySelectionRange(int.MinValue, int.MaxValue).Execute(this);
    }
    #endregion

    #region Point to Area

    /// <summary>
    /// Returns the gap nearest the point horizontally: the first box whose midline lies right of
    /// the point. With boxes spanning 0–10 and 10–20, x = 12 passes box 0 (midline 5) and stops at
    /// box 1 (midline 15), giving gap 1. Points past every midline give CharBoxes.Count.
    /// </summary>
    public int GetNearestIndexByCenter(Point mousePoint)
    {
        for (int i = 0; i < this.CharBoxes.Count; i++)
        {
            Rect region = GetCharBoxBounds(i);
            if (mousePoint.X < region.Left + region.Width / 2)
            {
                return i;
            }
        }
        return this.CharBoxes.Count;
    }

    /// <summary>
    /// Returns the index of the box the point lies over, judged by left edges only. The loop starts
    /// at box 1 so that any point left of box 1 gives box 0, and points past the last left edge
    /// give the last box.
    /// </summary>
    public int GetCharIndexBeforePoint(Point mousePoint)
    {
        for (int i = 1; i < this.CharBoxes.Count; i++)
        {
            Rect region = GetCharBoxBounds(i);
            if (mousePoint.X < region.Left)
            {
                return i - 1;
            }
        }
        return this.CharBoxes.Count - 1;
    }

    /// <summary>
    /// Converts a caret gap to a box index: Left takes the box before the gap (pos - 1), Right the
    /// box after it (pos). Results outside the boxes become int.MinValue or int.MaxValue, and those
    /// markers pass through unchanged. Example: gap 3 with Left gives box 2; gap 0 with Left gives
    /// -1, so int.MinValue.
    /// </summary>
    public int ResolveCharIndex(int pos, CharMaskKind kind)
    {
        if (pos != int.MinValue && pos != int.MaxValue && kind == CharMaskKind.Left)
        {
            pos--;
        }

        if (pos < 0)
        {
            return int.MinValue;
        }

        if (pos >= this.CharBoxes.Count)
        {
            return int.MaxValue;
        }
        return pos;
    }

    /// <summary>
    /// Converts a box index to a value character index, or to NonEditableIndex for a literal box.
    /// Left-to-right counts input boxes from 0 through pos and subtracts one: boxes [input,
    /// literal, input, input] with pos 3 give 2. Right-to-left counts input boxes from pos to the
    /// end and subtracts the count from ValueLength, so the last typed character maps to the last
    /// input box.
    /// </summary>
    public int GetEditableOffset(int pos)
    {
        if (pos < 0)
        {
            return int.MinValue;
        }

        if (pos >= this.CharBoxes.Count)
        {
            return int.MaxValue;
        }

        if (!this.CharBoxes[pos].SupportsTextInput)
        {
            return NonEditableIndex;
        }

        int start = (this.InputDirection == CharMaskInputDirection.LeftToRight ? 0 : pos);
        int end = (this.InputDirection == CharMaskInputDirection.LeftToRight ? pos : this.CharBoxes.Count - 1);

        if (start < 0)
        {
            start = 0;
        }
        if (end >= this.CharBoxes.Count)
        {
            end = this.CharBoxes.Count - 1;
        }
        int count = 0;
        for (int i = start; i <= end; i++)
        {
            if (this.CharBoxes[i].SupportsTextInput)
            {
                count++;
            }
        }

        if (this.InputDirection != CharMaskInputDirection.LeftToRight)
        {
            return this.ValueLength - count;
        }
        return count - 1;
    }

    /// <summary>
    /// Turns a value character index into a value gap: Left means the gap after that character.
    /// Results below 0 or past ValueLength become the markers.
    /// </summary>
    public int ResolveValueIndex(int pos, CharMaskKind kind)
    {
        if (kind == CharMaskKind.Left)
        {
            pos++;
        }

        if (pos < 0)
        {
            return int.MinValue;
        }

        if (pos > this.ValueLength)
        {
            return int.MaxValue;
        }
        return pos;
    }

    /// <summary>
    /// Turns a value gap into a character index: Left means the character before the gap. A
    /// position equal to EditableLength is pulled back to the last slot; for example, with 4 input
    /// boxes, gap 4 with Right gives 3.
    /// </summary>
    public int NormalizeEditableIndex(int pos, CharMaskKind kind)
    {
        if (pos < 0)
        {
            return int.MinValue;
        }

        if (pos > this.ValueLength)
        {
            return int.MaxValue;
        }

        if (kind == CharMaskKind.Left)
        {
            pos--;
        }

        if (pos == this.EditableLength)
            return this.EditableLength - 1;
        return pos;
    }

    /// <summary>
    /// Finds the box holding a given value index by counting input boxes. In right-to-left input
    /// the first box's value index is ValueLength - EditableLength, which is zero or negative. With
    /// 4 input boxes and a 2-character value that is -2, so value index 0 lands on the third input
    /// box.
    /// </summary>
    public int GetCharBoxIndexForValue(int pos)
    {
        int first = this.InputDirection == CharMaskInputDirection.LeftToRight ? 0 : this.ValueLength - this.EditableLength;
        int last = this.InputDirection == CharMaskInputDirection.LeftToRight ? this.EditableLength - 1 : this.ValueLength - 1;
        if (pos < first)
        {
            return int.MinValue;
        }
        if (pos > last)
        {
            return int.MaxValue;
        }
        int current = first;
        for (int i = 0; i < this.CharBoxes.Count; i++)
        {
            if (this.CharBoxes[i].SupportsTextInput)
            {
                if (current == pos)
                {
                    return i;
                }
                current++;
            }
        }
        return int.MaxValue;
    }

    /// <summary>
    /// Inverse of ResolveCharIndex: converts a box index to a gap, where Right means the gap after
    /// the box. Out-of-range indexes become the markers.
    /// </summary>
    public int ResolveCharBoxIndex(int pos, CharMaskKind kind)
    {
        if (pos < 0)
        {
            return int.MinValue;
        }
        if (pos >= this.CharBoxes.Count)
        {
            return int.MaxValue;
        }
        if (kind == CharMaskKind.Right)
        {
            pos++;
        }
        return pos;
    }

    #endregion

    /// <summary>
    /// Both arguments are value positions, taken in either order; for example (4, 1) yields offset
    /// 1 and length 3. Markers give an empty string, and a range running past the end is cut at the
    /// end of the value.
    /// </summary>
    public virtual string GetValueSubstring(int offset, int length)
    {
        if (length == int.MaxValue || length == int.MinValue || offset == int.MaxValue || offset == int.MinValue)
            return string.Empty;

        int realoffset = offset > length ? length : offset;
        int reallength = offset > length ? offset - length : length - offset;

        if (this._value.Length == 0 || this._value == null || realoffset < 0 || realoffset >= this._value.Length)
        {
            return string.Empty;
        }
        return this._value.Substring(realoffset, realoffset + reallength >= this._value.Length ? this._value.Length - realoffset : reallength);
    }

    /// <summary>
    /// Performs ReplaceValueRange, reads the displayed text it would produce, then restores
    /// `_value`, so callers can raise TextChanging with the future text without committing
    /// anything.
    /// </summary>
    public virtual bool TestReplaceRange(int start, int end, string str, out string value)
    {
        string old_value = this._value;
        bool retVal = ReplaceValueRange(start, end, str);
        value = Text;
        this._value = old_value;
        return retVal;
    }

    /// <summary>
    /// Replaces value positions start..end with str. The range is swapped if reversed and clamped
    /// to 0..ValueLength. Only as much of str is inserted as EditableLength leaves room for. The
    /// result is false when nothing changes or when str had to be cut short.
    /// </summary>
    public virtual bool ReplaceValueRange(int start, int end, string str)
    {
        if (str == null)
            str = string.Empty;

        if (this._value == null)
            this._value = string.Empty;

        bool retVal;

        if (start > end)
        {
            int temp = end;
            end = start;
            start = temp;
        }

        if (start < 0)
        {
            start = 0;
        }
        if (start > this._value.Length)
        {
            start = this._value.Length;
        }
        if (end < 0)
        {
            end = 0;
        }
        if (end > this._value.Length)
        {
            end = this._value.Length;
        }

        retVal = false;
        if (start != end)
        {
            retVal = true;
            this._value = this._value.Remove(start, end - start);
        }
        else if (str == string.Empty)
        {
            return false;
        }

        if (str != string.Empty)
        {
            // Example: EditableLength 5, value "123", inserting "abcd" at position 1. Room is 2,
            // so the result is false and only "ab" goes in, giving "1ab23".
            retVal = (this.EditableLength - this._value.Length >= str.Length);

            this._value = this._value.Insert(start,
                this.EditableLength - this._value.Length > str.Length
                ? str
                : str.Substring(0, this.EditableLength - this._value.Length));
        }

        return retVal;
    }

    /// <summary>
    /// Builds the displayed text for a gap range, where the second argument is an end gap rather
    /// than a length; reversed ranges are swapped. Input boxes contribute CellDisplayText and
    /// literal boxes ShownText, but only while typed characters remain, plus the literal boxes that
    /// directly follow the last typed character.
    /// </summary>
    public virtual string GetDisplayedText(int offset, int length)
    {
        if (offset < 0)
        {
            offset = 0;
        }
        if (length > this.CharBoxes.Count)
        {
            length = this.CharBoxes.Count;
        }
        if (offset == length)
        {
            return string.Empty;
        }

        int start, end;
        string strRef;

        if (offset > length)
        {
            int temp = offset;
            offset = length;
            length = temp;
        }

        // Left-to-right this gives start = offset and end = length - 1 as inclusive box indexes.
        // Right-to-left it gives start = offset - 1 and end = length as exclusive bounds, which is
        // why the loops below test i > start and i < end.
        start = this.ResolveCharIndex(offset, this.InputDirection != CharMaskInputDirection.LeftToRight ? CharMaskKind.Left : CharMaskKind.Right);
        end = this.ResolveCharIndex(length, this.InputDirection == CharMaskInputDirection.LeftToRight ? CharMaskKind.Left : CharMaskKind.Right);

        strRef = string.Empty;
        if (this.InputDirection == CharMaskInputDirection.LeftToRight)
        {
            int i = 0, k = 0;
            // Walks forward while typed characters remain, with k counting input boxes passed.
            // Boxes before start are walked but not added.
            while (k < this.ValueLength && i <= end)
            {
                CellEditorBase charbox = this.CharBoxes[i];
                if (charbox.SupportsTextInput)
                {
                    if (i >= start)
                    {
                        strRef = strRef + charbox.CellDisplayText;
                    }
                    k++;
                }
                else if (charbox.SupportsEditing && i >= start)
                {
                    strRef = strRef + charbox.ShownText;
                }
                i++;
            }

            // Adds the literals that directly follow the typed characters and stops at the next
            // input box. For the mask "(", #, #, #, ")" the value "12" shows "(12", while "123"
            // shows "(123)".
            while (k <= this.EditableLength && i < this.CharBoxes.Count && i <= end && !this.CharBoxes[i].SupportsTextInput)
            {
                CellEditorBase charbox = this.CharBoxes[i];
                if (charbox.SupportsEditing && i >= start)
                {
                    strRef = strRef + charbox.ShownText;
                }
                i++;
            }
        }
        else
        {
            int i = this.CharBoxes.Count - 1;
            int k = this.EditableLength - 1;
            // Right-to-left mirrors the walk: it starts at the last box, counts k down over the
            // input slots that hold typed characters, and prepends each box's text.
            while (k >= this.EditableLength - this.ValueLength && i > start)
            {
                CellEditorBase charbox = this.CharBoxes[i];
                if (charbox.SupportsTextInput)
                {
                    if (i < end)
                        strRef = charbox.CellDisplayText + strRef;
                    k--;
                }
                else if (charbox.SupportsEditing && i < end)
                {
                    strRef = charbox.ShownText + strRef;
                }
                i--;
            }

            // Then prepends the literals that directly precede the first typed character, stopping
            // at an input box.
            while (k >= -1 && i >= 0 && i > start && !this.CharBoxes[i].SupportsTextInput)
            {
                CellEditorBase charbox = this.CharBoxes[i];
                if (charbox.SupportsEditing && i < end)
                {
                    strRef = charbox.ShownText + strRef;
                }
                i--;
            }
        }

        return strRef;
    }

    /// <summary>
    /// Runs InsertValidatedText, reads the resulting displayed text, then restores `_value`, so
    /// Text can raise TextChanging before committing.
    /// </summary>
    public virtual bool TryInsertText(int start, int end, string str, out string newValue)
    {
        string old_value = this._value;
        bool retVal = this.InsertValidatedText(start, end, str);
        newValue = Text;
        this._value = old_value;
        return retVal;
    }

    /// <summary>
    /// Places display text, literals included, across the gap range start..end. Input boxes take
    /// one formatted character each; literal boxes must match str exactly. On any mismatch the old
    /// value is restored and false is returned. With no input boxes nothing changes, and only
    /// whether str matches the start (left-to-right) or end (right-to-left) of the current text is
    /// checked.
    /// </summary>
    public virtual bool InsertValidatedText(int start, int end, string str)
    {
        if (this.EditableLength <= 0)
        {
            string old_insert = Text;
            if (!string.IsNullOrEmpty(old_insert))
            {
                string text = old_insert.Substring(
                    (this.InputDirection == CharMaskInputDirection.LeftToRight ? 0 : old_insert.Length - str.Length), str.Length);
                if (text != str)
                {
                    return false;
                }
            }
        }
        else
        {
            int info = (start < end ? start : end);
            int end_pos = (start < end ? end : start);

            // A gap range outside 0..CharBoxes.Count is rejected before anything is touched.
            if (info < 0 || end_pos > this.CharBoxes.Count)
                return false;

            string old_value = this._value;
            // The gap range is converted to a value range, and the typed characters it covers are
            // removed first.
            int end5 = CaretMoveAction.ToValuePosition(this, info, CharMaskKind.Right);
            int end6 = CaretMoveAction.ToValuePosition(this, end_pos, CharMaskKind.Left);

            int start2 = end5 > 0 ? end5 : 0;
            if (end5 < end6 && end6 > 0)
            {
                this._value = this._value.Remove(start2, end6 - start2 > this._value.Length ? this._value.Length - start2 : end6 - start2);
            }

            CharMaskKind dir = this.InputDirection != CharMaskInputDirection.LeftToRight ? CharMaskKind.Left : CharMaskKind.Right;

            // logic_end is the caret gap where value index start2 sits, and start_end is the box
            // where insertion begins. They differ from the requested start when literal boxes come
            // first.
            int logic_end = CaretMoveAction.ToCaretPosition(this, start2, dir);

            int virt_end = this.ResolveCharIndex((this.InputDirection == CharMaskInputDirection.LeftToRight ? info : end_pos), dir);

            int start_end = this.ResolveCharIndex(logic_end, dir);

            if (this.InputDirection == CharMaskInputDirection.LeftToRight)
            {
                int i2 = 0;

                // When insertion really starts further right than requested, the literal boxes in
                // between must appear at the front of str; for example a range starting before "("
                // needs str to begin with "(".
                if (logic_end != info)
                {
                    for (int i = virt_end; i < start_end; i++)
                    {
                        if (!this.CharBoxes[i].SupportsTextInput && this.CharBoxes[i].SupportsEditing)
                        {
                            string literal = this.CharBoxes[i].ShownText;

                            if (i2 + literal.Length > str.Length || str.Substring(i2, literal.Length) != literal)
                            {
                                this._value = old_value;
                                return false;
                            }
                            i2 += literal.Length;
                        }
                    }
                }

                int max_value = this.ValueLength;

                // Walks boxes from the insertion box, consuming str; max_value stops the walk once
                // the value would exceed EditableLength.
                for (int i = start_end; i2 < str.Length && max_value <= this.EditableLength && i < this.CharBoxes.Count; i++)
                {
                    if (this.CharBoxes[i].SupportsTextInput)
                    {
                        string str_Renamed = str.Substring(i2, 1);
                        if (this.Formatter.Format != null && this.Formatter.Format.Length != 0)
                        {
                            str_Renamed = this.ApplyFormat(str_Renamed);
                        }
                        if (str_Renamed.Length > 0)
                        {
                            // Each accepted character is inserted on its own, so capacity is
                            // checked at every character.
                            if (!ReplaceValueRange(i2 + start2, i2 + start2, str_Renamed))
                            {
                                this._value = old_value;
                                return false;
                            }
                            max_value++;
                        }
                        else
                        {
                            // The formatter dropped this character, so i is stepped back and the
                            // same box is offered the next character.
                            i--;
                        }
                        i2++;
                    }
                    else if (this.CharBoxes[i].SupportsEditing)
                    {
                        string s = this.CharBoxes[i].ShownText;
                        if (i2 + s.Length <= str.Length)
                        {
                            if (str.Substring(i2, s.Length) != s)
                            {
                                this._value = old_value;
                                return false;
                            }
                            i2 = i2 + s.Length;
                            continue;
                        }
                        // str ends partway into a multi-character literal. This is accepted when
                        // the remaining text is a prefix of that literal, for example a final "a"
                        // against a literal "ab".
                        if (s.StartsWith(str.Substring(i2, str.Length - i2)))
                        {
                            i2 = i2 + s.Length;
                            continue;
                        }
                        this._value = old_value;
                        return false;
                    }
                }
            }
            else
            {
                // Right-to-left consumes str from its end while walking boxes leftwards, inserting
                // each character at start2 so earlier ones move right. str is first cut to the
                // total literal text of CellEditorSettings boxes plus EditableLength.
                int i2 = 0;
                int maxLength = 0;
                foreach (CellEditorBase charbox in this.CharBoxes)
                {
                    if (charbox is CellEditorSettings)
                    {
                        maxLength = maxLength + charbox.ShownText.Length;
                    }
                }
                maxLength = maxLength + this.EditableLength;
                if (str.Length > maxLength)
                {
                    str = str.Substring(0, maxLength);
                }

                if (logic_end != end_pos)
                {
                    // Mirror of the left-to-right literal check: the skipped literal boxes must
                    // appear at the end of str.
                    for (int i = virt_end; i > start_end; i--)
                    {
                        if (!this.CharBoxes[i].SupportsTextInput && this.CharBoxes[i].SupportsEditing)
                        {
                            string literal = this.CharBoxes[i].ShownText;
                            if (i2 + literal.Length > str.Length || str.Substring(str.Length - i2 - literal.Length, literal.Length) != literal)
                            {
                                this._value = old_value;
                                return false;
                            }
                            i2 = i2 + literal.Length;
                        }
                    }
                }
                for (int i = start_end; i2 < str.Length; i--)
                {
                    if (this.CharBoxes[i].SupportsTextInput)
                    {
                        string str_Renamed = str.Substring(str.Length - i2 - 1, 1);
                        if (this.Formatter.Format != null && this.Formatter.Format.Length != 0)
                        {
                            str_Renamed = this.ApplyFormat(str_Renamed);
                        }
                        if (str_Renamed.Length > 0)
                        {
                            if (!ReplaceValueRange(start2, start2, str_Renamed))
                            {
                                this._value = old_value;
                                return false;
                            }
                        }
                        else
                        {
                            i++;
                        }
                        i2++;
                    }
                    else if (this.CharBoxes[i].SupportsEditing)
                    {
                        string s = this.CharBoxes[i].ShownText;
                        if (i2 + s.Length <= str.Length)
                        {
                            if (str.Substring(str.Length - i2 - s.Length, s.Length) != s)
                            {
                                this._value = old_value;
                                return false;
                            }
                            i2 = i2 + s.Length;
                            continue;
                        }
                        // A partial literal at the front of str must equal the tail of the literal
                        // box's text.
                        string rest = str.Substring(0, str.Length - i2);
                        if (rest == s.Substring(s.Length - rest.Length, rest.Length))
                        {
                            i2 = i2 + s.Length;
                            continue;
                        }
                        this._value = old_value;
                        return false;
                    }
                }
            }
        }

        return true;
    }

    /// <summary>
    /// The presenter's current size placed at the origin; negative sizes are clamped to zero.
    /// </summary>
    public Rect GetEditorBounds()
    {
        Rect bounds = new Rect(0.0, 0.0, this._owner.CharBoxPresenter.ActualWidth, this._owner.CharBoxPresenter.ActualHeight);
        bounds.X = 0.0;
        bounds.Y = 0.0;
        bounds.Width = Math.Max(0d, bounds.Width);
        bounds.Height = Math.Max(0d, bounds.Height);
        return bounds;
    }

    #region Interface

    /// <summary>
    /// Appends text to the current text of a text box.
    /// </summary>
    /// <param name="text">
    /// The text to append to the current contents of the text box.
    /// </param>
    public override void AppendText(string text)
    {
        // Setting Text runs the whole string through formatting and validation again; the
        // selection then collapses at the end of the new text.
        this.Text = this.Text + text;
        this.SelectionStart = this.Text.Length;
        this.SelectionLength = 0;
    }

    protected override void ProcessTextInputCore(string text)
    {
        base.ProcessTextInputCore(text);
        // After the base processing, every character is sent through the same path as typed input.
        this.ProcessInputText(text, Keyboard.Modifiers);
    }

    /// <summary>
    /// Scrolls horizontally so the box beside the caret and the caret strip fit in the presenter.
    /// With no editing boxes it returns early; otherwise nothing moves unless the box or the caret
    /// strip falls outside the visible bounds.
    /// </summary>
    public override void ScrollToCaret()
    {
        bool hasEditing = false;
        for (int i = 0; i < this.CharBoxes.Count; i++)
        {
            if (this.CharBoxes[i].SupportsEditing)
            {
                hasEditing = true;
                break;
            }
        }
        if (!hasEditing)
            return;

        CharMaskKind act = this.InputDirection != CharMaskInputDirection.LeftToRight ? CharMaskKind.Left : CharMaskKind.Right;

        // In right-to-left overwrite mode the caret is drawn on the box to its left once it sits
        // at or after the end of the typed value, so that box is used here.
        if (this.InputDirection == CharMaskInputDirection.RightToLeft && !this.InsertMode)
        {
            if (this.CaretIndex >= CaretMoveAction.ToCaretPosition(this, this.ValueLength, CharMaskKind.Right))
            {
                act = CharMaskKind.Left;
            }
            else
            {
                act = CharMaskKind.Right;
            }
        }

        // The markers and out-of-range indexes are clamped to the first or last box.
        int index = this.ResolveCharIndex(this.CaretIndex, act);
        if (index == int.MaxValue || index >= this.CharBoxes.Count)
        {
            index = this.CharBoxes.Count - 1;
        }
        else if (index == int.MinValue || index < 0)
        {
            index = 0;
        }

        Rect selectionRegion = GetCharBoxBounds(index);
        if (selectionRegion.Width != 0 && selectionRegion.Height != 0)
        {
            Rect originalRegion = this.GetEditorBounds();
            Rect displayRegion = GetCaretRegion();
            if (originalRegion.Width != 0 && originalRegion.Height != 0)
            {
                if (!originalRegion.Contains(selectionRegion)
                    || !originalRegion.Contains(displayRegion))
                {
                    // x starts as the negated current layout offset and is shifted so that the
                    // box's right edge meets the viewport's right edge, or its left edge meets the
                    // left edge. Boxes wider than the viewport align to the opposite edge in the
                    // mirrored cases.
                    double x = -this._owner.CharBoxPresenter.RealLayoutOffset;
                    if (displayRegion.Left > originalRegion.Right
                        || ((displayRegion.Right > originalRegion.Right
                        || (selectionRegion.Right > originalRegion.Right && selectionRegion.Width < originalRegion.Width))
                        && this.CaretIndex != CaretMoveAction.FindFirstLiteral(this)))
                    {
                        if (this.InputDirection == CharMaskInputDirection.RightToLeft)
                        {
                            x = x - (selectionRegion.Right - originalRegion.Right);
                        }
                        else if (this.CaretIndex != CaretMoveAction.FindLastLiteralEnd(this))
                        {
                            if (selectionRegion.Width >= originalRegion.Width)
                            {
                                x = x - (selectionRegion.Left - originalRegion.Left);
                            }
                            else
                            {
                                x = x - (selectionRegion.Right - originalRegion.Right);
                            }
                        }
                        else
                        {
                            x = x - (selectionRegion.Right - originalRegion.Right);
                        }
                    }
                    else if (displayRegion.Right < originalRegion.Left
                        || displayRegion.Left < originalRegion.Left
                        || (selectionRegion.Left < originalRegion.Left
                        && selectionRegion.Width < originalRegion.Width
                        && this.CaretIndex != CaretMoveAction.FindFirstLiteral(this)))
                    {
                        if (this.InputDirection == CharMaskInputDirection.LeftToRight)
                        {
                            x = x + (originalRegion.Left - selectionRegion.Left);
                        }
                        else if (this.CaretIndex != CaretMoveAction.FindFirstLiteral(this))
                        {
                            if (selectionRegion.Width >= originalRegion.Width)
                            {
                                x = x + (originalRegion.Right - selectionRegion.Right);
                            }
                            else
                            {
                                x = x + (originalRegion.Left - selectionRegion.Left);
                            }
                        }
                        else
                        {
                            x = x + (originalRegion.Left - selectionRegion.Left);
                        }
                    }

                    // Y is negated twice, so only X changes; X is clamped at zero so content never
                    // scrolls past its start.
                    double y = -this._viewportOffset.Y;
                    this._viewportOffset.X = Math.Max(-x, 0d);
                    this._viewportOffset.Y = -y;
                    this._owner.CharBoxPresenter.InvalidateArrange();
                }
            }
        }
    }

    public override void Clear()
    {
        ClearAction command = new ClearAction();
        command.Execute(this);
    }
    #endregion

    /// <summary>
    /// Runs a string through the formatter. Rejected characters are dropped, and Check may consume
    /// several characters at once, moving i past them. Null gives an empty string.
    /// </summary>
    internal string ApplyFormat(string str)
    {
        if (str == null)
            return "";
        StringBuilder builder = new StringBuilder();
        int length = str.Length;

        string str2;
        int i2;
        char ch;
        SplitTextFilter filter = this.Formatter;

        for (int i = 0; i < length; i++)
        {
            ch = str[i];
            i2 = i;
            str2 = filter.Check(str, ref i2);

            if (str2 != null && str2.Length != 0)
            {
                builder.Append(str2);
                i = i2 - 1;
            }
        }
        return builder.ToString();
    }

    /// <summary>
    /// Sets insert mode without the property notification; movement actions use it to switch the
    /// mode for a moment and then restore it.
    /// </summary>
    internal void SetInsertEnabled(bool insert)
    {
        this._insertMode = insert;
    }

    /// <summary>
    /// Moves the selection start to a character offset in the displayed text. Left-to-right adds up
    /// each box's ShownText length from gap 0 until the total reaches start; right-to-left adds up
    /// from the last gap until what is left is no more than start. The end is then moved so the
    /// selection keeps its selected-value length. With empty text nothing happens.
    /// </summary>
    internal void SetSelectionStartIndex(int start)
    {
        bool leftToRight = this.InputDirection == CharMaskInputDirection.LeftToRight;
        int logicStart = (leftToRight ? 0 : this.CharBoxes.Count);
        int logicEnd = (leftToRight ? this.CharBoxes.Count : 0);

        int newStart = logicStart;
        int startOffset = newStart;
        int step = (leftToRight ? 1 : -1);

        int ci = 0, cil = this.Text.Length;
        if (cil > 0)
        {
            int i = logicStart;
            while (leftToRight ? i <= logicEnd : i >= logicEnd)
            {
                if (leftToRight)
                {
                    // Example with boxes "(", "1", "2" and start 1: at gap 0 the total 0 is below
                    // 1, so box 0 adds 1; at gap 1 the total 1 is not below 1, so the selection
                    // starts at gap 1.
                    if (!(ci < start && ci < cil))
                    {
                        newStart = i;
                        startOffset = ci;
                        break;
                    }
                }
                else if (ci >= cil || cil - ci <= start)
                {
                    newStart = i;
                    startOffset = cil - ci;
                    break;
                }

                int boxIndex = this.ResolveCharIndex(i, this.InputDirection != CharMaskInputDirection.LeftToRight ? CharMaskKind.Left : CharMaskKind.Right);
                ci += this.CharBoxes[boxIndex].ShownText.Length;
                i += step;
            }

            // Length of the current selection in value characters, used to extend the new end.
            int j = this.SelectedValue.Length;
            int newEnd = newStart;
            int cl = 0;
            for (int l = newStart; l <= this.CharBoxes.Count; l++)
            {
                if (startOffset + cl >= cil || cl >= j)
                {
                    newEnd = l;
                    break;
                }
                int boxIndex = this.ResolveCharIndex(l, CharMaskKind.Right);
                cl += this.CharBoxes[boxIndex].ShownText.Length;
            }

            new ApplySelectionRange(newStart, newEnd).Execute(this);
        }
    }

    /// <summary>
    /// Moves the selection end to a displayed-text offset by adding up box text lengths from the
    /// anchor. The offset already reached at the anchor (valueStart) counts toward end, and the
    /// walk stops at the end of the text.
    /// </summary>
    internal void SetSelectionEndIndex(int end)
    {
        int valueStart = this.GetValueSelectionStart();
        int anchor = this.AnchorIndex;
        int newEnd = anchor;
        int textLength = Text.Length;
        int length = 0;
        for (int i = anchor; i <= this.CharBoxes.Count; i++)
        {
            if (valueStart + length >= textLength || valueStart + length >= end)
            {
                newEnd = i;
                break;
            }
            int boxIndex = this.ResolveCharIndex(i, CharMaskKind.Right);
            length += this.CharBoxes[boxIndex].ShownText.Length;
        }
        new ApplySelectionRange(anchor, newEnd).Execute(this);
    }

    /// <summary>
    /// Returns the displayed-text offset of the selection's left end. It finds the first caret
    /// position of the value, backs up over leading literal boxes so they count, then adds up box
    /// text lengths up to min(anchor, caret), stopping at the text length. With no editing boxes it
    /// returns 0.
    /// </summary>
    internal int GetValueSelectionStart()
    {
        int count = 0;
        foreach (CellEditorBase charbox in this.CharBoxes)
        {
            if (charbox.SupportsEditing)
            {
                count++;
                break;
            }
        }
        if (count <= 0)
        {
            return 0;
        }

        CharMaskKind kind = this.InputDirection != CharMaskInputDirection.LeftToRight ? CharMaskKind.Left : CharMaskKind.Right;
        int position = CaretMoveAction.ToCaretPosition(this, int.MinValue, kind);
        // A full right-to-left value starts at the first editing box.
        if (this.IsFull && this.InputDirection == CharMaskInputDirection.RightToLeft)
        {
            position = CaretMoveAction.FindFirstLiteral(this);
        }
        int index = this.ResolveCharIndex(position, CharMaskKind.Right);
        if (index == int.MinValue || index == int.MaxValue)
        {
            index = 0;
        }
        while (index - 1 >= 0)
        {
            if (this.CharBoxes[index - 1].SupportsTextInput)
            {
                break;
            }
            index--;
        }

        int start = index;
        int end = Math.Min(this.AnchorIndex, this.CaretIndex);
        int offset = 0;
        int textLength = Text.Length;
        for (int i = start; i < end; i++)
        {
            int boxIndex = this.ResolveCharIndex(i, CharMaskKind.Right);
            offset += this.CharBoxes[boxIndex].ShownText.Length;
            if (offset >= textLength)
            {
                break;
            }
        }
        return offset;
    }

    private void BeginSelectionBatch()
    {
        this._selectionBatching = true;
    }

    /// <summary>
    /// Raises the single SelectionChanged held back during the batch, if any selection change
    /// happened.
    /// </summary>
    private void EndSelectionBatch()
    {
        this._selectionBatching = false;
        if (this._selectionChangedPending)
        {
            this._selectionChangedPending = false;
            OnSelectionChanged(new EventArgs());
        }
    }

    #region Mouse

    /// <summary>
    /// Left button: a double click selects one box, a triple click runs OnEditorClick, and further
    /// clicks alternate between the two. Ctrl arms select-all-on-drag. A single press inside the
    /// boxes places the caret, while a press outside only focuses the editor. In both cases the
    /// mouse is captured so moves outside keep arriving until release.
    /// </summary>
    internal void HandleMouseDown(MouseButtonEventArgs e, ModifierKeys keyboard)
    {
        bool needControl = (keyboard & ModifierKeys.Control) == ModifierKeys.Control;
        bool needShift = (keyboard & ModifierKeys.Shift) == ModifierKeys.Shift;
        bool needAlt = (keyboard & ModifierKeys.Alt) == ModifierKeys.Alt;

        this._lastMousePosition = e.GetPosition(this._owner.CharBoxPresenter);
        this._isMouseOutside = IsOutside(this._lastMousePosition);

        if (e.ChangedButton == MouseButton.Left)
            this._isMouseDown = true;

        if ((e.ChangedButton & MouseButton.Left) == MouseButton.Left)
        {
            if (!needControl)
            {
                if (!needShift && e.ClickCount > 1 && !this._isMouseOutside)
                {
                    // ClickCount 2 gives clicks 1, which is odd, so word selection runs;
                    // ClickCount 3 gives 2, which is even, so OnEditorClick runs.
                    int clicks = e.ClickCount - 1;
                    if (clicks % 2 == 0)
                    {
                        OnEditorClick(EventArgs.Empty);
                        return;
                    }
                    this._isMouseDown = false;
                    SelectWordAction command = new SelectWordAction(this._lastMousePosition);
                    command.Execute(this);
                    return;
                }
            }
            else
            {
                this._selectAllOnDrag = true;
            }

            if (this._isMouseDown)
            {
                if (!this._isMouseOutside)
                {
                    bool lastInsertMode = this.InsertMode;
                    // Hit-testing is done in insert mode so caret placement ignores overwrite
                    // rules; the previous mode is restored afterwards, with its notification.
                    this.SetInsertEnabled(true);

                    MouseSelectAction command = new MouseSelectAction(keyboard, this._lastMousePosition);
                    command.Execute(this);

                    this.InsertMode = lastInsertMode;
                }
                else
                {
                    this.FocusEditor();
                }
                this._owner.CharBoxPresenter.CaptureMouse();
            }
        }
    }

    /// <summary>
    /// Bounds are inclusive, so a point on the presenter's edge counts as inside.
    /// </summary>
    private bool IsOutside(Point mp)
    {
        if (mp.X >= 0
            && mp.X <= this._owner.CharBoxPresenter.ActualWidth
            && mp.Y >= 0
            && mp.Y <= this._owner.CharBoxPresenter.ActualHeight)
            return false;

        return true;
    }

    /// <summary>
    /// Drag selection runs only while the left button is held after a press inside, and not right
    /// after an activating click. Ctrl-drag keeps everything selected; otherwise the selection runs
    /// from the anchor to the gap nearest the pointer.
    /// </summary>
    internal void HandleMouseMove(MouseEventArgs e, ModifierKeys keyboard)
    {
        if (this._isMouseDown && Mouse.LeftButton == MouseButtonState.Pressed
            && !this._isMouseOutside && !this._ignoreMouseDrag)
        {
            if (this._selectAllOnDrag)
            {
                if (this.AnchorIndex != CaretMoveAction.FindFirstLiteral(this)
                    || this.CaretIndex != CaretMoveAction.FindLastLiteralEnd(this))
                {
                    new ApplySelectionRange(int.MinValue, int.MaxValue).Execute(this);
                }
            }
            else
            {
                Point position = e.GetPosition(this._owner.CharBoxPresenter);
                int offset = this.GetNearestIndexByCenter(position);
                if (offset != this.CaretIndex)
                {
                    SelectRangeAction command = new SelectRangeAction(this.AnchorIndex, offset);
                    command.Execute(this);
                }
            }
        }
    }

    /// <summary>
    /// Capture can be lost without a mouse-up, so all drag state is reset here too.
    /// </summary>
    private void OnLostMouseCapture(object sender, MouseEventArgs e)
    {
        this._selectAllOnDrag = false;
        this._isMouseDown = false;
        this._ignoreMouseDrag = false;
    }

    /// <summary>
    /// Selects everything before raising EditorClick, so handlers see the full selection.
    /// </summary>
    protected virtual void OnEditorClick(EventArgs e)
    {
        SelectAllAction command = new SelectAllAction();
        command.Execute(this);
        this.RaiseEditorClick(e);
    }
    #endregion

    #region Key Event Handling
    /// <summary>
    /// Keys are ignored while a drag is in progress or while input is not accepted. Handled is set
    /// first and cleared at the end, so only the keys matched here stop routing.
    /// </summary>
    internal void HandleKeyDown(KeyEventArgs e, ModifierKeys keyboard)
    {
        if (Mouse.LeftButton == MouseButtonState.Pressed && this._isMouseDown)
            return;
        if (IsIMEProcessing)
            return;

        bool needControl = (keyboard & ModifierKeys.Control) == ModifierKeys.Control;
        bool needShift = (keyboard & ModifierKeys.Shift) == ModifierKeys.Shift;
        bool needAlt = (keyboard & ModifierKeys.Alt) == ModifierKeys.Alt;

        e.Handled = true;

        if (e.Key == Key.Back)
        {
            BackspaceAction data = new BackspaceAction(keyboard);
            data.Execute(this);
            return;
        }
        if (e.Key == Key.Delete)
        {
            // Shift+Delete with a selection cuts instead of deleting.
            if (needShift && this.CaretIndex - this.AnchorIndex != 0)
            {
                Cut();
                return;
            }

            DeleteAction data = new DeleteAction(keyboard);
            data.Execute(this);
            return;
        }
        if (e.Key == Key.Left)
        {
            MoveLeftAction command = new MoveLeftAction(keyboard);
            command.Execute(this);
            return;
        }
        if (e.Key == Key.Right)
        {
            MoveRightAction command = new MoveRightAction(keyboard);
            command.Execute(this);
            return;
        }
        if (e.Key == Key.Home)
        {
            MoveHomeAction command = new MoveHomeAction(keyboard);
            command.Execute(this);
            return;
        }
        if (e.Key == Key.End)
        {
            MoveEndAction command = new MoveEndAction(keyboard);
            command.Execute(this);
            return;
        }
        if (e.Key == Key.Space)
        {
            // Space goes through the same path as typed text, with the current modifiers.
            this.ProcessInputText(" ", keyboard);
            return;
        }
        e.Handled = false;
    }

    /// <summary>
    /// Sends each non-control character through CharInputAction. The following character is passed
    /// along, and when the action consumes it as a sound mark, it is skipped.
    /// </summary>
    private void ProcessInputText(string strInput, ModifierKeys modifiers)
    {
        string inputChar = strInput;
        for (int i = 0; i < inputChar.Length; i++)
        {
            if (!char.IsControl(inputChar[i]))
            {
                char? next = null;
                if (i + 1 < inputChar.Length)
                {
                    next = inputChar[i + 1];
                }

                CharInputAction command = new CharInputAction(modifiers, inputChar[i], next);

                command.Execute(this);
                if (command.AppendedSoundMark)
                {
                    i++;
                }
            }
        }
    }

    /// <summary>
    /// Text is ignored while the left button is held after a press on the editor.
    /// </summary>
    internal void HandleTextComposition(TextCompositionEventArgs e, ModifierKeys keyboard)
    {
        if (Mouse.LeftButton == MouseButtonState.Pressed
            && this._isMouseDown)
            return;

        this.ProcessInputText(e.Text, keyboard);

        e.Handled = true;
    }

    internal void InputText(string text, ModifierKeys keyboard)
    {
        this.ProcessInputText(text, keyboard);
    }

    protected internal override void ProcessBackSpaceKey()
    {
        BackspaceAction data = new BackspaceAction(Keyboard.Modifiers);
        data.Execute(this);
    }

    protected internal override void ProcessDeleteKey()
    {
        DeleteAction data = new DeleteAction(Keyboard.Modifiers);
        data.Execute(this);
    }

    /// <summary>
    /// Shift selects the reverse exit direction.
    /// </summary>
    protected internal override void ProcessTabKey()
    {
        if ((Keyboard.Modifiers & ModifierKeys.Shift) == ModifierKeys.Shift)
        {
            base.OnKeyExit(new KeyExitEventArgs(ExitKey.ShiftTab));
            return;
        }
        base.OnKeyExit(new KeyExitEventArgs(ExitKey.Tab));
    }

    /// <summary>
    /// Empty; text input arrives through ProcessTextInputCore and HandleTextComposition.
    /// </summary>
    protected internal override void OnTextInput(TextCompositionEventArgs e)
    {
    }

    #endregion

    #region Update Caret(Selection)

    /// <summary>
    /// A 4-unit-wide strip at the left edge of the caret's box, or at its right edge when the caret
    /// is drawn after the box.
    /// </summary>
    Rect GetCaretRegion()
    {
        int pos = -1;
        bool right = true;
        GetCaretPosition(ref pos, ref right);
        Rect posRegion = GetCharBoxBounds(pos);
        if (right)
            posRegion.Width = 4;
        else
        {
            posRegion.X = posRegion.X + posRegion.Width - 4;
            posRegion.Width = 4;
        }
        return posRegion;
    }

    protected override void OnEnabledChanged(EventArgs e)
    {
        UpdateCaretVisual();
        base.OnEnabledChanged(e);
    }

    /// <summary>
    /// Repaints the current selection so the box states follow the new HideSelection setting.
    /// </summary>
    protected override void OnHideSelectionChanged(EventArgs e)
    {
        int start = Math.Min(this.AnchorIndex, this.CaretIndex);
        int end = Math.Max(this.AnchorIndex, this.CaretIndex);

        UpdateSelectionVisual(start, end);
    }

    internal void HandleLostFocus(RoutedEventArgs e, ModifierKeys keyboard)
    {
        this._isMouseDown = false;
        HideCharBoxSelection();
    }

    internal override void UpdateSelectionVisual()
    {
        if (this._owner.IsKeyboardFocusWithin)
        {
            ShowCharBoxSelection();
        }
    }

    /// <summary>
    /// On losing focus, remembers whether focus moved into the drop-down. The highlight is hidden
    /// only when it did not, and every box is told about the focus change.
    /// </summary>
    internal override void OnKeyboardFocusChanged(KeyboardFocusChangedEventArgs e)
    {
        base.OnKeyboardFocusChanged(e);

        if (e.RoutedEvent == Keyboard.LostKeyboardFocusEvent)
        {
            UIElement toControl = Keyboard.FocusedElement as UIElement;
            this._focusInDropDown = toControl != null && DropDownWindow.IsDescendantOf(UiScope, toControl);
        }

        if (!this._focusInDropDown)
            HideCharBoxSelection();
        foreach (CellEditorBase cb in this.CharBoxes)
            cb.OnFocusChanged();
    }

    /// <summary>
    /// Only hides the highlight when the owner's HideSelection is on; only the two box types that
    /// support hiding are touched.
    /// </summary>
    private void HideCharBoxSelection()
    {
        if (this._owner.HideSelection)
        {
            foreach (CellEditorBase cb in this._owner.CharBoxes)
            {
                if (cb is RecommendedValueEditor)
                    (cb as RecommendedValueEditor).HideSelection();
                else if (cb is CellEditorSettings)
                    (cb as CellEditorSettings).HideSelection();
            }
        }
    }

    private void ShowCharBoxSelection()
    {
        foreach (CellEditorBase cb in this._owner.CharBoxes)
        {
            if (cb is RecommendedValueEditor)
                (cb as RecommendedValueEditor).ShowSelection();
            else if (cb is CellEditorSettings)
                (cb as CellEditorSettings).ShowSelection();
        }
    }

    internal void HandleGotFocus(RoutedEventArgs e, ModifierKeys keyboard)
    {
        ShowCharBoxSelection();
    }

    internal void UpdateCaretVisual()
    {
        int tempPos = -1;
        bool right = true;
        GetCaretPosition(ref tempPos, ref right);
        if (this._owner.CharBoxPresenter != null)
        {
            this._owner.CharBoxPresenter.UpdateCaret(tempPos, right);
        }
    }

    /// <summary>
    /// Works out which box the caret is drawn on and on which side. right = true means the box
    /// after the caret gap, drawn at its left edge; false means the box before it, drawn at its
    /// right edge. pos stays -1 when there are no editing boxes.
    /// </summary>
    private void GetCaretPosition(ref int pos, ref bool right)
    {
        pos = -1;
        right = true;
        int visibleCount = 0;
        foreach (CellEditorBase cb in this.CharBoxes)
        {
            if (cb.SupportsEditing)
            {
                visibleCount++;
                break;
            }
        }
        if (visibleCount == 0)
            return;

        int start = this.AnchorIndex;
        int end = this.CaretIndex;

        if (start == end)
        {
            // A collapsed caret after the last editing box has no box after it, so it is drawn on
            // the box before it.
            if (end == CaretMoveAction.FindLastLiteralEnd(this))
            {
                right = false;
            }

            if (this.InputDirection == CharMaskInputDirection.RightToLeft)
            {
                if (this.InsertMode && end != CaretMoveAction.FindFirstLiteral(this))
                {
                    right = false;
                }
                if (!this.InsertMode && end == CaretMoveAction.ToCaretPosition(this, this.ValueLength, CharMaskKind.Left))
                {
                    right = false;
                }
            }
        }
        else if (end > start)
        {
            right = false;
        }
        pos = this.ResolveCharIndex((end > this.CharBoxes.Count) ? this.CharBoxes.Count : end,
            right ? CharMaskKind.Right : CharMaskKind.Left);
    }

    #endregion

    /// <summary>
    /// Returns the raw-text character suggested for an empty recommended-value box at index, or an
    /// empty string. Left-to-right, the n-th input box counting from the left takes character n -
    /// 1; with boxes [input, literal, input], index 2 gives character 1. Right-to-left counts input
    /// boxes from the right and takes the character that far from the end of the text, after
    /// cutting the text to CharBoxes.Count characters.
    /// </summary>
    public string GetRawCharAt(int index)
    {
        if (index < 0 || index >= this.CharBoxes.Count)
        {
            return string.Empty;
        }
        if (string.IsNullOrEmpty(this._rawText))
        {
            return string.Empty;
        }
        RecommendedValueEditor charbox = this.CharBoxes[index] as RecommendedValueEditor;
        // Boxes that already display a typed character get no suggestion.
        if (charbox == null || !string.IsNullOrEmpty(charbox.CellDisplayText))
        {
            return string.Empty;
        }
        string text = this._rawText;
        if (this.Formatter.Format != null && this.Formatter.Format.Length > 0)
        {
            text = this.ApplyFormat(this._rawText);
        }
        if (this.InputDirection == CharMaskInputDirection.LeftToRight)
        {
            int count = 0;
            for (int i = 0; i <= index; i++)
            {
                if (this.CharBoxes[i].SupportsTextInput)
                {
                    count++;
                }
            }
            if (text.Length < count)
            {
                return string.Empty;
            }
            return text.Substring(count - 1, 1);
        }
        int rightCount = 0;
        for (int i = this.CharBoxes.Count - 1; i >= index; i--)
        {
            if (this.CharBoxes[i].SupportsTextInput)
            {
                rightCount++;
            }
        }
        if (text.Length > this.CharBoxes.Count)
        {
            text = text.Substring(0, this.CharBoxes.Count);
        }
        if (text.Length < rightCount)
        {
            return string.Empty;
        }
        return text.Substring(text.Length - rightCount, 1);
    }

    /// <summary>
    /// Replaces the value with the recommended value and records the change for undo: Replace when
    /// there was a value before, Insert when there was none. It then moves the caret after the last
    /// editing box and exits when the value is full and ExitOnLastChar is set.
    /// </summary>
    public void ApplyRecommendedValue()
    {
        if (this.CanApplyRecommendedValue)
        {
            string oldValue = Value;
            Value = this.RecommendedValue;
            int oldLength = oldValue.Length;
            int newLength = this.RecommendedValue.Length;
            if (oldLength > 0 && newLength > 0)
            {
                this.UndoManager.RecordAction(EditKind.Replace, 0, newLength, oldValue);
            }
            else if (newLength > 0)
            {
                this.UndoManager.RecordAction(EditKind.Insert, 0, newLength, string.Empty);
            }
            int end = CaretMoveAction.FindLastLiteralEnd(this);
            CaretMoveAction command = new CaretMoveAction(end, end);
            command.Execute(this);
            if (ExitOnLastChar && this.IsFull)
            {
                this.RaiseKeyExit(new KeyExitEventArgs(ExitKey.CharInput));
            }
        }
    }

    private void SetRawText(string text)
    {
        if (text == null)
        {
            text = string.Empty;
        }
        this._rawText = text;
    }

    /// <summary>
    /// Call before the box collection changes; RefreshState compares against this snapshot to
    /// decide whether TextChanged is due.
    /// </summary>
    internal void SnapshotText()
    {
        this._textSnapshot = Text;
    }

    /// <summary>
    /// Re-syncs the state after the box collection changes. It recounts input boxes, cuts the value
    /// to fit, announces the text change, resets an out-of-range selection, raises ValueChanged if
    /// characters were cut off, then moves the caret and clears undo.
    /// </summary>
    internal void RefreshState()
    {
        this._editableLength = this.CountEditableBoxes();
        string oldValue = this._value;
        bool truncated = false;
        if (this._value.Length > this.EditableLength)
        {
            this._value = this._value.Substring(0, this.EditableLength);
            truncated = true;
        }
        // TextChanging is raised for information only; its Cancel flag is not read. `_value` is
        // temporarily set back so handlers reading Value see the old value.
        if (this.ShouldRaiseTextChanging && this._textSnapshot != Text)
        {
            string newText = Text;
            string newValue = this._value;
            TextChangingEventArgs e = new TextChangingEventArgs(false, newText);
            this._value = oldValue;
            OnTextChanging(e);
            this._value = newValue;
        }
        if (this._anchorIndex > this.CharBoxes.Count || this._caretIndex > this.CharBoxes.Count)
        {
            this._anchorIndex = this._caretIndex = 0;
        }
        if (this._textSnapshot == null || this._textSnapshot != Text)
        {
            this.RaiseTextChanged(EventArgs.Empty);
        }
        if (truncated)
        {
            this.RaiseValueChanged(EventArgs.Empty);
        }
        MoveCaretToEnd();
        ClearUndo();
        this.UpdateCaretVisual();
    }

    /// <summary>
    /// No property-change event is raised here; the property name only selects the refresh to run.
    /// Nothing runs while the owner is syncing. Value, Text and Format raise text and value
    /// changed, clear undo and reset the caret; InputDirection resets the caret and refreshes box
    /// contents.
    /// </summary>
    protected virtual void RaisePropertyChanged(PropertyChangedEventArgs e)
    {
        if (this._owner.IsSyncing)
        {
            return;
        }
        string name = e.PropertyName;
        if (name == "Value" || name == "Text" || name == "Format")
        {
            this.RaiseTextChanged(EventArgs.Empty);
            this.RaiseValueChanged(EventArgs.Empty);
            ClearUndo();
            MoveCaretToEnd();
            this.UpdateCaretVisual();
            return;
        }
        if (name != "InputDirection")
        {
            return;
        }
        MoveCaretToEnd();
        this.UpdateCaretVisual();
        this.UpdateCharBoxContents();
    }

    /// <summary>
    /// Only a plain Insert key toggles, and never in the fixed edit modes.
    /// </summary>
    protected internal override void ProcessInsertKey()
    {
        if (Keyboard.Modifiers == ModifierKeys.None && EditMode != EditMode.FixedInsert && EditMode != EditMode.FixedOverwrite)
        {
            ToggleInsertAction command = new ToggleInsertAction(Keyboard.Modifiers);
            command.Execute(this);
            ChangeEditStatus(!OverWrite);
        }
    }

    /// <summary>
    /// With HighlightText, everything is selected on entry, and the drag from the activating click
    /// is ignored so it cannot shrink that selection.
    /// </summary>
    protected internal override void OnBeforeEditing()
    {
        if (HighlightText)
        {
            SelectAll();
            this._ignoreMouseDrag = true;
        }
        base.OnBeforeEditing();
    }

    /// <summary>
    /// Shows the I-beam over the boxes; outside them the cursor is set to null.
    /// </summary>
    internal void HandleQueryCursor(QueryCursorEventArgs e)
    {
        if (this._owner == null || this._owner.CharBoxPresenter == null)
        {
            return;
        }
        Point position = e.GetPosition(this._owner.CharBoxPresenter);
        bool outside = this.IsOutside(position);
        if (!outside)
        {
            this._owner.CharBoxPresenter.Cursor = Cursors.IBeam;
            return;
        }
        this._owner.CharBoxPresenter.Cursor = null;
    }

    /// <summary>
    /// The flag makes Text return the snapshot and blocks nested TextChanging while handlers run.
    /// </summary>
    protected override void OnTextChanging(TextChangingEventArgs e)
    {
        if (this.RaiseTextEvents)
        {
            this._isRaisingTextChanging = true;
            base.OnTextChanging(e);
            this._isRaisingTextChanging = false;
        }
    }

    /// <summary>
    /// Boxes in [start, end) become Selected and all others Normal. When the window is inactive and
    /// HideSelection is set, the selected boxes also hide their highlight. Every box is then
    /// notified and the owner repaints.
    /// </summary>
    private void UpdateSelectionVisual(int start, int end)
    {
        for (int i = 0; i < start; i++)
        {
            this.CharBoxes[i].SetState(CharBoxState.Normal);
        }
        for (int i = start; i < end; i++)
        {
            this.CharBoxes[i].SetState(CharBoxState.Selected);
            if (!UiScope.IsActive && this._owner.HideSelection)
            {
                if (this.CharBoxes[i] is RecommendedValueEditor)
                {
                    (this.CharBoxes[i] as RecommendedValueEditor).HideSelection();
                }
                else if (this.CharBoxes[i] is CellEditorSettings)
                {
                    (this.CharBoxes[i] as CellEditorSettings).HideSelection();
                }
            }
        }
        for (int i = end; i < this.CharBoxes.Count; i++)
        {
            this.CharBoxes[i].SetState(CharBoxState.Normal);
        }
        foreach (CellEditorBase charbox in this.CharBoxes)
            charbox.OnSelectionChanged();
        this._owner.RefreshCharBoxes();
    }

    /// <summary>
    /// Replaces the whole value and returns true only when it changed. It neither raises changed
    /// events nor records undo; callers do that. Capacity still applies, because ReplaceValueRange
    /// cuts the new value to EditableLength.
    /// </summary>
    private bool SetValue(string value, bool honorCancel, bool skipFormat)
    {
        string newValue = string.Empty;
        string oldValue = Value;
        if (skipFormat)
        {
            newValue = value;
        }
        else if (this.Formatter.Format == null || this.Formatter.Format.Length == 0 || value == null)
        {
            newValue = value;
        }
        else if (this.ValueLength != value.Length || Text != value)
        {
            newValue = this.ApplyFormat(value);
        }
        else
        {
            newValue = value;
        }
        newValue = RemoveChars(newValue, new char[] { '\r', '\n', '\t' });
        if (newValue != Value)
        {
            if (this.ShouldRaiseTextChanging)
            {
                string newText;
                bool replaced = TestReplaceRange(0, this.ValueLength, newValue, out newText);
                if (replaced)
                {
                    TextChangingEventArgs e = new TextChangingEventArgs(false, newText);
                    OnTextChanging(e);
                    // A cancel is honoured only when asked for; the owner is then reset to the old
                    // value and nothing changes.
                    if (e.Cancel && honorCancel)
                    {
                        this._owner.UpdateValue(oldValue);
                        return false;
                    }
                }
            }
            ReplaceValueRange(0, this.ValueLength, newValue);
            return true;
        }
        return false;
    }

    private int CountEditableBoxes()
    {
        int count = 0;
        foreach (CellEditorBase charbox in this.CharBoxes)
        {
            if (charbox.SupportsTextInput)
            {
                count++;
            }
        }
        return count;
    }

    /// <summary>
    /// Locked while editing is suspended or a placeholder character is set.
    /// </summary>
    internal bool IsEditingLocked()
    {
        if (this.SuspendEditing || this.PlaceholderChar != '\0')
        {
            return true;
        }
        return false;
    }

    private void FocusEditor()
    {
        this._owner.FocusTarget.Focus();
    }

    public virtual void RaiseTextChanging(TextChangingEventArgs e)
    {
        OnTextChanging(e);
    }

    /// <summary>
    /// Requires the owner's presenter to exist; it syncs the boxes, draws the caret and subscribes
    /// to the presenter's capture and move events.
    /// </summary>
    internal void Initialize()
    {
        this._owner.CharBoxPresenter.SyncCharBox();
        this._owner.Editor.UpdateCaretVisual();
        this._owner.CharBoxPresenter.LostMouseCapture += new MouseEventHandler(this.OnLostMouseCapture);
        this._owner.CharBoxPresenter.MouseMove += new MouseEventHandler(this.OnPresenterMouseMove);
    }

    private void OnPresenterMouseMove(object sender, MouseEventArgs e)
    {
        this.HandleMouseMove(e, Keyboard.Modifiers);
    }

    /// <summary>
    /// Releasing capture also raises LostMouseCapture, which clears the same flags.
    /// </summary>
    internal void HandleMouseUp(MouseButtonEventArgs e, ModifierKeys keyboard)
    {
        if (e.ChangedButton == MouseButton.Left)
        {
            this._owner.CharBoxPresenter.ReleaseMouseCapture();
            this._isMouseDown = false;
            this._ignoreMouseDrag = false;
        }
    }

    private Rect GetCharBoxBounds(int index)
    {
        return this._owner.CharBoxes[index].Bounds;
    }

    private void UpdateCharBoxContents()
    {
        foreach (CellEditorBase charbox in this.CharBoxes)
        {
            if (charbox is RecommendedValueEditor)
            {
                (charbox as RecommendedValueEditor).UpdateContent();
            }
        }
    }

    internal void RaiseEditorClick(EventArgs e)
    {
        if (this.EditorClick != null)
        {
            this.EditorClick(this, e);
        }
    }

    public event EventHandler EditorClick;

    internal void RaiseInvalidInput(ValueEventArgs e)
    {
        OnInvalidInput(e);
    }

    internal void RaiseKeyExit(KeyExitEventArgs e)
    {
        OnKeyExit(e);
    }

    public event EventHandler ValueChanged;

    /// <summary>
    /// Refreshes recommended boxes and pushes the value to the owner when they differ, treating
    /// null as empty, before raising the event.
    /// </summary>
    internal void RaiseValueChanged(EventArgs e)
    {
        this.UpdateCharBoxContents();
        if (this.SyncWithOwner && !this.TextEquals(this._owner.Value, Value))
        {
            this._owner.UpdateValue(Value);
        }
        if (this.ValueChanged != null && this.RaiseTextEvents)
        {
            this.ValueChanged(this, e);
        }
    }

    /// <summary>
    /// Same pattern as RaiseValueChanged, for the displayed text.
    /// </summary>
    internal void RaiseTextChanged(EventArgs e)
    {
        this.UpdateCharBoxContents();
        if (this.SyncWithOwner && !this.TextEquals(this._owner.Text, Text))
        {
            this._owner.UpdateText(Text);
        }
        if (this.RaiseTextEvents)
        {
            OnTextChanged(e);
        }
    }

    private bool TextEquals(string first, string second)
    {
        if (first == null)
        {
            first = string.Empty;
        }
        if (second == null)
        {
            second = string.Empty;
        }
        return first == second;
    }

    internal void RaiseEditStatusChanged(EditStatusArgs e)
    {
        OnEditStatusChanged(e);
    }

    internal void RaiseModifiedChanged(EventArgs e)
    {
        OnModifiedChanged(e);
    }

    internal void RaiseReadOnlyChanged(EventArgs e)
    {
        this.OnReadOnlyChanged(e);
    }

    /// <summary>
    /// Deferred while a batch is open; EndSelectionBatch raises it once.
    /// </summary>
    private void NotifySelectionChanged()
    {
        if (this._selectionBatching)
        {
            this._selectionChangedPending = true;
            return;
        }
        OnSelectionChanged(new EventArgs());
    }

    public CrLfMode LineBreakMode
    {
        get
        {
            return this._owner.AcceptsCrLf;
        }
    }

    /// <summary>
    /// Copies typed characters, or literals too with IncludeLiterals, with line breaks handled
    /// according to the owner's mode.
    /// </summary>
    protected virtual string GetFilteredSelectedText()
    {
        string text = this.SelectedValue;
        return FilterLineBreaks(text, this.LineBreakMode);
    }

    protected virtual string GetFilteredObjectText(object value)
    {
        return FilterLineBreaks(value.ToString(), this.LineBreakMode);
    }

    /// <summary>
    /// Filter removes every CR and LF; Cut keeps only the text before the first CR or LF. For
    /// "ab\r\ncd", Filter gives "abcd" and Cut gives "ab". Other modes leave the text as is.
    /// </summary>
    private static string FilterLineBreaks(string text, CrLfMode mode)
    {
        if (string.IsNullOrEmpty(text))
        {
            return text;
        }
        switch (mode)
        {
            case CrLfMode.Filter:
                text = text.Replace("\r", string.Empty);
                text = text.Replace("\n", string.Empty);
                break;
            case CrLfMode.Cut:
                string separators = "\r\n";
                string[] lines = text.Split(separators.ToCharArray());
                if (lines.Length != 0)
                {
                    text = lines[0];
                }
                else
                {
                    text = string.Empty;
                }
                break;
        }
        return text;
    }

    /// <summary>
    /// Base for actions that behave differently depending on the keyboard modifiers captured when
    /// they were created.
    /// </summary>
    private abstract class ModifiedEditAction : IEditAction
    {
        private ModifierKeys _modifiers;

        public abstract bool Execute(MaskedTextEditor editor);

        public ModifiedEditAction(ModifierKeys modifiers)
        {
            this.Modifiers = modifiers;
        }

        public ModifierKeys Modifiers
        {
            get
            {
                return this._modifiers;
            }
            set
            {
                this._modifiers = value;
            }
        }
    }

    /// <summary>
    /// Inserts one typed character, or a character plus a following sound mark when AutoConvert is
    /// on, at the selection, following insert or overwrite rules.
    /// </summary>
    private class CharInputAction : ModifiedEditAction
    {
        private char _inputChar;
        private char? _nextChar;
        private bool _appendedSoundMark;

        public CharInputAction(ModifierKeys modifiers, char inputChar, char? nextChar)
            : base(modifiers)
        {
            this._inputChar = inputChar;
            if (nextChar.HasValue)
            {
                this._nextChar = nextChar.Value;
            }
        }

        public char InputChar
        {
            get
            {
                return this._inputChar;
            }
        }

        public bool AppendedSoundMark
        {
            get
            {
                return this._appendedSoundMark;
            }
        }

        public override bool Execute(MaskedTextEditor editor)
        {
            ValueEventArgs args = new ValueEventArgs();
            // Alt combinations are rejected except Ctrl+Alt, which is how Windows reports AltGr;
            // Ctrl+Shift is rejected as well.
            if ((this.Modifiers & ModifierKeys.Alt) != 0 && this.Modifiers != (ModifierKeys.Alt | ModifierKeys.Control)
                || this.Modifiers == (ModifierKeys.Control | ModifierKeys.Shift))
            {
                return false;
            }
            if (editor.ReadOnly)
            {
                return false;
            }
            string text = string.Empty;
            text = new string(this.InputChar, 1);
            // A half-width katakana character may take the next input character with it when that
            // character is one of the two marks tested below. The pair is then filtered together,
            // so the formatter can convert it as a unit.
            if (editor.AutoConvert && CharCase.IsHalfWidthKatakana(this.InputChar) && !CharCase.IsSoundMark(this.InputChar))
            {
                if (this._nextChar.HasValue)
                {
                    char next = this._nextChar.Value;
                    if (next == '\uFF9E' || next == '\uFF9F')
                    {
                        text += new string(next, 1);
                        this._appendedSoundMark = true;
                    }
                }
                StringBuilder builder = new StringBuilder();
                for (int i = 0; i < text.Length; i++)
                {
                    int pos = i;
                    string checkedText = editor.Formatter.Check(text, ref pos);
                    if (checkedText == null || checkedText.Length == 0)
                    {
                        args.Value |= ButtonFlags.InvalidChar;
                        ReportInvalidInput(editor, args);
                        // A rejected character stops the whole input only when the formatter has
                        // consumed up to the end of the text.
                        if (pos >= text.Length)
                        {
                            return false;
                        }
                    }
                    else
                    {
                        builder.Append(checkedText);
                        i = pos - 1;
                    }
                }
                text = builder.ToString();
            }
            else
            {
                int pos = 0;
                text = editor.Formatter.Check(text, ref pos);
                if (text == null || text.Length == 0)
                {
                    args.Value |= ButtonFlags.InvalidChar;
                    ReportInvalidInput(editor, args);
                    return false;
                }
            }
            int start = editor.AnchorIndex > editor.CaretIndex ? editor.CaretIndex : editor.AnchorIndex;
            int end = editor.AnchorIndex > editor.CaretIndex ? editor.AnchorIndex : editor.CaretIndex;
            // In overwrite mode the range is widened to cover the value character at the caret. If
            // the selection covers no typed character, the range becomes the single box at the
            // caret, so the new character replaces what is there or fills the first free slot.
            if (!editor.InsertMode)
            {
                CharMaskKind kind = editor.InputDirection != CharMaskInputDirection.LeftToRight ? CharMaskKind.Left : CharMaskKind.Right;
                if (editor.InputDirection == CharMaskInputDirection.RightToLeft)
                {
                    if (editor.CaretIndex > CaretMoveAction.ToCaretPosition(editor, editor.ValueLength, CharMaskKind.Right))
                    {
                        kind = CharMaskKind.Left;
                    }
                    else
                    {
                        kind = CharMaskKind.Right;
                    }
                }
                int valueStart = CaretMoveAction.ToValuePosition(editor, start, kind);
                if (editor.InputDirection == CharMaskInputDirection.RightToLeft && start <= CaretMoveAction.FindFirstLiteral(editor))
                {
                    valueStart = 0;
                }
                string replaced = editor.GetValueSubstring(valueStart, CaretMoveAction.ToValuePosition(editor, end, kind));
                // A start outside the value slots means there is no box to overwrite.
                if (valueStart < 0 || valueStart > editor.EditableLength)
                {
                    return false;
                }
                int caret = CaretMoveAction.ToCaretPosition(editor, valueStart, kind);
                if (replaced.Length == 0)
                {
                    start = caret;
                    end = start + 1;
                }
            }
            CaretDirection command = new CaretDirection(start, end, text);
            bool result = command.Execute(editor);
            // Gap right after the last input box, or 1 when there is none.
            int limit = this.GetLastEditableIndex(editor) + 1;
            if (editor.ExitOnLastChar)
            {
                // Exits once the value is full and the caret has reached the end of the input
                // boxes, unless the anchor sits just before that end. Right-to-left also needs the
                // replace to have succeeded, or the range to cover displayed text.
                if (editor.IsFull && editor.CaretIndex >= limit && editor.AnchorIndex != limit - 1)
                {
                    if (editor.InputDirection == CharMaskInputDirection.LeftToRight)
                    {
                        if (start < limit)
                        {
                            editor.RaiseKeyExit(new KeyExitEventArgs(ExitKey.CharInput));
                        }
                    }
                    else if (result || editor.GetDisplayedText(start, end).Length > 0 && start - 1 < limit)
                    {
                        editor.RaiseKeyExit(new KeyExitEventArgs(ExitKey.CharInput));
                    }
                }
                // The insertion result is returned only when ExitOnLastChar is set; otherwise
                // false is returned even after an accepted character.
                return result;
            }
            return false;
        }

        private int GetLastEditableIndex(MaskedTextEditor editor)
        {
            int index = 0;
            for (int i = editor.CharBoxes.Count - 1; i >= 0; i--)
            {
                if (editor.CharBoxes[i].SupportsTextInput)
                {
                    index = i;
                    break;
                }
            }
            return index;
        }

        protected virtual void ReportInvalidInput(MaskedTextEditor editor, ValueEventArgs args)
        {
            editor.RaiseInvalidInput(new ValueEventArgs(args.Value));
        }
    }

    /// <summary>
    /// Inserts clipboard text, or a given object's text, at the selection.
    /// </summary>
    private class PasteAction : IEditAction
    {
        private object _value;

        /// <summary>
        /// The clipboard is read when the action is constructed, not when it executes.
        /// </summary>
        public PasteAction()
            : this(Clipboard.GetText())
        {
        }

        public PasteAction(object value)
        {
            this._value = value;
        }

        public object Value
        {
            get
            {
                return this._value;
            }
        }

        public virtual bool Execute(MaskedTextEditor editor)
        {
            if (Value != null)
            {
                // Line breaks follow the owner's mode, then the text is formatted and any
                // remaining CR, LF or tab is stripped.
                string text = editor.GetFilteredObjectText(Value);
                text = RemoveChars(editor.ApplyFormat(text), new char[] { '\r', '\n', '\t' });
                if (text.Length > 0)
                {
                    CaretDirection command = new CaretDirection(editor.AnchorIndex, editor.CaretIndex, text);
                    // Value characters left outside the selection, estimated as ValueLength minus
                    // the displayed length of the selection.
                    int remaining = editor.ValueLength - editor.GetDisplayedText(editor.AnchorIndex, editor.CaretIndex).Length;
                    bool result = command.Execute(editor);
                    if (editor.ExitOnLastChar && result)
                    {
                        // Example: EditableLength 5, value "12", nothing selected, pasting "345":
                        // 2 + 3 reaches 5, so KeyExit is raised.
                        if ((remaining > 0 ? remaining : 0) + text.Length >= editor.EditableLength)
                        {
                            editor.RaiseKeyExit(new KeyExitEventArgs(ExitKey.CharInput));
                        }
                    }
                    return result;
                }
                // Text that filters down to nothing is reported as invalid input.
                editor.RaiseInvalidInput(new ValueEventArgs(ButtonFlags.InvalidChar));
            }
            return false;
        }
    }

    /// <summary>
    /// Handles Delete: removes the selection, the value from the caret to the end (Ctrl), or the
    /// typed character after the caret. Shift without a selection behaves like Shift+Backspace.
    /// </summary>
    private class DeleteAction : ModifiedEditAction
    {
        public DeleteAction(ModifierKeys modifiers)
            : base(modifiers)
        {
        }

        public override bool Execute(MaskedTextEditor editor)
        {
            if (!editor.ReadOnly)
            {
                CharMaskKind kind = editor.InputDirection != CharMaskInputDirection.LeftToRight ? CharMaskKind.Left : CharMaskKind.Right;
                if (editor.CaretIndex - editor.AnchorIndex != 0)
                {
                    // A selection is deleted only with no modifiers, Ctrl or Shift.
                    if (this.Modifiers == ModifierKeys.None || this.Modifiers == ModifierKeys.Control || this.Modifiers == ModifierKeys.Shift)
                    {
                        int start = editor.AnchorIndex;
                        int end = editor.CaretIndex;
                        if (start > end)
                        {
                            int temp = start;
                            start = end;
                            end = temp;
                        }
                        // Finds the first input box in the range; a selection made only of
                        // literals is left in place.
                        int i = start;
                        int last = end - 1;
                        for (; i <= last && i < editor.CharBoxes.Count; i++)
                        {
                            if (editor.CharBoxes[i].SupportsTextInput)
                            {
                                break;
                            }
                        }
                        if (i > last)
                        {
                            return false;
                        }
                        CaretDirection command = new CaretDirection(start, end, string.Empty);
                        if (command.Execute(editor))
                        {
                            // In right-to-left overwrite mode, deleting up to the last input box
                            // moves the caret back to the value end.
                            if (kind == CharMaskKind.Left && !editor.InsertMode && end == CaretMoveAction.FindLastEditableEnd(editor))
                            {
                                editor.MoveCaretToEnd();
                            }
                            return true;
                        }
                    }
                    else
                    {
                        return false;
                    }
                }
                else
                {
                    if (this.Modifiers == ModifierKeys.Shift)
                    {
                        return new BackspaceAction(ModifierKeys.Shift).Execute(editor);
                    }
                    if (this.Modifiers == ModifierKeys.Control)
                    {
                        // Ctrl+Delete removes everything from the caret to the end of the typed
                        // value.
                        int end = CaretMoveAction.ToCaretPosition(editor, editor.ValueLength, kind);
                        if (editor.CaretIndex <= end)
                        {
                            CaretDirection command = new CaretDirection(editor.CaretIndex, end, string.Empty);
                            if (command.Execute(editor))
                            {
                                return true;
                            }
                        }
                    }
                    else if (editor.CaretIndex < CaretMoveAction.ToCaretPosition(editor, editor.ValueLength, kind))
                    {
                        // Maps the anchor to its value position and back, then deletes the one box
                        // after it; CaretDirection orders the reversed range.
                        int position = CaretMoveAction.ToCaretPosition(editor, CaretMoveAction.ToValuePosition(editor, editor.AnchorIndex, CharMaskKind.Right), CharMaskKind.Right);
                        CaretDirection command = new CaretDirection(position + 1, position, string.Empty);
                        if (command.Execute(editor))
                        {
                            return true;
                        }
                    }
                }
            }
            return false;
        }
    }

    /// <summary>
    /// Handles Backspace: Alt undoes, Ctrl deletes from the first editing box to the caret, and
    /// otherwise the selection or the typed character before the caret is removed.
    /// </summary>
    private class BackspaceAction : ModifiedEditAction
    {
        public BackspaceAction(ModifierKeys modifiers)
            : base(modifiers)
        {
        }

        public override bool Execute(MaskedTextEditor editor)
        {
            if (editor.ReadOnly)
            {
                return false;
            }
            if (this.Modifiers == ModifierKeys.Alt)
            {
                return new UndoLastEditAction().Execute(editor);
            }
            if ((this.Modifiers & ModifierKeys.Alt) != 0)
            {
                return false;
            }
            // Ctrl+Shift+Backspace does nothing.
            if (this.Modifiers == (ModifierKeys.Control | ModifierKeys.Shift))
            {
                return false;
            }
            if (editor.CaretIndex - editor.AnchorIndex != 0)
            {
                int start = editor.AnchorIndex;
                int end = editor.CaretIndex;
                if (start > end)
                {
                    int temp = end;
                    end = start;
                    start = temp;
                }
                // As with Delete, a selection made only of literals is not removed.
                int i = start;
                int last = end - 1;
                for (; i <= last && i < editor.CharBoxes.Count; i++)
                {
                    if (editor.CharBoxes[i].SupportsTextInput)
                    {
                        break;
                    }
                }
                if (i > last)
                {
                    return false;
                }
                CaretDirection command = new CaretDirection(editor.AnchorIndex, editor.CaretIndex, string.Empty);
                if (command.Execute(editor))
                {
                    if (editor.InputDirection == CharMaskInputDirection.RightToLeft && !editor.InsertMode && end == CaretMoveAction.FindLastEditableEnd(editor))
                    {
                        editor.MoveCaretToEnd();
                    }
                    return true;
                }
            }
            else if (this.Modifiers == ModifierKeys.Control)
            {
                int first = CaretMoveAction.FindFirstLiteral(editor);
                if (editor.CaretIndex >= first)
                {
                    CaretDirection command = new CaretDirection(first, editor.CaretIndex, string.Empty);
                    if (command.Execute(editor))
                    {
                        return true;
                    }
                }
            }
            else
            {
                // Deletes the value character before the caret. For the mask "(###)" with "123"
                // and the caret after "2", value position 2 maps to the range from gap 3 to gap 2,
                // removing "2".
                CharMaskKind kind = editor.InputDirection != CharMaskInputDirection.LeftToRight ? CharMaskKind.Left : CharMaskKind.Right;
                int valuePosition = CaretMoveAction.ToValuePosition(editor, editor.AnchorIndex, kind);
                if (valuePosition > 0)
                {
                    int from = CaretMoveAction.ToCaretPosition(editor, valuePosition, kind);
                    int to = CaretMoveAction.ToCaretPosition(editor, valuePosition - 1, kind);
                    CaretDirection command = new CaretDirection(from, to, string.Empty);
                    if (command.Execute(editor))
                    {
                        return true;
                    }
                }
            }
            return false;
        }
    }

    /// <summary>
    /// Reverses the last recorded edit: a Delete re-inserts the removed text, an Insert removes the
    /// inserted range, and Change and Replace put the old text back over the inserted range. Value
    /// positions are converted to caret gaps first. The reversal runs through CaretDirection, which
    /// records it in the same history.
    /// </summary>
    private class UndoLastEditAction : IEditAction
    {
        public bool Execute(MaskedTextEditor editor)
        {
            if (editor.CanUndo)
            {
                UndoAction action = editor.UndoManager.TakeUndoAction();
                int start = action.Start;
                CharMaskKind kind = editor.InputDirection != CharMaskInputDirection.LeftToRight ? CharMaskKind.Left : CharMaskKind.Right;
                int from = CaretMoveAction.ToCaretPosition(editor, start, kind);
                int to = CaretMoveAction.ToCaretPosition(editor, start + action.Length, kind);
                CaretDirection command = null;
                switch (action.Kind)
                {
                    case EditKind.Delete:
                        command = new CaretDirection(from, from, action.Text);
                        break;
                    case EditKind.Insert:
                        command = new CaretDirection(from, to, string.Empty);
                        break;
                    case EditKind.Change:
                    case EditKind.Replace:
                        command = new CaretDirection(from, to, action.Text);
                        break;
                }
                if (command.Execute(editor))
                {
                    return true;
                }
            }
            return false;
        }

        public UndoLastEditAction()
        {
        }
    }

    /// <summary>
    /// Copies the selection to the clipboard and then deletes it.
    /// </summary>
    private class CutAction : IEditAction
    {
        private KeyEventArgs _keyArgs;

        public CutAction()
        {
        }

        public CutAction(KeyEventArgs keyArgs)
        {
            this._keyArgs = keyArgs;
        }

        public virtual bool Execute(MaskedTextEditor editor)
        {
            if (editor.IsEditingLocked())
            {
                return false;
            }
            if (editor.CaretIndex - editor.AnchorIndex != 0)
            {
                int start = editor.AnchorIndex;
                int end = editor.CaretIndex;
                if (start > end)
                {
                    int temp = start;
                    start = end;
                    end = temp;
                }
                // The clipboard is filled before the range is checked for input boxes, so a
                // selection made only of literals is copied but not deleted, and false is
                // returned.
                if (editor.ClipContent == ClipContent.IncludeLiterals)
                {
                    this.SetClipboardText(editor, editor.GetDisplayedText(start, end));
                }
                else
                {
                    CharMaskKind kind = editor.InputDirection != CharMaskInputDirection.LeftToRight ? CharMaskKind.Left : CharMaskKind.Right;
                    int valueStart = CaretMoveAction.ToValuePosition(editor, start, kind);
                    int valueEnd = CaretMoveAction.ToValuePosition(editor, end, kind);
                    this.SetClipboardText(editor, editor.GetValueSubstring(valueStart, valueEnd));
                }
                int i = start;
                int last = end - 1;
                for (; i <= last && i < editor.CharBoxes.Count; i++)
                {
                    if (editor.CharBoxes[i].SupportsTextInput)
                    {
                        break;
                    }
                }
                if (i > last)
                {
                    return false;
                }
                CaretDirection command = new CaretDirection(start, end, string.Empty);
                if (command.Execute(editor))
                {
                    return true;
                }
            }
            return false;
        }

        [SecuritySafeCritical]
        private void SetClipboardText(MaskedTextEditor editor, string text)
        {
            ClipboardHelper.TrySetText(text, true, 10u, 100);
        }
    }

    /// <summary>
    /// Moves the caret one typed position left, extends the selection with Shift, or collapses it
    /// to its left end. At the left edge it may raise KeyExit. Insert mode is forced on for the
    /// whole move and restored on every return path.
    /// </summary>
    private class MoveLeftAction : ModifiedEditAction
    {
        public MoveLeftAction(ModifierKeys modifiers)
            : base(modifiers)
        {
        }

        public override bool Execute(MaskedTextEditor editor)
        {
            if ((this.Modifiers & ModifierKeys.Alt) == 0)
            {
                bool exit = false;
                int position = editor.CaretIndex - 1;
                int offset = 0;
                bool oldInsertMode = editor.InsertMode;
                editor.SetInsertEnabled(true);
                CharMaskKind kind = editor.InputDirection == CharMaskInputDirection.RightToLeft && editor.InsertMode ? CharMaskKind.Left : CharMaskKind.Right;
                // Steps left from the gap before the caret until the box on the chosen side
                // accepts input, or with Shift until it is any editing box. The loop also stops
                // when the box index leaves the collection.
                while (true)
                {
                    int index = editor.ResolveCharIndex(position + offset, kind);
                    if (index < 0 || index >= editor.CharBoxes.Count)
                    {
                        break;
                    }
                    if ((this.Modifiers & ModifierKeys.Shift) != 0)
                    {
                        if (editor.InputDirection == CharMaskInputDirection.RightToLeft && editor.InsertMode && index < editor.CharBoxes.Count - 1)
                        {
                            index++;
                        }
                        if (editor.CharBoxes[index].SupportsEditing)
                        {
                            break;
                        }
                    }
                    else if (editor.CharBoxes[index].SupportsTextInput
                        || editor.InputDirection == CharMaskInputDirection.RightToLeft && !editor.InsertMode
                        && position >= CaretMoveAction.ToCaretPosition(editor, editor.ValueLength, CharMaskKind.Left)
                        && index - 1 > 0 && editor.CharBoxes[index - 1].SupportsTextInput)
                    {
                        break;
                    }
                    offset--;
                }
                position += offset;
                // Caret gap of the first value character, used as the left limit.
                int first = CaretMoveAction.ToCaretPosition(editor, int.MinValue, CharMaskKind.Right);
                bool noContent = true;
                for (int i = 0; i < editor.CharBoxes.Count; i++)
                {
                    if (editor.CharBoxes[i].SupportsEditing)
                    {
                        noContent = false;
                        break;
                    }
                }
                if (noContent)
                {
                    editor.SetInsertEnabled(oldInsertMode);
                    return false;
                }
                // An empty right-to-left value in overwrite mode: a collapsed caret exits instead
                // of moving.
                if (editor.InputDirection == CharMaskInputDirection.RightToLeft && !editor.InsertMode && position == first && editor.ValueLength == 0)
                {
                    if (editor.AnchorIndex == editor.CaretIndex)
                    {
                        this.RaiseExit(editor, true);
                        editor.SetInsertEnabled(oldInsertMode);
                        return false;
                    }
                    position = editor.CaretIndex;
                }
                // Right-to-left insert at the first position exits when an empty recommended box
                // lies to the right.
                if (editor.InputDirection == CharMaskInputDirection.RightToLeft && editor.InsertMode && position <= first && position != -1
                    && editor.AnchorIndex == editor.CaretIndex && (this.Modifiers & ModifierKeys.Shift) == 0)
                {
                    for (int i = editor.ResolveCharIndex(position, CharMaskKind.Right); i < editor.CharBoxes.Count; i++)
                    {
                        CellEditorBase charbox = editor.CharBoxes[i];
                        if (charbox is RecommendedValueEditor && charbox.ShownText == string.Empty)
                        {
                            this.RaiseExit(editor, true);
                            editor.SetInsertEnabled(oldInsertMode);
                            return false;
                        }
                    }
                }
                // Moving past the first value position: the position is clamped to the first
                // editing box (left-to-right or a full right-to-left value) or to the first value
                // gap. Exit is flagged only when the caret already sat at the limit.
                if (position < first || first == int.MinValue)
                {
                    int firstLiteral = CaretMoveAction.FindFirstLiteral(editor);
                    if (editor.InputDirection == CharMaskInputDirection.RightToLeft && editor.IsFull && editor.CaretIndex == firstLiteral)
                    {
                        exit = true;
                    }
                    if (position < firstLiteral && editor.AnchorIndex == editor.CaretIndex && editor.CaretIndex == firstLiteral)
                    {
                        exit = true;
                    }
                    if (editor.InputDirection == CharMaskInputDirection.LeftToRight || editor.InputDirection == CharMaskInputDirection.RightToLeft && editor.IsFull)
                    {
                        if ((this.Modifiers & ModifierKeys.Shift) == 0)
                        {
                            position = firstLiteral;
                        }
                    }
                    else if ((this.Modifiers & ModifierKeys.Shift) == 0)
                    {
                        position = first;
                    }
                }
                // Shift extends only while the new end stays at or after the first editing box;
                // without Shift an existing selection collapses at its left end without moving
                // further.
                if ((this.Modifiers & ModifierKeys.Shift) != 0)
                {
                    if (position != editor.CaretIndex && position >= CaretMoveAction.FindFirstLiteral(editor))
                    {
                        new ApplySelectionRange(editor.AnchorIndex, position).Execute(editor);
                    }
                }
                else if (editor.CaretIndex - editor.AnchorIndex != 0)
                {
                    int min = Math.Min(editor.AnchorIndex, editor.CaretIndex);
                    new ApplySelectionRange(min, min).Execute(editor);
                }
                else
                {
                    if (position == CaretMoveAction.FindFirstLiteral(editor))
                    {
                        editor.SelectByIndex(position, position);
                    }
                    else
                    {
                        new CaretMoveAction(position, position).Execute(editor);
                    }
                    this.RaiseExit(editor, exit);
                }
                editor.ScrollToCaret();
                editor.UpdateCaretVisual();
                editor.SetInsertEnabled(oldInsertMode);
                return true;
            }
            return false;
        }

        /// <summary>
        /// Exits only when ExitOnLeftRightKey allows the left side; Ctrl selects the Ctrl variant
        /// of the exit key.
        /// </summary>
        private void RaiseExit(MaskedTextEditor editor, bool exit)
        {
            if (editor.ExitOnLeftRightKey == ExitOnLeftRightKey.Both || editor.ExitOnLeftRightKey == ExitOnLeftRightKey.Left)
            {
                if (exit)
                {
                    if ((this.Modifiers & ModifierKeys.Control) == 0)
                    {
                        editor.RaiseKeyExit(new KeyExitEventArgs(ExitKey.Left));
                        return;
                    }
                    editor.RaiseKeyExit(new KeyExitEventArgs(ExitKey.CtrlLeft));
                }
            }
        }
    }

    /// <summary>
    /// Mirror of MoveLeftAction toward the right. It returns false with no editing boxes, and the
    /// right edge is the gap after the last editing box.
    /// </summary>
    private class MoveRightAction : ModifiedEditAction
    {
        public MoveRightAction(ModifierKeys modifiers)
            : base(modifiers)
        {
        }

        public override bool Execute(MaskedTextEditor editor)
        {
            if ((this.Modifiers & ModifierKeys.Alt) == 0)
            {
                bool exit = false;
                int position = editor.CaretIndex + 1;
                int lastLiteralEnd = CaretMoveAction.FindLastLiteralEnd(editor);
                if (lastLiteralEnd < 0)
                {
                    return false;
                }
                bool oldInsertMode = editor.InsertMode;
                editor.SetInsertEnabled(true);
                int offset = 0;
                while (true)
                {
                    int index = editor.ResolveCharIndex(position + offset, editor.InputDirection == CharMaskInputDirection.RightToLeft && editor.InsertMode ? CharMaskKind.Left : CharMaskKind.Right);
                    if (index < 0 || index >= editor.CharBoxes.Count)
                    {
                        break;
                    }
                    if ((this.Modifiers & ModifierKeys.Shift) != 0)
                    {
                        // With Shift in left-to-right input, the box checked is the one before the
                        // gap.
                        if (editor.InputDirection == CharMaskInputDirection.LeftToRight || editor.InputDirection == CharMaskInputDirection.RightToLeft && !editor.InsertMode)
                        {
                            if (index > 0)
                            {
                                index--;
                            }
                        }
                        if (editor.CharBoxes[index].SupportsEditing || position == lastLiteralEnd)
                        {
                            break;
                        }
                        if (position > lastLiteralEnd)
                        {
                            editor.SetInsertEnabled(oldInsertMode);
                            return false;
                        }
                    }
                    else if (editor.CharBoxes[index].SupportsTextInput
                        || editor.InputDirection == CharMaskInputDirection.RightToLeft && !editor.InsertMode
                        && position == CaretMoveAction.ToCaretPosition(editor, editor.ValueLength, CharMaskKind.Left))
                    {
                        break;
                    }
                    offset++;
                }
                position += offset;
                // Caret gap after the last value character, used as the right limit.
                int last = CaretMoveAction.ToCaretPosition(editor, int.MaxValue, editor.InputDirection != CharMaskInputDirection.LeftToRight ? CharMaskKind.Left : CharMaskKind.Right);
                if (position > last || position == int.MaxValue)
                {
                    // In left-to-right input that is not full, moving past the typed characters
                    // flags an exit, so Right at the end of partial input can leave the control.
                    if (editor.InputDirection == CharMaskInputDirection.LeftToRight && !editor.IsFull)
                    {
                        exit = true;
                    }
                    if (position > lastLiteralEnd && editor.AnchorIndex == editor.CaretIndex && editor.CaretIndex == lastLiteralEnd)
                    {
                        exit = true;
                    }
                    // Clamps to the gap after the last editing box, or to the value end in
                    // left-to-right input that is not full.
                    if (editor.InputDirection == CharMaskInputDirection.RightToLeft || editor.InputDirection == CharMaskInputDirection.LeftToRight && editor.IsFull)
                    {
                        if ((this.Modifiers & ModifierKeys.Shift) != ModifierKeys.Shift)
                        {
                            position = lastLiteralEnd;
                        }
                    }
                    else
                    {
                        position = last;
                    }
                }
                if ((this.Modifiers & ModifierKeys.Shift) != 0)
                {
                    if (position != editor.CaretIndex && position <= lastLiteralEnd && position >= CaretMoveAction.FindFirstLiteral(editor))
                    {
                        new ApplySelectionRange(editor.AnchorIndex, position).Execute(editor);
                    }
                }
                else if (editor.CaretIndex - editor.AnchorIndex != 0)
                {
                    int max = Math.Max(editor.AnchorIndex, editor.CaretIndex);
                    new ApplySelectionRange(max, max).Execute(editor);
                }
                else
                {
                    if (position != editor.CaretIndex)
                    {
                        editor.SelectByIndex(position, position);
                    }
                    this.RaiseExit(editor, exit);
                }
                editor.ScrollToCaret();
                editor.UpdateCaretVisual();
                editor.SetInsertEnabled(oldInsertMode);
                return true;
            }
            return false;
        }

        private void RaiseExit(MaskedTextEditor editor, bool exit)
        {
            if (editor.ExitOnLeftRightKey == ExitOnLeftRightKey.Both || editor.ExitOnLeftRightKey == ExitOnLeftRightKey.Right)
            {
                if (exit)
                {
                    if ((this.Modifiers & ModifierKeys.Control) == 0)
                    {
                        editor.RaiseKeyExit(new KeyExitEventArgs(ExitKey.Right));
                        return;
                    }
                    editor.RaiseKeyExit(new KeyExitEventArgs(ExitKey.CtrlRight));
                }
            }
        }
    }

    /// <summary>
    /// Home: the target is the first editing box, or value position 0 for a right-to-left value
    /// that is not full. The caret only moves left, never right, and true is returned even when
    /// nothing moved.
    /// </summary>
    private class MoveHomeAction : ModifiedEditAction
    {
        public MoveHomeAction(ModifierKeys modifiers)
            : base(modifiers)
        {
        }

        public override bool Execute(MaskedTextEditor editor)
        {
            if ((this.Modifiers & ModifierKeys.Alt) == 0)
            {
                int position = editor.CaretIndex;
                int target = 0;
                if (!editor.IsFull && editor.InputDirection == CharMaskInputDirection.RightToLeft)
                {
                    target = CaretMoveAction.ToCaretPosition(editor, 0, editor.InputDirection != CharMaskInputDirection.LeftToRight ? CharMaskKind.Left : CharMaskKind.Right);
                }
                else
                {
                    target = CaretMoveAction.FindFirstLiteral(editor);
                }
                if (target < 0)
                {
                    return false;
                }
                if (position > target)
                {
                    position = target;
                }
                bool changed = false;
                if ((this.Modifiers & ModifierKeys.Shift) != 0)
                {
                    if (position != editor.CaretIndex)
                    {
                        editor.SelectByIndex(editor.AnchorIndex, position);
                        changed = true;
                    }
                }
                else if (position != editor.CaretIndex || editor.AnchorIndex != editor.CaretIndex)
                {
                    editor.SelectByIndex(position, position);
                    changed = true;
                }
                if (changed)
                {
                    editor.ScrollToCaret();
                    editor.UpdateCaretVisual();
                }
                return true;
            }
            return false;
        }
    }

    /// <summary>
    /// End: the target is the gap after the last editing box when full or right-to-left, otherwise
    /// the end of the typed value. The caret only moves right.
    /// </summary>
    private class MoveEndAction : ModifiedEditAction
    {
        public MoveEndAction(ModifierKeys modifiers)
            : base(modifiers)
        {
        }

        public override bool Execute(MaskedTextEditor editor)
        {
            if ((this.Modifiers & ModifierKeys.Alt) == 0)
            {
                int position = editor.CaretIndex;
                int target = 0;
                if (editor.IsFull || editor.InputDirection == CharMaskInputDirection.RightToLeft)
                {
                    target = CaretMoveAction.FindLastLiteralEnd(editor);
                }
                else
                {
                    target = CaretMoveAction.ToCaretPosition(editor, editor.ValueLength, editor.InputDirection != CharMaskInputDirection.LeftToRight ? CharMaskKind.Left : CharMaskKind.Right);
                }
                if (target < 0)
                {
                    return false;
                }
                if (position < target)
                {
                    position = target;
                }
                bool changed = false;
                if ((this.Modifiers & ModifierKeys.Shift) != 0)
                {
                    if (position != editor.CaretIndex)
                    {
                        editor.SelectByIndex(editor.AnchorIndex, position);
                        changed = true;
                    }
                }
                else if (position != editor.CaretIndex || editor.AnchorIndex != editor.CaretIndex)
                {
                    editor.SelectByIndex(position, position);
                    changed = true;
                }
                if (changed)
                {
                    editor.ScrollToCaret();
                    editor.UpdateCaretVisual();
                }
                return true;
            }
            return false;
        }
    }

    /// <summary>
    /// Copies the selected value, with line breaks handled by mode, to the clipboard; refused while
    /// editing is locked.
    /// </summary>
    private class CopyAction : IEditAction
    {
        private KeyEventArgs _keyArgs;

        public CopyAction()
        {
        }

        public CopyAction(KeyEventArgs keyArgs)
        {
            this._keyArgs = keyArgs;
        }

        public virtual bool Execute(MaskedTextEditor editor)
        {
            if (editor.IsEditingLocked())
            {
                return false;
            }
            if (editor.CaretIndex - editor.AnchorIndex != 0)
            {
                string text = editor.GetFilteredSelectedText();
                if (string.IsNullOrEmpty(text))
                {
                    return false;
                }
                this.SetClipboardText(editor, text);
                return true;
            }
            return false;
        }

        [SecuritySafeCritical]
        private void SetClipboardText(MaskedTextEditor editor, string text)
        {
            ClipboardHelper.TrySetText(text, true, 10u, 100);
        }
    }

    /// <summary>
    /// Plain Insert flips the mode unless it is fixed. Right-to-left input then re-snaps the
    /// selection, because valid caret positions there depend on the mode.
    /// </summary>
    private class ToggleInsertAction : ModifiedEditAction
    {
        public ToggleInsertAction(ModifierKeys modifiers)
            : base(modifiers)
        {
        }

        public override bool Execute(MaskedTextEditor editor)
        {
            if (this.Modifiers == ModifierKeys.None)
            {
                if (editor.EditMode != EditMode.FixedInsert && editor.EditMode != EditMode.FixedOverwrite)
                {
                    editor.InsertMode = !editor.InsertMode;
                }
                if (editor.InputDirection == CharMaskInputDirection.RightToLeft)
                {
                    new ApplySelectionRange(editor.AnchorIndex, editor.CaretIndex).Execute(editor);
                }
                return true;
            }
            return false;
        }
    }

    /// <summary>
    /// Selects the single box under the point. A double click on or past an editing box beyond the
    /// typed text selects the last typed character when the value is not full. A click on a literal
    /// searches outward for the nearest editing box.
    /// </summary>
    private class SelectWordAction : IEditAction
    {
        private Point _point;

        public SelectWordAction(Point point)
        {
            this._point = point;
        }

        public virtual bool Execute(MaskedTextEditor editor)
        {
            int count = 0;
            foreach (CellEditorBase charbox in editor.CharBoxes)
            {
                if (charbox.SupportsEditing)
                {
                    count++;
                    break;
                }
            }
            if (count <= 0)
            {
                return false;
            }
            int index = editor.GetCharIndexBeforePoint(this._point);
            CharMaskKind kind = editor.InputDirection != CharMaskInputDirection.LeftToRight ? CharMaskKind.Left : CharMaskKind.Right;
            int caret = editor.ResolveCharBoxIndex(index, kind);
            // Example with 5 input boxes, left-to-right, value "12", click on box 4: the gap is 5,
            // the value end is gap 2, which is left of it, so caret becomes 2 and then 1,
            // selecting the box holding "2".
            if (editor.EditableLength > 0 && editor.CharBoxes[index].SupportsEditing)
            {
                int end = CaretMoveAction.ToCaretPosition(editor, editor.InputDirection == CharMaskInputDirection.LeftToRight ? editor.ValueLength : 0, kind);
                if (kind == CharMaskKind.Right)
                {
                    if (end < caret && !editor.IsFull)
                    {
                        caret = end;
                    }
                }
                else if (end > caret && !editor.IsFull)
                {
                    caret = end;
                }
                caret = editor.InputDirection == CharMaskInputDirection.LeftToRight ? caret - 1 : caret;
            }
            else if (!editor.CharBoxes[index].SupportsEditing)
            {
                // Searches in one direction, turns back at either end of the collection, and stops
                // once both ends have been reached.
                int step = kind == CharMaskKind.Left ? 1 : -1;
                bool hitStart = false;
                bool hitEnd = false;
                while (!(hitStart && hitEnd))
                {
                    index += step;
                    if (index >= editor.CharBoxes.Count)
                    {
                        hitEnd = true;
                        step = -step;
                        index = editor.CharBoxes.Count - 1;
                    }
                    if (index < 0)
                    {
                        hitStart = true;
                        step = -step;
                        index = 0;
                    }
                    if (editor.CharBoxes[index].SupportsEditing)
                    {
                        if (!hitEnd)
                        {
                            kind = kind != CharMaskKind.Left ? CharMaskKind.Left : CharMaskKind.Right;
                        }
                        if (editor.EditableLength == 0)
                        {
                            caret = editor.ResolveCharBoxIndex(index, kind);
                            break;
                        }
                        CharMaskKind direction = editor.InputDirection != CharMaskInputDirection.LeftToRight ? CharMaskKind.Left : CharMaskKind.Right;
                        int target = CaretMoveAction.ToCaretPosition(editor, CaretMoveAction.ToValuePosition(editor, caret, direction), direction);
                        int current = caret;
                        // When the value is not full and the found box lies beyond the typed
                        // characters, the selection snaps to the end of the value.
                        if (!editor.IsFull)
                        {
                            if (editor.InputDirection == CharMaskInputDirection.LeftToRight && target < current
                                || editor.InputDirection == CharMaskInputDirection.RightToLeft && target > current)
                            {
                                caret = editor.InputDirection == CharMaskInputDirection.LeftToRight ? target - 1 : target;
                                break;
                            }
                        }
                        int searchStep = current > target ? -1 : 1;
                        bool searching = true;
                        direction = current > target ? CharMaskKind.Left : CharMaskKind.Right;
                        int pos = current;
                        while (searching)
                        {
                            CellEditorBase charbox = editor.CharBoxes[editor.ResolveCharIndex(pos, direction)];
                            if (pos == target || charbox.SupportsTextInput)
                            {
                                caret = target;
                                searching = false;
                            }
                            if (charbox.SupportsEditing)
                            {
                                caret = editor.InputDirection == CharMaskInputDirection.LeftToRight && pos != CaretMoveAction.FindLastLiteralEnd(editor)
                                    || editor.InputDirection == CharMaskInputDirection.RightToLeft && pos != CaretMoveAction.FindLastLiteralEnd(editor)
                                    ? pos : pos - 1;
                                break;
                            }
                            pos += searchStep;
                        }
                        break;
                    }
                }
            }
            else
            {
                caret = editor.InputDirection == CharMaskInputDirection.LeftToRight ? caret - 1 : caret;
            }
            // Out-of-range results collapse the selection instead of selecting a box.
            if (caret > -1 && caret <= editor.CharBoxes.Count)
            {
                new ApplySelectionRange(caret, caret + 1).Execute(editor);
                editor.ScrollToCaret();
                editor.UpdateCaretVisual();
                return true;
            }
            ApplySelectionRange command = new ApplySelectionRange(caret, caret);
            command.Execute(editor);
            return false;
        }
    }

    /// <summary>
    /// Selects everything; when the value is not full the start is gap 0 rather than the marker,
    /// and ApplySelectionRange clamps both.
    /// </summary>
    private class SelectAllAction : IEditAction
    {
        public virtual bool Execute(MaskedTextEditor editor)
        {
            ApplySelectionRange command = new ApplySelectionRange(editor.IsFull ? int.MinValue : 0, int.MaxValue);
            return command.Execute(editor);
        }

        public SelectAllAction()
        {
        }
    }

    /// <summary>
    /// Ctrl selects everything; Shift extends from the anchor to the nearest gap; otherwise the
    /// selection collapses there. The editor is focused in every case.
    /// </summary>
    private class MouseSelectAction : ModifiedEditAction
    {
        private Point _point;

        public MouseSelectAction(ModifierKeys modifiers, Point point)
            : base(modifiers)
        {
            this._point = point;
        }

        public override bool Execute(MaskedTextEditor editor)
        {
            if ((this.Modifiers & ModifierKeys.Control) != 0)
            {
                editor.SelectAll();
                editor.FocusEditor();
                return true;
            }
            int index = editor.GetNearestIndexByCenter(this._point);
            ApplySelectionRange command;
            if ((this.Modifiers & ModifierKeys.Shift) != 0)
            {
                command = new ApplySelectionRange(editor.AnchorIndex, index);
            }
            else
            {
                command = new ApplySelectionRange(index, index);
            }
            bool result = command.Execute(editor);
            editor.FocusEditor();
            return result;
        }
    }

    /// <summary>
    /// Applies the stored range and returns true even when ApplySelectionRange changed nothing.
    /// </summary>
    private class SelectRangeAction : IEditAction
    {
        private int _start;
        private int _end;

        public SelectRangeAction()
        {
        }

        public SelectRangeAction(int start, int end)
        {
            this._start = start;
            this._end = end;
        }

        public virtual bool Execute(MaskedTextEditor editor)
        {
            ApplySelectionRange command = new ApplySelectionRange(this._start, this._end);
            command.Execute(editor);
            return true;
        }
    }

    /// <summary>
    /// Replaces the whole value with nothing; the isClear flag keeps Modified unchanged.
    /// </summary>
    private class ClearAction : IEditAction
    {
        public ClearAction()
        {
        }

        public virtual bool Execute(MaskedTextEditor editor)
        {
            return new CaretDirection(int.MinValue, int.MaxValue, string.Empty, true).Execute(editor);
        }
    }

    /// <summary>
    /// Moves the selection to a gap range after snapping each end to a valid caret position by
    /// round-tripping through value positions, so a gap among literal boxes lands next to the
    /// neighbouring input box. Without input boxes it does nothing and returns false.
    /// </summary>
    private class CaretMoveAction : IEditAction
    {
        private int _start;
        private int _end;

        internal int StartIndex
        {
            get
            {
                return this._start;
            }
        }

        internal int EndIndex
        {
            get
            {
                return this._end;
            }
        }

        public CaretMoveAction(int start, int end)
        {
            this._start = start;
            this._end = end;
        }

        public virtual bool Execute(MaskedTextEditor editor)
        {
            if (editor.EditableLength == 0)
            {
                return false;
            }
            CharMaskKind kind = editor.InputDirection != CharMaskInputDirection.LeftToRight ? CharMaskKind.Left : CharMaskKind.Right;
            // In right-to-left overwrite mode the side used depends on whether the end lies at or
            // past the gap after the last typed character.
            if (editor.InputDirection == CharMaskInputDirection.RightToLeft && !editor.InsertMode)
            {
                if (this.EndIndex >= ToCaretPosition(editor, editor.ValueLength, CharMaskKind.Right))
                {
                    kind = CharMaskKind.Left;
                }
                else
                {
                    kind = CharMaskKind.Right;
                }
            }
            int start = ToCaretPosition(editor, ToValuePosition(editor, this.StartIndex, kind), kind);
            int end = ToCaretPosition(editor, ToValuePosition(editor, this.EndIndex, kind), kind);
            if (editor.InputDirection == CharMaskInputDirection.RightToLeft && !editor.InsertMode)
            {
                int caret = editor.CaretIndex;
                if (caret < editor.AnchorIndex)
                {
                    caret = editor.AnchorIndex;
                }
                int valueEnd = ToCaretPosition(editor, editor.ValueLength, CharMaskKind.Left);
                if (caret != valueEnd)
                {
                    // Positions before the value end are moved right to the next input box, so
                    // overwrite always targets a real slot.
                    if (start < ToCaretPosition(editor, editor.ValueLength, CharMaskKind.Left))
                    {
                        int i = editor.ResolveCharIndex(start, CharMaskKind.Right);
                        for (; !editor.CharBoxes[i].SupportsTextInput && i < editor.CharBoxes.Count; i++)
                        {
                        }
                        start = editor.ResolveCharBoxIndex(i, CharMaskKind.Left);
                    }
                    if (end < ToCaretPosition(editor, editor.ValueLength, CharMaskKind.Left))
                    {
                        int i = editor.ResolveCharIndex(end, CharMaskKind.Right);
                        for (; !editor.CharBoxes[i].SupportsTextInput && i < editor.CharBoxes.Count; i++)
                        {
                        }
                        end = editor.ResolveCharBoxIndex(i, CharMaskKind.Left);
                    }
                }
                else if (this.EndIndex == caret)
                {
                    end = start = caret;
                }
                else
                {
                    int i = editor.ResolveCharIndex(this.EndIndex, CharMaskKind.Right);
                    if (i >= editor.CharBoxes.Count || i < 0)
                    {
                        start = caret;
                    }
                    else
                    {
                        // Searches right for an input box, turning back at the end of the
                        // collection; the caret is placed on that box's left side.
                        bool forward = true;
                        while (!editor.CharBoxes[i].SupportsTextInput)
                        {
                            i += forward ? 1 : -1;
                            if (i >= editor.CharBoxes.Count)
                            {
                                forward = false;
                                i = editor.CharBoxes.Count - 1;
                            }
                            if (i < 0)
                            {
                                forward = true;
                                i = 0;
                            }
                        }
                        end = start = editor.ResolveCharBoxIndex(i, CharMaskKind.Left);
                    }
                }
            }
            editor.SelectByIndex(start, end);
            editor.ScrollToCaret();
            editor.UpdateCaretVisual();
            return true;
        }

        /// <summary>
        /// Gap after the last box with SupportsEditing, literal or input; -1 when there is none.
        /// </summary>
        internal static int FindLastLiteralEnd(MaskedTextEditor editor)
        {
            for (int i = editor.CharBoxes.Count - 1; i >= 0; i--)
            {
                if (editor.CharBoxes[i].SupportsEditing)
                {
                    return i + 1;
                }
            }
            return -1;
        }

        /// <summary>
        /// Gap after the last input box; -1 when there is none.
        /// </summary>
        internal static int FindLastEditableEnd(MaskedTextEditor editor)
        {
            for (int i = editor.CharBoxes.Count - 1; i >= 0; i--)
            {
                if (editor.CharBoxes[i].SupportsTextInput)
                {
                    return i + 1;
                }
            }
            return -1;
        }

        /// <summary>
        /// Gap before the first box with SupportsEditing; -1 when there is none.
        /// </summary>
        internal static int FindFirstLiteral(MaskedTextEditor editor)
        {
            for (int i = 0; i < editor.CharBoxes.Count; i++)
            {
                if (editor.CharBoxes[i].SupportsEditing)
                {
                    return i;
                }
            }
            return -1;
        }

        /// <summary>
        /// Converts a caret gap to a value gap. It takes the box on the given side, maps it to a
        /// value index and, for a literal, keeps stepping the same way until an input box or an
        /// edge. Left then turns the character index into the gap after it. With the mask "(", #,
        /// #, #, ")", gap 2 with Right gives box 2 and value 1, and gap 1 with Left hits "(" then
        /// runs off the start, giving 0.
        /// </summary>
        public static int ToValuePosition(MaskedTextEditor editor, int position, CharMaskKind kind)
        {
            int index = editor.ResolveCharIndex(position, kind);
            int current = index;
            int offset = editor.GetEditableOffset(index);
            if (offset == int.MinValue)
            {
                return 0;
            }
            if (offset == int.MaxValue)
            {
                return editor.ValueLength;
            }
            if (offset == NonEditableIndex)
            {
                CharMaskKind direction = kind;
                while (current >= 0 && current <= editor.CharBoxes.Count)
                {
                    if (offset == int.MinValue)
                    {
                        return 0;
                    }
                    if (offset == int.MaxValue)
                    {
                        return editor.ValueLength;
                    }
                    if (offset != NonEditableIndex)
                    {
                        break;
                    }
                    if (direction == CharMaskKind.Right)
                    {
                        current++;
                    }
                    else
                    {
                        current--;
                    }
                    offset = editor.GetEditableOffset(current);
                }
            }
            return editor.ResolveValueIndex(offset, kind);
        }

        /// <summary>
        /// Converts a value gap to a caret gap. It finds the box of the nearest value character
        /// and, if that box is a literal, walks to an input box, counting skipped boxes. It then
        /// picks the side of that box, and left-to-right subtracts the skipped count. For the mask
        /// "(###)", value gap 1 gives gap 2, and value gap 3, the end, gives gap 4, after the third
        /// digit.
        /// </summary>
        public static int ToCaretPosition(MaskedTextEditor editor, int position, CharMaskKind kind)
        {
            int value = position;
            if (value == int.MaxValue)
            {
                value = editor.ValueLength;
            }
            if (value == int.MinValue)
            {
                value = 0;
            }
            int index = editor.GetCharBoxIndexForValue(editor.NormalizeEditableIndex(value, kind));
            int skipped = 0;
            int current = index;
            if (current == int.MinValue)
            {
                current = 0;
            }
            else if (current == int.MaxValue)
            {
                current = editor.CharBoxes.Count - 1;
            }
            if (editor.EditableLength > 0)
            {
                while (current >= 0 && current < editor.CharBoxes.Count)
                {
                    if (!editor.CharBoxes[current].SupportsTextInput)
                    {
                        skipped++;
                        if (kind == CharMaskKind.Right)
                        {
                            current--;
                        }
                        else
                        {
                            current++;
                        }
                    }
                    else
                    {
                        index = current;
                        break;
                    }
                }
                // The side flips so the gap lands before a character, except at a value end, where
                // it stays after the last character.
                if (kind == CharMaskKind.Left && (current != 0 || !editor.IsFull || position != 0))
                {
                    kind = CharMaskKind.Right;
                }
                else
                {
                    kind = value >= editor.EditableLength ? kind : CharMaskKind.Left;
                }
            }
            int result = editor.ResolveCharBoxIndex(index, kind);
            if (editor.InputDirection == CharMaskInputDirection.LeftToRight)
            {
                return result - skipped;
            }
            // A full right-to-left value at position 0 is never placed beyond the first input box.
            if (editor.IsFull && position == 0)
            {
                int first = 0;
                for (; first < editor.CharBoxes.Count && !editor.CharBoxes[first].SupportsTextInput; first++)
                {
                }
                if (result <= first)
                {
                    return result;
                }
                return first;
            }
            return result;
        }
    }

    /// <summary>
    /// Sets the selection after snapping both ends. It checks whether the range covers any
    /// non-empty editing box, resolves each end to a valid gap, clamps a full value to the editing
    /// boxes, keeps the original direction, and applies the result only when it differs from the
    /// current selection.
    /// </summary>
    private class ApplySelectionRange : CaretMoveAction
    {
        public ApplySelectionRange(int start, int end)
            : base(start, end)
        {
        }

        public override bool Execute(MaskedTextEditor editor)
        {
            int count = 0;
            foreach (CellEditorBase charbox in editor.CharBoxes)
            {
                if (charbox.SupportsEditing)
                {
                    count++;
                    break;
                }
            }
            if (count <= 0)
            {
                return false;
            }
            int start = this.StartIndex;
            int end = this.EndIndex;
            bool forward = true;
            if (start > end)
            {
                forward = false;
                int temp = end;
                end = start;
                start = temp;
            }
            bool hasContent = this.HasContentInRange(editor, start, end);
            int from = this.ResolveBoundary(editor, start, forward, hasContent, true);
            int firstLiteral = FindFirstLiteral(editor);
            if (editor.IsFull)
            {
                if (from < firstLiteral || start <= firstLiteral || start == int.MinValue)
                {
                    from = firstLiteral;
                }
            }
            int to = hasContent ? this.ResolveBoundary(editor, end, forward, hasContent, false) : from;
            int lastLiteralEnd = FindLastLiteralEnd(editor);
            if (to > lastLiteralEnd || end > lastLiteralEnd)
            {
                if (editor.InputDirection == CharMaskInputDirection.RightToLeft || editor.InputDirection == CharMaskInputDirection.LeftToRight && editor.IsFull)
                {
                    to = lastLiteralEnd;
                }
            }
            // A start after the end, or an empty range whose ends still differ, is refused without
            // changing anything.
            if (from > to || !hasContent && from != to)
            {
                return false;
            }
            if (this.StartIndex > this.EndIndex)
            {
                int temp = to;
                to = from;
                from = temp;
            }
            if (editor.CaretIndex != to || editor.AnchorIndex != from)
            {
                editor.SelectByIndex(from, to);
                editor.ScrollToCaret();
                editor.UpdateCaretVisual();
                return true;
            }
            return false;
        }

        /// <summary>
        /// True when any box between the gaps has SupportsEditing and shows text; literals count,
        /// so a range over "(" alone has content.
        /// </summary>
        private bool HasContentInRange(MaskedTextEditor editor, int start, int end)
        {
            int from = editor.ResolveCharIndex(start, CharMaskKind.Right);
            int to = editor.ResolveCharIndex(end, CharMaskKind.Left);
            if (from > to)
            {
                return false;
            }
            if (from >= editor.CharBoxes.Count)
            {
                from = editor.CharBoxes.Count - 1;
            }
            else if (from < 0)
            {
                from = 0;
            }
            if (to < 0)
            {
                to = 0;
            }
            if (to >= editor.CharBoxes.Count)
            {
                to = editor.CharBoxes.Count - 1;
            }
            for (; from <= to; from++)
            {
                if (editor.CharBoxes[from].SupportsEditing && editor.CharBoxes[from].ShownText != string.Empty)
                {
                    return true;
                }
            }
            return false;
        }

        /// <summary>
        /// Snaps one end of a selection to a valid gap. With no input boxes it searches outward for
        /// the nearest editing box. Otherwise it round-trips through value positions, then checks
        /// the boxes between the snapped and requested gaps. If none qualifies it searches outward
        /// for an editing box, choosing the side from the direction, insert mode, the content flag
        /// and which end is being resolved.
        /// </summary>
        private int ResolveBoundary(MaskedTextEditor editor, int position, bool forward, bool hasContent, bool isStart)
        {
            bool leftToRight = editor.InputDirection == CharMaskInputDirection.LeftToRight;
            bool rightToLeft = editor.InputDirection == CharMaskInputDirection.RightToLeft;
            int current = position;
            if (current == int.MaxValue)
            {
                current = editor.CharBoxes.Count;
            }
            else if (current == int.MinValue)
            {
                current = 0;
            }
            int result = current;
            if (editor.EditableLength <= 0)
            {
                bool hitStart = false;
                bool hitEnd = false;
                CharMaskKind kind = rightToLeft ? CharMaskKind.Left : CharMaskKind.Right;
                int step = kind == CharMaskKind.Left ? -1 : 1;
                while (!(hitStart && hitEnd))
                {
                    int index = editor.ResolveCharIndex(current, kind);
                    if (index < 0)
                    {
                        index = 0;
                        hitStart = true;
                        step = -step;
                    }
                    if (index >= editor.CharBoxes.Count)
                    {
                        index = editor.CharBoxes.Count - 1;
                        hitEnd = true;
                        step = -step;
                    }
                    if (editor.CharBoxes[index].SupportsEditing)
                    {
                        if (position == FindFirstLiteral(editor))
                        {
                            kind = CharMaskKind.Left;
                        }
                        else if (!hitEnd)
                        {
                            kind = kind != CharMaskKind.Left ? CharMaskKind.Left : CharMaskKind.Right;
                        }
                        return editor.ResolveCharBoxIndex(index, kind);
                    }
                    current += step;
                }
                if (kind != CharMaskKind.Left)
                {
                    return int.MaxValue;
                }
                return int.MinValue;
            }
            int valuePosition = ToValuePosition(editor, current, CharMaskKind.Right);
            result = ToCaretPosition(editor, valuePosition, editor.InputDirection != CharMaskInputDirection.LeftToRight ? CharMaskKind.Left : CharMaskKind.Right);
            bool searchForward = true;
            // The end of a left-to-right range and several right-to-left cases search backward, so
            // the end stays inside the content.
            if (isStart && !hasContent && rightToLeft && editor.InsertMode
                || !isStart && !forward && leftToRight
                || !isStart && hasContent && leftToRight
                || !isStart && hasContent && rightToLeft && editor.InsertMode
                || !isStart && this.StartIndex == this.EndIndex && !hasContent && rightToLeft && editor.InsertMode
                || !isStart && hasContent && rightToLeft && !editor.InsertMode)
            {
                searchForward = false;
            }
            CharMaskKind side = rightToLeft && editor.InsertMode ? CharMaskKind.Left : CharMaskKind.Right;
            for (int i = result; i != current; i = result > current ? i - 1 : i + 1)
            {
                if (i == result && (leftToRight ? result > current : result < current))
                {
                    continue;
                }
                int index = editor.ResolveCharIndex(i, side);
                if (index == int.MaxValue || index == int.MinValue)
                {
                    return result;
                }
                if (editor.CharBoxes[index].SupportsTextInput)
                {
                    // An empty input box ends a range with content at the nearest editing box
                    // before it; in right-to-left overwrite mode it moves to the next editing box
                    // instead.
                    if (editor.CharBoxes[index].ShownText == string.Empty)
                    {
                        if (hasContent)
                        {
                            int step = leftToRight ? -1 : 1;
                            index += step;
                            while (index > 0 && index < editor.CharBoxes.Count && !editor.CharBoxes[index].SupportsEditing)
                            {
                                index += step;
                            }
                            return editor.ResolveCharBoxIndex(index, !editor.InsertMode && rightToLeft ? CharMaskKind.Left : side);
                        }
                        if (rightToLeft && !editor.InsertMode)
                        {
                            index++;
                            for (; index < editor.CharBoxes.Count && !editor.CharBoxes[index].SupportsEditing; index++)
                            {
                            }
                            return editor.ResolveCharBoxIndex(index, CharMaskKind.Left);
                        }
                    }
                    return result;
                }
            }
            if (!forward && !isStart && leftToRight || isStart && hasContent && rightToLeft && editor.InsertMode)
            {
                side = side != CharMaskKind.Left ? CharMaskKind.Left : CharMaskKind.Right;
            }
            bool reachedStart = false;
            bool reachedEnd = false;
            int direction = searchForward ? 1 : -1;
            while (!reachedStart && !reachedEnd)
            {
                CharMaskKind lookup = current == editor.CharBoxes.Count ? CharMaskKind.Left : CharMaskKind.Right;
                lookup = current == 0 ? CharMaskKind.Right : lookup;
                if (!isStart && hasContent && rightToLeft && !editor.InsertMode
                    || (!isStart && hasContent || isStart && !hasContent) && (rightToLeft && editor.InsertMode)
                    || !isStart && leftToRight)
                {
                    lookup = CharMaskKind.Left;
                }
                int index = editor.ResolveCharIndex(current, lookup);
                if (index < 0)
                {
                    index = 0;
                    reachedStart = true;
                    direction = -direction;
                }
                if (index >= editor.CharBoxes.Count)
                {
                    index = editor.CharBoxes.Count - 1;
                    reachedEnd = true;
                    direction = -direction;
                }
                if (editor.CharBoxes[index].SupportsEditing)
                {
                    // In right-to-left overwrite mode an empty input box moves the boundary right
                    // to the next editing box.
                    if (rightToLeft && !editor.InsertMode && editor.CharBoxes[index].SupportsTextInput && editor.CharBoxes[index].ShownText == string.Empty)
                    {
                        index++;
                        for (; index < editor.CharBoxes.Count && !editor.CharBoxes[index].SupportsEditing; index++)
                        {
                        }
                        return editor.ResolveCharBoxIndex(index, CharMaskKind.Left);
                    }
                    if (!hasContent && position == editor.CharBoxes.Count && leftToRight
                        || !isStart && hasContent && leftToRight
                        || !hasContent && position > FindFirstLiteral(editor) && rightToLeft && editor.InsertMode
                        || position == editor.CharBoxes.Count && rightToLeft && !editor.InsertMode
                        || !isStart && hasContent && !editor.InsertMode && rightToLeft)
                    {
                        side = CharMaskKind.Right;
                    }
                    else if (isStart && hasContent && rightToLeft
                        || !isStart && this.StartIndex != this.EndIndex && !hasContent && rightToLeft && editor.InsertMode)
                    {
                        side = CharMaskKind.Left;
                    }
                    else if (current == FindFirstLiteral(editor))
                    {
                        side = CharMaskKind.Left;
                    }
                    else if (!reachedEnd)
                    {
                        side = side != CharMaskKind.Left ? CharMaskKind.Left : CharMaskKind.Right;
                    }
                    return editor.ResolveCharBoxIndex(index, side);
                }
                current += direction;
            }
            return result;
        }
    }

    /// <summary>
    /// Central edit: replaces a gap range with text, within capacity, after a cancellable
    /// TextChanging, then records undo, raises change events and places the caret. Every typing,
    /// deleting, pasting, undo and clear path ends here.
    /// </summary>
    private class CaretDirection : IEditAction
    {
        private int _start;
        private int _end;
        private bool _isClear;
        private string _text = string.Empty;
        /// <summary>
        /// When false, a cancelled TextChanging is ignored and the edit goes ahead.
        /// </summary>
        public bool honorCancel = true;

        public CaretDirection(int start, int end, string text, bool isClear)
        {
            this._start = start;
            this._end = end;
            this._isClear = isClear;
            if (text == null)
            {
                text = string.Empty;
            }
            this._text = text;
        }

        public CaretDirection(int start, int end, string text)
            : this(start, end, text, false)
        {
        }

        public virtual bool Execute(MaskedTextEditor editor)
        {
            ValueEventArgs args = new ValueEventArgs();
            // Without input boxes any edit is reported as overflow.
            if (editor.EditableLength == 0)
            {
                args.Value |= ButtonFlags.Overflow;
                ReportInvalidInput(editor, args);
                return false;
            }
            CharMaskKind kind = editor.InputDirection == CharMaskInputDirection.RightToLeft ? CharMaskKind.Left : CharMaskKind.Right;
            if (editor.InputDirection == CharMaskInputDirection.RightToLeft && !editor.InsertMode)
            {
                if (editor.CaretIndex >= CaretMoveAction.ToCaretPosition(editor, editor.ValueLength, CharMaskKind.Right))
                {
                    kind = CharMaskKind.Left;
                }
                else
                {
                    kind = CharMaskKind.Right;
                }
            }
            int valueStart = CaretMoveAction.ToValuePosition(editor, this._start, kind);
            // In right-to-left input a start at or before the first editing box means value
            // position 0.
            if (editor.InputDirection == CharMaskInputDirection.RightToLeft && this._start <= CaretMoveAction.FindFirstLiteral(editor))
            {
                valueStart = 0;
            }
            int valueEnd = CaretMoveAction.ToValuePosition(editor, this._end, kind);
            int from = valueStart > valueEnd ? valueEnd : valueStart;
            int to = valueStart > valueEnd ? valueStart : valueEnd;
            if (from == int.MaxValue)
            {
                from = editor.ValueLength;
            }
            else if (from == int.MinValue)
            {
                from = 0;
            }
            if (to == int.MaxValue)
            {
                to = editor.ValueLength;
            }
            else if (to == int.MinValue)
            {
                to = 0;
            }
            string oldValue = editor.Value;
            string removed = editor.GetValueSubstring(from, to);
            int caretValue = int.MaxValue;
            bool truncated = false;
            // Text that does not fit is cut to the free room, and the caret goes after the part
            // kept. Example: EditableLength 5, value "123", inserting "abcd" at value 1 with
            // nothing removed: caretValue is 1 + 5 - 3 + 0 = 3 and the text becomes "ab".
            if (editor.ValueLength - removed.Length + this._text.Length > editor.EditableLength)
            {
                caretValue = from + editor.EditableLength - editor.ValueLength + removed.Length;
                this._text = this._text.Substring(0, editor.EditableLength - editor.ValueLength + removed.Length);
                truncated = true;
            }
            else
            {
                caretValue = from + this._text.Length;
            }
            if (editor.ShouldRaiseTextChanging)
            {
                string newText;
                // The trial replace gives handlers the future text; a cancel stops before anything
                // changes.
                bool replaceable = editor.TestReplaceRange(from, to, this._text, out newText);
                if (replaceable && oldValue != newText)
                {
                    TextChangingEventArgs e = new TextChangingEventArgs(false, newText);
                    RaiseTextChangingEvent(editor, e);
                    if (e.Cancel && this.honorCancel)
                    {
                        return false;
                    }
                }
            }
            bool replaced = editor.ReplaceValueRange(from, to, this._text);
            // After truncation, ReplaceValueRange returns false only when nothing could be placed,
            // for example typing into a full value with nothing selected, which is reported as
            // overflow with nothing changed.
            if (truncated && !replaced)
            {
                args.Value |= ButtonFlags.Overflow;
                ReportInvalidInput(editor, args);
                return false;
            }
            CharMaskKind caretKind = editor.InputDirection == CharMaskInputDirection.RightToLeft ? CharMaskKind.Left : CharMaskKind.Right;
            if (editor.InputDirection == CharMaskInputDirection.RightToLeft && !editor.InsertMode)
            {
                if (editor.CaretIndex >= CaretMoveAction.ToCaretPosition(editor, editor.ValueLength, CharMaskKind.Right))
                {
                    caretKind = CharMaskKind.Left;
                }
                else if (editor.Text.Length != 0)
                {
                    caretKind = CharMaskKind.Right;
                }
                else
                {
                    caretKind = CharMaskKind.Left;
                }
            }
            int caret = CaretMoveAction.ToCaretPosition(editor, caretValue, caretKind);
            // Undo, Modified, the overflow report and the changed events run only when the value
            // really changed.
            if (oldValue != editor.Value)
            {
                this.RecordUndo(from, removed, editor.UndoManager);
                if (!this._isClear)
                {
                    editor.Modified = true;
                }
                if (truncated)
                {
                    args.Value |= ButtonFlags.Overflow;
                    ReportInvalidInput(editor, args);
                }
                NotifyTextChanged(editor);
                this.NotifyValueChanged(editor);
            }
            else if (truncated)
            {
                args.Value |= ButtonFlags.Overflow;
                ReportInvalidInput(editor, args);
            }
            // In left-to-right input, when the inserted text reaches capacity, the caret goes
            // after the last editing box instead of being snapped by CaretMoveAction.
            if (editor.EditableLength == caretValue && editor.InputDirection == CharMaskInputDirection.LeftToRight)
            {
                if (!truncated || replaced)
                {
                    int end = CaretMoveAction.FindLastLiteralEnd(editor);
                    editor.SelectByIndex(end, end);
                }
            }
            else
            {
                CaretMoveAction command = new CaretMoveAction(caret, caret);
                command.Execute(editor);
            }
            editor.ScrollToCaret();
            editor.UpdateCaretVisual();
            return true;
        }

        protected virtual void ReportInvalidInput(MaskedTextEditor editor, ValueEventArgs args)
        {
            editor.RaiseInvalidInput(args);
        }

        protected virtual void RaiseTextChangingEvent(MaskedTextEditor editor, TextChangingEventArgs e)
        {
            editor.RaiseTextChanging(e);
        }

        protected virtual void NotifyTextChanged(MaskedTextEditor editor)
        {
            editor.RaiseTextChanged(EventArgs.Empty);
        }

        private void NotifyValueChanged(MaskedTextEditor editor)
        {
            editor.RaiseValueChanged(EventArgs.Empty);
        }

        /// <summary>
        /// Replace stores the inserted length and the removed text, Delete the removed length and
        /// text, and Insert only the inserted length.
        /// </summary>
        private void RecordUndo(int start, string removed, Undo undo)
        {
            int removedLength = removed.Length;
            int insertedLength = this._text.Length;
            if (removedLength > 0 && insertedLength > 0)
            {
                undo.RecordAction(EditKind.Replace, start, insertedLength, removed);
                return;
            }
            if (removedLength > 0)
            {
                undo.RecordAction(EditKind.Delete, start, removedLength, removed);
                return;
            }
            if (insertedLength > 0)
            {
                undo.RecordAction(EditKind.Insert, start, insertedLength, string.Empty);
            }
        }
    }

    /// <summary>
    /// Routes mouse down and up on a GcCharMask to its editor; passing false registers nothing.
    /// </summary>
    private static class MouseBindingHelper
    {
        [SecuritySafeCritical]
        [SecurityCritical]
        public static void RegisterMouseHandlers(Type type, bool register)
        {
            if (register)
            {
                EventManager.RegisterClassHandler(type, Mouse.MouseDownEvent, new MouseButtonEventHandler(HandleMouseDown));
                EventManager.RegisterClassHandler(type, Mouse.MouseUpEvent, new MouseButtonEventHandler(HandleMouseUp));
            }
        }

        internal static void HandleMouseDown(object sender, MouseButtonEventArgs e)
        {
            // The sender is cast to GcCharMask, and the editor handles the event with the current
            // keyboard modifiers.
            GcCharMask owner = sender as GcCharMask;
            owner.Editor.HandleMouseDown(e, Keyboard.Modifiers);
        }

        internal static void HandleMouseUp(object sender, MouseButtonEventArgs e)
        {
            GcCharMask owner = sender as GcCharMask;
            owner.Editor.HandleMouseUp(e, Keyboard.Modifiers);
        }
    }

    /// <summary>
    /// Each action applies itself to an editor and reports whether it did anything; several callers
    /// ignore the result.
    /// </summary>
    private interface IEditAction
    {
        bool Execute(MaskedTextEditor editor);
    }
}
