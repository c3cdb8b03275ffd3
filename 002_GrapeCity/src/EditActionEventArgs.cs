/*
 * Carries the EditAction through the Executing, Applied, Finished and Executed events of
 * EditableText.
 */
using System;

internal class EditActionEventArgs : EventArgs
{
  private EditAction action;

  public EditAction Action
  {
    get
    {
      return this.action;
    }
    set
    {
      this.action = value;
    }
  }

  public EditActionEventArgs(EditAction action)
  {
    this.Action = action;
  }
}
