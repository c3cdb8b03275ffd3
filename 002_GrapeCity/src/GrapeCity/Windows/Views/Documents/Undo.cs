/*
 * Keeps a single-level undo history: one UndoAction that describes the last edit or run of merged
 * edits. RecordAction first tries TryMerge, which extends the stored action in place when the new
 * edit continues it, for example typing or backspacing over neighbouring characters. Otherwise it
 * replaces the stored action. TakeUndoAction hands out the stored action and marks the history
 * invalid, so the next recorded edit starts a fresh entry. When the history is disabled, nothing
 * is recorded and TakeUndoAction returns a blank action.
 */
namespace GrapeCity.Windows.Views.Documents
{
  using System;

  [Serializable]
  internal class Undo
  {
    private bool _merge = true;
    private bool _enabled = true;
    /// <summary>
    /// The only stored entry; TryMerge edits this object in place.
    /// </summary>
    private UndoAction _undoActionHistory = new UndoAction();
    /// <summary>
    /// True when the stored entry may be undone or merged into; cleared by ClearHistory and
    /// TakeUndoAction.
    /// </summary>
    private bool _isValid;

    public bool Enable
    {
      get
      {
        return this._enabled;
      }
      set
      {
        this._enabled = value;
      }
    }

    public bool IsMerged
    {
      get
      {
        return this._merge;
      }
      set
      {
        this._merge = value;
      }
    }

    public bool CanUndo
    {
      get
      {
        return this._isValid;
      }
    }

    public void ClearHistory()
    {
      this._undoActionHistory.Clear();
      this._isValid = false;
    }

    public void RecordAction(EditKind action, int start, int length, string text)
    {
      if (!this._enabled)
        return;
      // A successful merge has already updated the stored entry, so nothing else changes.
      if (this._merge && this.TryMerge(this._undoActionHistory, new UndoAction(start, length, action, text)))
        return;
      this._isValid = true;
      this._undoActionHistory = new UndoAction(start, length, action, text);
    }

    public UndoAction TakeUndoAction()
    {
      if (!this._enabled)
        return new UndoAction();
      // The returned object stays the stored entry, but with the history invalid it will not be
      // merged into again.
      this._isValid = false;
      return this._undoActionHistory;
    }

    /// <summary>
    /// Only merges into a valid history, mutating nextAction when newAction continues it. Unlisted
    /// pairs, such as Insert followed by Delete, return false.
    /// </summary>
    public bool TryMerge(UndoAction nextAction, UndoAction newAction)
    {
      if (!this._isValid)
        return false;
      switch (nextAction.Kind)
      {
        case EditKind.Insert:
          if (newAction.Kind == EditKind.Insert)
          {
            if (nextAction.Start == newAction.Start)
            {
              nextAction.Length += newAction.Length;
              return true;
            }
            // Typing: Insert(3,1) then Insert(4,1) becomes Insert(3,2), since 3 + 1 equals 4.
            if (nextAction.Start + nextAction.Length == newAction.Start)
            {
              nextAction.Length += newAction.Length;
              return true;
            }
          }
          break;
        case EditKind.Delete:
          switch (newAction.Kind)
          {
            case EditKind.Insert:
              // A deletion followed by typing at the same place becomes a Replace that keeps the
              // deleted text and covers the inserted length.
              if (nextAction.Start == newAction.Start)
              {
                nextAction.Kind = EditKind.Replace;
                nextAction.Length = newAction.Length;
                return true;
              }
              break;
            case EditKind.Delete:
              // Forward delete at the same position appends the removed text, e.g. deleting "b"
              // then "c" at 1 gives Text "bc" and Length 2.
              if (nextAction.Start == newAction.Start)
              {
                nextAction.Text += newAction.Text;
                nextAction.Length += newAction.Length;
                return true;
              }
              // Backspace: Delete(5,1,"e") then Delete(4,1,"l") becomes Delete(4,2,"le").
              if (nextAction.Start == newAction.Start + newAction.Length)
              {
                nextAction.Text = newAction.Text + nextAction.Text;
                nextAction.Start = newAction.Start;
                nextAction.Length += newAction.Length;
                return true;
              }
              break;
            case EditKind.Replace:
            case EditKind.Overwrite:
              // Here Length takes the new action's length, not the sum.
              if (nextAction.Start == newAction.Start)
              {
                nextAction.Kind = EditKind.Replace;
                nextAction.Text += newAction.Text;
                nextAction.Length = newAction.Length;
                return true;
              }
              if (nextAction.Start == newAction.Start + newAction.Length)
              {
                nextAction.Kind = EditKind.Replace;
                nextAction.Text = newAction.Text + nextAction.Text;
                nextAction.Start = newAction.Start;
                nextAction.Length = newAction.Length;
                return true;
              }
              break;
          }
          break;
        case EditKind.Replace:
        case EditKind.Overwrite:
          switch (newAction.Kind)
          {
            case EditKind.Insert:
              if (nextAction.Start + nextAction.Length == newAction.Start)
              {
                nextAction.Length += newAction.Length;
                return true;
              }
              if (nextAction.Start == newAction.Start)
              {
                nextAction.Length += newAction.Length;
                return true;
              }
              break;
            case EditKind.Replace:
            case EditKind.Overwrite:
              // Consecutive overwrites, either after the stored range or just before it, extend it
              // and join the saved text in document order.
              if (nextAction.Start + nextAction.Length == newAction.Start)
              {
                nextAction.Text += newAction.Text;
                nextAction.Length += newAction.Length;
                return true;
              }
              if (nextAction.Start == newAction.Start + newAction.Length)
              {
                nextAction.Text = newAction.Text + nextAction.Text;
                nextAction.Start = newAction.Start;
                nextAction.Length += newAction.Length;
                return true;
              }
              break;
          }
          break;
      }
      return false;
    }
  }
}
