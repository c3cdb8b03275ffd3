/*
 * Holds editable text with a selection and routes every change through Execute. Execute raises
 * Executing, previews the change to raise a cancelable TextChanging, and then, unless the action
 * is canceled, raises Applied, computes the result and commits it, before raising Executed.
 * ApplyEdit works on a copy of the buffer: it clamps the range, applies the optional TextFilter,
 * widens insertions for overtyping and picks the new selection by CaretMode. It also records or
 * clears one-level undo through UndoManager. CommitEdit writes the resulting text and selection
 * and raises Finished, the action's completed handlers, TextChanged and SelectionChanged, in that
 * order.
 */
using GrapeCity.Windows.Views.Documents;
using GrapeCity.Wpf.SpreadSheet.CellType.Editors;
using System;
using System.Globalization;

internal class EditableText
{
  /// <summary>
  /// Line breaks that bound CountTextElements: the left count stops at the first of these chars,
  /// and the right count strips these strings.
  /// </summary>
  private static readonly char[] LineBreakChars = new char[]
  {
    '\r',
    '\n'
  };

  private static readonly string[] LineBreakStrings = new string[]
  {
    "\r",
    "\n"
  };

  private bool recordingEnabled = true;
  private int selectionStart;
  private int selectionLength;
  private TextBuffer buffer;
  /// <summary>
  /// Set while TextChanging handlers run, so edits they issue skip the preview and cannot raise the
  /// event again.
  /// </summary>
  private bool isRaisingTextChanging;
  /// <summary>
  /// True during the preview pass, so ApplyEdit neither records undo nor sets FilterChanged.
  /// </summary>
  private bool isPreviewing;
  private GrapeCity.Windows.Views.Documents.Undo undoManager;
  private EditableText.TextFilterHandler textFilter;

  public string Text
  {
    get
    {
      return this.Buffer.Text;
    }
    set
    {
      // Writes the buffer directly, with no undo, events or selection adjustment.
      this.Buffer.Text = value;
    }
  }

  public string this[int start, int length]
  {
    get
    {
      return this.Buffer[start, length];
    }
    set
    {
      this.Buffer[start, length] = value;
    }
  }

  public int SelectionStart
  {
    get
    {
      return this.selectionStart;
    }
    set
    {
      // Clamps to [0, Length] and shrinks the selection to fit, e.g. Length 5, start 4 and
      // SelectionLength 3 give SelectionLength 1.
      if (value < 0)
        value = 0;
      if (value > this.Length)
        value = this.Length;
      this.selectionStart = value;
      int num = this.Length - value;
      if (num >= this.SelectionLength)
        return;
      this.SelectionLength = num;
    }
  }

  public int SelectionLength
  {
    get
    {
      return this.selectionLength;
    }
    set
    {
      if (value < 0)
        value = 0;
      // The selection may not run past the end of the text, e.g. Length 5 and start 2 cap the
      // length at 3.
      int num = this.Length - this.SelectionStart;
      if (value > num)
        value = num;
      this.selectionLength = value;
    }
  }

  public string SelectedText
  {
    get
    {
      return this[this.SelectionStart, this.SelectionLength];
    }
    set
    {
      // The caret goes after the new text; the true clearHistory argument makes ApplyEdit clear
      // the undo history instead of recording this edit.
      ReplaceAction replace = new ReplaceAction(new TextRange(this.SelectionStart, this.SelectionLength, value), true, true, true, CaretMode.AfterContent);
      this.Execute(replace);
    }
  }

  public int Length
  {
    get
    {
      return this.Buffer.Length;
    }
  }

  public TextBuffer Buffer
  {
    get
    {
      if (this.buffer == null)
        this.buffer = new TextBuffer();
      return this.buffer;
    }
  }

  public bool RecordingEnabled
  {
    get
    {
      return this.recordingEnabled;
    }
    set
    {
      this.recordingEnabled = value;
    }
  }

  public GrapeCity.Windows.Views.Documents.Undo UndoManager
  {
    get
    {
      if (this.undoManager == null)
        this.undoManager = new GrapeCity.Windows.Views.Documents.Undo();
      return this.undoManager;
    }
  }

  public void SetText(string text)
  {
    // ApplyEdit clamps the int.MaxValue length to the whole text; the history is cleared, nothing
    // is recorded and the caret moves to 0.
    ReplaceAction replace = new ReplaceAction(new TextRange(0, int.MaxValue, text), true, true, false, CaretMode.Start);
    this.Execute(replace);
  }

  public void SelectRange(int start, int length)
  {
    SelectionAction selection = new SelectionAction(start, length);
    this.Execute(selection);
  }

  public void Insert(int index, string text)
  {
    ReplaceAction replace = new ReplaceAction(index, 0, text);
    this.Execute(replace);
  }

  public void Remove(int index, int length)
  {
    ReplaceAction replace = new ReplaceAction(index, length, string.Empty);
    this.Execute(replace);
  }

  public void Replace(int start, int length, string text)
  {
    ReplaceAction replace = new ReplaceAction(start, length, text);
    this.Execute(replace);
  }

  public void UndoLast()
  {
    if (!this.HasUndo())
      return;
    // TakeUndoAction marks the history invalid, so the restore records a fresh undo entry rather
    // than merging, and a further UndoLast reverses the restore.
    UndoRestoreAction restore = new UndoRestoreAction(this.UndoManager.TakeUndoAction());
    this.Execute(restore);
  }

  /// <summary>
  /// ApplyEdit runs twice for a ReplaceAction: once as a dry run in PreviewChange and once for real
  /// here. Executed is raised even when the action is canceled.
  /// </summary>
  public virtual void Execute(EditAction action)
  {
    this.OnExecuting(new EditActionEventArgs(action));
    this.PreviewChange(action);
    if (!action.IsCanceled)
    {
      this.OnApplied(new EditActionEventArgs(action));
      this.ApplyEdit(action);
      this.CommitEdit(action);
    }
    this.OnExecuted(new EditActionEventArgs(action));
  }

  public virtual void PreviewChange(EditAction action)
  {
    // Skipped when called from inside a TextChanging handler or while recording is off; only
    // non-empty replacements are previewed.
    if (this.isRaisingTextChanging || !this.RecordingEnabled)
      return;
    ReplaceAction replace = action as ReplaceAction;
    if (replace == null || replace.IsEmpty)
      return;
    this.isPreviewing = true;
    // Dry run: ApplyEdit fills action.Result from a buffer copy without recording undo.
    this.ApplyEdit(action);
    this.isPreviewing = false;
    if (!replace.HasChanged)
      return;
    TextChangingEventArgs e = new TextChangingEventArgs(false, action.Result.Text);
    this.OnTextChanging(e);
    // A handler's Cancel takes effect only when the action allows cancelling and the text would
    // actually change.
    if (!e.Cancel || !action.AllowCancel)
      return;
    action.IsCanceled = true;
  }

  /// <summary>
  /// Computes action.Result without changing the live text; CommitEdit applies it later.
  /// Non-replace actions keep the current text and only compute a selection.
  /// </summary>
  public virtual void ApplyEdit(EditAction action)
  {
    TextSnapshot snapshot = new TextSnapshot();
    string text1 = string.Empty;
    int start = this.SelectionStart;
    int length = this.SelectionLength;
    bool flag = false;
    ReplaceAction replace = action as ReplaceAction;
    if (replace != null && !replace.IsEmpty)
    {
      // Clamps the range to the text, e.g. Length 5 and Range(3, 10) give start 3 and length 2.
      start = replace.Range.Start > this.Length ? this.Length : replace.Range.Start;
      length = start + replace.Range.Length > this.Length ? this.Length - start : replace.Range.Length;
      int removeLength = -1;
      if (this.TextFilter != null)
      {
        // The filter may rewrite the inserted text and may set removeLength to choose the overtype
        // width itself.
        text1 = this.TextFilter(this.Text, replace, ref removeLength);
        if (!this.isPreviewing && text1 != replace.Range.Text)
          replace.FilterChanged = true;
      }
      else
        text1 = replace.Range.Text;
      TextBuffer copy = this.Buffer.Clone() as TextBuffer;
      // Overtype: an insertion replaces as many text elements as it adds, but none past the
      // current line. For example, "abc\ndef" with "XY" inserted at 1 removes "bc" and gives
      // "aXY\ndef".
      if (length == 0 && start < this.Length && replace.UsesTextElements)
      {
        if (removeLength < 0)
        {
          int num = Math.Min(this.CountTextElements(this.Text, start, true), this.CountTextElements(text1, 0, false));
          length = new StringInfo(this.Text.Substring(start)).SubstringByTextElements(0, num).Length;
        }
        else
          length = removeLength;
      }
      // When the filter empties non-empty input, nothing is removed and the selection is kept,
      // e.g. a rejected keystroke leaves the text and caret unchanged.
      if (!action.PreservesSelection && (replace.Range.Text.Length > 0 || replace.FilterChanged) && text1.Length == 0)
      {
        flag = true;
        if (length > 0)
          length = 0;
      }
      copy.Replace(start, length, text1);
      snapshot.Text = copy.Text;
      // CommitEdit writes the text only when this is true, and PreviewChange raises TextChanging
      // only then.
      replace.HasChanged = snapshot.Text != this.Text;
      if (replace.ClearsUndo)
        this.ClearUndo();
      else if (!this.isPreviewing && replace.IsUndoable)
        this.RecordUndo(start, length, text1);
    }
    else
      snapshot.Text = this.Text;
    switch (flag ? CaretMode.Preserve : action.CaretPlacement)
    {
      case CaretMode.AfterContent:
        snapshot.SelectionStart = start + text1.Length;
        snapshot.SelectionLength = 0;
        break;
      case CaretMode.SelectContent:
        snapshot.SelectionStart = start;
        snapshot.SelectionLength = text1.Length;
        break;
      case CaretMode.Preserve:
        snapshot.SelectionStart = this.SelectionStart;
        snapshot.SelectionLength = this.SelectionLength;
        break;
      case CaretMode.End:
        snapshot.SelectionStart = snapshot.Text.Length;
        snapshot.SelectionLength = 0;
        break;
      case CaretMode.Start:
        snapshot.SelectionStart = 0;
        snapshot.SelectionLength = 0;
        break;
      case CaretMode.Explicit:
        snapshot.SelectionStart = action.StartPosition;
        snapshot.SelectionLength = action.Length;
        break;
    }
    // Keeps any caret mode, including Explicit values from SelectRange, inside the new text.
    if (snapshot.SelectionStart > snapshot.Text.Length)
      snapshot.SelectionStart = snapshot.Text.Length;
    if (snapshot.SelectionStart + snapshot.SelectionLength > snapshot.Text.Length)
      snapshot.SelectionLength = snapshot.Text.Length - snapshot.SelectionStart;
    if (replace != null)
      replace.SelectionMoved = snapshot.SelectionStart != this.SelectionStart || snapshot.SelectionLength != this.SelectionLength;
    action.Result = snapshot;
  }

  public virtual void CommitEdit(EditAction action)
  {
    bool flag1 = false;
    bool flag2 = false;
    ReplaceAction replace = action as ReplaceAction;
    if (replace != null && replace.HasChanged)
    {
      flag1 = true;
      // The text is written before the selection, so the selection setters clamp against the new
      // length.
      this.Text = replace.Result.Text;
    }
    if (action.Result.SelectionStart != this.SelectionStart || action.Result.SelectionLength != this.SelectionLength)
    {
      flag2 = true;
      this.SelectionStart = action.Result.SelectionStart;
      this.SelectionLength = action.Result.SelectionLength;
    }
    // Event order: Finished, then the action's completed handlers, then TextChanged and
    // SelectionChanged, each raised only when its part changed.
    this.OnFinished(new EditActionEventArgs(action));
    if (action.completedHandlers != null)
      action.completedHandlers(action, EventArgs.Empty);
    if (flag1)
      this.OnTextChanged(EventArgs.Empty);
    if (!flag2)
      return;
    this.OnSelectionChanged(EventArgs.Empty);
  }

  /// <summary>
  /// With getLeft, counts text elements from index up to the first CR or LF, or to the end if there
  /// is none; otherwise counts the elements of the whole text after removing the CR and LF
  /// characters.
  /// </summary>
  private int CountTextElements(string text, int index, bool getLeft)
  {
    int num1 = 0;
    if (getLeft)
    {
      int length = text.IndexOfAny(EditableText.LineBreakChars, index) - index;
      if (length >= 0)
      {
        StringInfo stringInfo = new StringInfo(text.Substring(index, length));
        num1 = stringInfo.LengthInTextElements;
      }
      else
      {
        StringInfo stringInfo = new StringInfo(text.Substring(index));
        num1 = stringInfo.LengthInTextElements;
      }
    }
    else
    {
      string text1 = text;
      for (int index1 = 0; index1 < EditableText.LineBreakStrings.Length; ++index1)
        text1 = text1.Replace(EditableText.LineBreakStrings[index1], string.Empty);
      StringInfo stringInfo = new StringInfo(text1);
      num1 = stringInfo.LengthInTextElements;
    }
    return num1;
  }

  public virtual bool HasUndo()
  {
    return this.UndoManager.CanUndo;
  }

  public virtual void ClearUndo()
  {
    this.UndoManager.ClearHistory();
  }

  /// <summary>
  /// Runs before CommitEdit, so this[start, length] still reads the text being replaced. "hello"
  /// with (1, 2, "XYZ") records Overwrite(1, 3, "el"); a pure insert records only its position and
  /// length; a pure removal records the removed text.
  /// </summary>
  private void RecordUndo(int start, int length, string text)
  {
    if (length != 0)
    {
      if (text.Length > 0)
        this.UndoManager.RecordAction(EditKind.Overwrite, start, text.Length, this[start, length]);
      else
        this.UndoManager.RecordAction(EditKind.Delete, start, length, this[start, length]);
    }
    else
      this.UndoManager.RecordAction(EditKind.Insert, start, text.Length, string.Empty);
  }

  public event TextChangingEventHandler TextChanging;

  protected virtual void OnTextChanging(TextChangingEventArgs e)
  {
    // The flag stays set for the whole handler call and is cleared in finally, even if a handler
    // throws.
    this.isRaisingTextChanging = true;
    try
    {
      if (this.TextChanging == null)
        return;
      this.TextChanging(this, e);
    }
    finally
    {
      this.isRaisingTextChanging = false;
    }
  }

  public event EventHandler TextChanged;

  protected virtual void OnTextChanged(EventArgs e)
  {
    if (this.TextChanged == null)
      return;
    this.TextChanged(this, e);
  }

  public event EventHandler SelectionChanged;

  protected virtual void OnSelectionChanged(EventArgs args)
  {
    if (this.SelectionChanged == null)
      return;
    this.SelectionChanged(this, args);
  }

  public event EditActionHandler Executing;

  public event EditActionHandler Executed;

  protected virtual void OnExecuting(EditActionEventArgs args)
  {
    if (this.Executing == null)
      return;
    this.Executing(this, args);
  }

  protected virtual void OnExecuted(EditActionEventArgs args)
  {
    if (this.Executed == null)
      return;
    this.Executed(this, args);
  }

  public event EditActionHandler Applied;

  public event EditActionHandler Finished;

  protected virtual void OnApplied(EditActionEventArgs args)
  {
    if (this.Applied == null)
      return;
    this.Applied(this, args);
  }

  protected virtual void OnFinished(EditActionEventArgs e)
  {
    if (this.Finished == null)
      return;
    this.Finished(this, e);
  }

  public EditableText.TextFilterHandler TextFilter
  {
    get
    {
      return this.textFilter;
    }
    set
    {
      this.textFilter = value;
    }
  }

  public delegate string TextFilterHandler(
    string originalText,
    ReplaceAction action,
    ref int removeLength);
}
