/// <summary>
/// An EditAction that replaces Range.Length characters at Range.Start with Range.Text. Its flags
/// control cancelling, undo recording or clearing, selection preservation and overtyping by text
/// elements. EditableText.ApplyEdit reads these flags and writes back HasChanged, FilterChanged and
/// SelectionMoved.
/// </summary>
internal class ReplaceAction : EditAction
{
  private bool filterChanged;
  private bool hasChanged;
  private bool selectionMoved;
  private bool isUndoable;
  private bool clearsUndo;
  private TextRange range;
  /// <summary>
  /// When set, an insertion with no removal length overtypes existing text elements in ApplyEdit.
  /// </summary>
  private bool usesTextElements;

  public bool IsEmpty
  {
    get
    {
      // A zero-length range with no text is a no-op that preview and apply skip.
      return this.Range.IsEmpty;
    }
  }

  /// <summary>
  /// Set by ApplyEdit when the TextFilter returned text differing from Range.Text.
  /// </summary>
  public bool FilterChanged
  {
    get
    {
      return this.filterChanged;
    }
    set
    {
      this.filterChanged = value;
    }
  }

  public bool HasChanged
  {
    get
    {
      return this.hasChanged;
    }
    set
    {
      this.hasChanged = value;
    }
  }

  /// <summary>
  /// Set by ApplyEdit when the computed selection differs from the current one.
  /// </summary>
  public bool SelectionMoved
  {
    get
    {
      return this.selectionMoved;
    }
    set
    {
      this.selectionMoved = value;
    }
  }

  public bool IsUndoable
  {
    get
    {
      return this.isUndoable;
    }
    set
    {
      this.isUndoable = value;
    }
  }

  public bool ClearsUndo
  {
    get
    {
      return this.clearsUndo;
    }
    set
    {
      this.clearsUndo = value;
    }
  }

  public TextRange Range
  {
    get
    {
      if (this.range == null)
        this.range = new TextRange();
      return this.range;
    }
    set
    {
      this.range = value;
    }
  }

  public bool UsesTextElements
  {
    get
    {
      return this.usesTextElements;
    }
    set
    {
      this.usesTextElements = value;
    }
  }

  public ReplaceAction()
  {
    // CaretPlacement is left at its default here; UndoRestoreAction sets it after calling this.
    this.AllowCancel = true;
    this.IsUndoable = true;
  }

  public ReplaceAction(int index, int removeLength, string text)
    : this(new TextRange(index, removeLength, text))
  {
  }

  public ReplaceAction(TextRange insert)
  {
    this.Range = insert;
    this.CaretPlacement = CaretMode.AfterContent;
    this.AllowCancel = true;
    this.IsUndoable = true;
  }

  public ReplaceAction(
    TextRange insert,
    bool allowCancel,
    bool clearHistory,
    bool isEnableUndo,
    CaretMode caretPositionType)
  {
    this.Range = insert;
    this.AllowCancel = allowCancel;
    // The one clearHistory argument sets both PreservesSelection and ClearsUndo.
    this.PreservesSelection = clearHistory;
    this.CaretPlacement = caretPositionType;
    this.IsUndoable = isEnableUndo;
    this.ClearsUndo = clearHistory;
  }
}
