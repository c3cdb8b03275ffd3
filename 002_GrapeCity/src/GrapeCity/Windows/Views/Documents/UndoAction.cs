/*
 * Describes one undoable edit: its kind, the start and length of the affected range, and the text
 * needed to restore it. Undo keeps one of these and merges later edits into it. UndoRestoreAction
 * turns it back into a replacement.
 */
namespace GrapeCity.Windows.Views.Documents
{
  using System;

  [Serializable]
  internal class UndoAction
  {
    public string _text = string.Empty;
    /// <summary>
    /// Start and length are -1 in a blank or cleared action.
    /// </summary>
    public int _start = -1;
    public int _length = -1;
    public EditKind _action;

    internal EditKind Kind
    {
      get
      {
        return this._action;
      }
      set
      {
        this._action = value;
      }
    }

    internal string Text
    {
      get
      {
        return this._text;
      }
      set
      {
        this._text = value;
      }
    }

    internal int Start
    {
      get
      {
        return this._start;
      }
      set
      {
        this._start = value;
      }
    }

    internal int Length
    {
      get
      {
        return this._length;
      }
      set
      {
        this._length = value;
      }
    }

    public UndoAction()
    {
    }

    public UndoAction(int start, int length, EditKind kind, string text)
    {
      if (length > 0)
      {
        this.Start = start;
        this.Length = length;
      }
      else
      {
        // A negative length is normalised to a forward range, e.g. start 5 and length -2 become
        // start 3 and length 2.
        this.Start = start + length;
        this.Length = -length;
      }
      this.Kind = kind;
      this.Text = text;
    }

    public void Clear()
    {
      // Resets to the blank state, with no text and both positions at -1.
      this.Kind = EditKind.Empty;
      this.Start = -1;
      this.Length = -1;
      this.Text = string.Empty;
    }

    public void AppendText(string previousText, string newText)
    {
      this.Text = previousText + newText;
    }
  }
}
