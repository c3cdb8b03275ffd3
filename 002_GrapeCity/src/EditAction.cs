/*
 * Describes one edit request that EditableText.Execute previews, applies and commits. It holds the
 * cancel flags, the caret rule with its explicit start and length, and the TextSnapshot result
 * that ApplyEdit fills and CommitEdit reads. ReplaceAction and SelectionAction derive from it.
 */
using System;

internal class EditAction
{
  /// <summary>
  /// Defaults to true; when false, PreviewChange ignores a Cancel set by TextChanging handlers.
  /// </summary>
  private bool allowCancel = true;
  private bool isCanceled;
  private bool preservesSelection;
  private CaretMode caretPlacement;
  private int startPosition;
  private int length;
  /// <summary>
  /// Proposed text and selection, written by ApplyEdit and applied by CommitEdit.
  /// </summary>
  private TextSnapshot result;
  /// <summary>
  /// Invoked directly by EditableText.CommitEdit after the Finished event, with the action as
  /// sender.
  /// </summary>
  public EventHandler completedHandlers;

  public bool AllowCancel
  {
    get
    {
      return this.allowCancel;
    }
    set
    {
      this.allowCancel = value;
    }
  }

  public bool IsCanceled
  {
    get
    {
      return this.isCanceled;
    }
    set
    {
      this.isCanceled = value;
    }
  }

  public bool PreservesSelection
  {
    get
    {
      return this.preservesSelection;
    }
    set
    {
      this.preservesSelection = value;
    }
  }

  public CaretMode CaretPlacement
  {
    get
    {
      return this.caretPlacement;
    }
    set
    {
      this.caretPlacement = value;
    }
  }

  public int StartPosition
  {
    get
    {
      return this.startPosition;
    }
    set
    {
      this.startPosition = value;
    }
  }

  public int Length
  {
    get
    {
      return this.length;
    }
    set
    {
      this.length = value;
    }
  }

  public TextSnapshot Result
  {
    get
    {
      return this.result;
    }
    set
    {
      this.result = value;
    }
  }

  protected virtual void OnCompleted(EventArgs e)
  {
    if (this.completedHandlers == null)
      return;
    this.completedHandlers(this, e);
  }
}
