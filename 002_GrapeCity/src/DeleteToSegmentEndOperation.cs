/*
 * Deletes from the caret to the end of a segment. When read-only, the selection is extended from
 * SelectionEnd to CharPosition(-1, target.Length). When editable, the caret is moved past segment
 * 2 into the fraction where needed. The code then advances one position and extends the selection
 * to the full length of the segment it lands in. It removes the selected span, or an existing
 * non-empty selection.
 */
using GrapeCity.Windows.Text;
using System.Collections.Generic;

internal class DeleteToSegmentEndOperation : CommandBase
{
    public DeleteToSegmentEndOperation() : base() { }
    public override void Execute(ActionTarget target, OperationContext context)
    {
        if (target.SelectionStart == target.SelectionEnd)
        {
            if (target.IsReadOnly)
            {
                target.SetSelection(target.SelectionEnd, new CharPosition(-1, target.Length));
            }
            else
            {
                CharPosition charPosition = target.SelectionStart;
                SignedNumericEditor editor = (SignedNumericEditor)target;
                if (CharPosition.GetAbsoluteOffset(charPosition, target) == editor.Text.Length && !(string.IsNullOrEmpty(editor.Text) && editor.Value == 0m))
                {
                    return;
                }
                // From segment 2 or the end of the integer digits, the deletion targets the
                // fraction segment instead.
                if (charPosition.SegmentIndex == 2 || (charPosition.SegmentIndex == 1 && charPosition.Offset == editor.IntegerPart.Length))
                {
                    charPosition = new CharPosition(3, 0);
                }
                charPosition = CursorNavigator.GetNextPosition(target, charPosition);
                // Takes the end of whichever segment the next position falls in. For example, a
                // next position of (3,1) in a 4-character fraction becomes (3,4).
                charPosition = new CharPosition(charPosition.SegmentIndex, target.Fields[charPosition.SegmentIndex].Length);

                target.SetSelection(charPosition, target.SelectionEnd);
            }
            context.OperationResult |= target.Remove();
        }
        else
        {
            context.OperationResult |= target.Remove();
        }
    }
}
