/// <summary>
/// An EditAction that changes only the selection, to an explicit start and length.
/// </summary>
internal class SelectionAction : EditAction
{
  public SelectionAction(int index, int length)
  {
    this.CaretPlacement = CaretMode.Explicit;
    this.StartPosition = index;
    this.Length = length;
  }
}
