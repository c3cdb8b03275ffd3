/*
 * Deletes backward. With a collapsed caret it extends the selection from the caret to the previous
 * position and removes it; otherwise it removes the current selection. Each removal result is
 * OR-ed into the context.
 */
using GrapeCity.Windows.Text;

internal class DeleteCommand : CommandBase
{
    public DeleteCommand()
    {
    }

    public override void Execute(ActionTarget t, OperationContext c)
    {
        if (t.SelectionStart == t.SelectionEnd)
        {
            CharPosition selectionEnd = t.SelectionEnd;
            if (t.IsReadOnly)
            {
                // Read-only targets stop at offset 0 of the caret's segment.
                if (selectionEnd.Offset <= 0)
                    return;
            }
            else
            {
                // Editable targets stop only at the document start, segment 0 offset 0; the cast
                // below throws unless the target is a SelectionAwareDocument.
                if (selectionEnd.SegmentIndex == 0 && selectionEnd.Offset == 0)
                    return;
                SelectionAwareDocument document = (SelectionAwareDocument)t;
                if (document.IsAutoSelect)
                {
                    ISegment segment = document._segments[document.SelectionEnd.SegmentIndex];
                    if (segment != null && segment.Status == SegmentStatus.Empty)
                        selectionEnd = new CharPosition(t.SelectionEnd.SegmentIndex, 0);
                }
            }
            CharPosition first = CursorNavigator.GetPreviousPosition(t, selectionEnd);
            t.SetSelection(t.SelectionStart, first);
            c.OperationResult |= t.Remove();
        }
        else
        {
            c.OperationResult |= t.Remove();
        }
    }
}
