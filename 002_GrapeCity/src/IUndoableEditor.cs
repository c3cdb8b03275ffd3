/// <summary>
/// An editor with a one-step undo.
/// </summary>
internal interface IUndoableEditor
{
    bool UndoEnabled { get; set; }

    bool HasPendingUndo { get; }

    void ToggleUndo();

    void ClearUndo();
}
