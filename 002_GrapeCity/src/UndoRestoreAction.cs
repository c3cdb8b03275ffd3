/*
 * Turns a stored UndoAction into a replacement that puts the saved text back and selects it.
 */
using GrapeCity.Windows.Views.Documents;

internal class UndoRestoreAction : ReplaceAction
{
  public UndoRestoreAction(UndoAction undoAction)
  {
    this.CaretPlacement = CaretMode.SelectContent;
    this.Range = new TextRange(undoAction.Start, undoAction.Kind == EditKind.Delete ? 0 : undoAction.Length, undoAction.Text);
  }
}
