/*
 * Deletes from the caret back to the start of a segment in the signed numeric editor. From segment
 * 2, or from the start of segment 3, it retreats to the end of the integer part when a fraction
 * exists. It then steps back one position and takes offset 0 of that segment as the selection's
 * far end. It removes the selected span, or an existing non-empty selection, and ORs the result
 * into the context.
 */
using GrapeCity.Windows.Text;
using System.Collections.Generic;

internal class RemoveToSegmentStartOperation : CommandBase
{
    public RemoveToSegmentStartOperation(): base() { }
    public override void Execute(ActionTarget target, OperationContext context)
    {
        if (target.SelectionStart == target.SelectionEnd)
        {
            CharPosition charPosition = target.SelectionStart < target.SelectionEnd ? target.SelectionStart : target.SelectionEnd;
            if (charPosition.SegmentIndex == 0 && charPosition.Offset == 0)
            {
                return;
            }

            SignedNumericEditor editor = (SignedNumericEditor)target;

            // At absolute offset 0 nothing lies before the caret, except in the empty, zero-valued
            // state.
            if (CharPosition.GetAbsoluteOffset(charPosition, target) == 0 && !(string.IsNullOrEmpty(editor.Text) && editor.Value == 0m))
            {
                return;
            }
            if ((charPosition.SegmentIndex == 2 && charPosition.Offset > 0) || (charPosition.SegmentIndex == 3 && charPosition.Offset == 0))
            {
                if (!string.IsNullOrEmpty(editor.FractionPart.Text))
                {
                    charPosition = new CharPosition(1, editor.IntegerPart.Length);
                }
            }
            charPosition = CursorNavigator.GetPreviousPosition(target, charPosition);
            // For example, a previous position of (1,3) becomes (1,0), so the whole stretch of
            // that segment before the caret is removed.
            charPosition = new CharPosition(charPosition.SegmentIndex, 0);
            target.SetSelection(target.SelectionStart, charPosition);
        }
        context.OperationResult |= target.Remove();
    }
}
