/*
 * Implements forward Delete for the signed numeric editor. With a collapsed caret, it selects from
 * the caret to the next position and removes that span. At the end of the integer part, or in
 * segment 2, it instead deletes the first fraction character and leaves the caret where it was. A
 * group separator just ahead of the caret is stepped over. Each Remove result is OR-ed into the
 * context.
 */
using GrapeCity.Windows.Text;
using System.Collections.Generic;

internal class DeleteForwardOperation : CommandBase
{
    public DeleteForwardOperation():base() { }
    public override void Execute(ActionTarget target, OperationContext context)
    {
        if (target.SelectionStart == target.SelectionEnd)
        {
            CharPosition charPosition = target.SelectionStart;
            CharPosition charPos = target.SelectionEnd;

            SignedNumericEditor editor = (SignedNumericEditor)target;

            // A caret already at the end of the text has nothing ahead of it, except in the empty,
            // zero-valued state.
            if (CharPosition.GetAbsoluteOffset(charPosition, target) == editor.Text.Length && !(string.IsNullOrEmpty(editor.Text) && editor.Value == 0m))
            {
                return;
            }
            if (!target.IsReadOnly)
            {
                // Deleting from the end of the integer digits removes the first fraction digit
                // instead of segment 2. The selection is set from (3,0) to the next position.
                if (charPos.SegmentIndex == 2 || (charPos.SegmentIndex == 1 && charPos.Offset == editor.IntegerPart.Length))
                {
                    if (editor.FractionPart.Length > 0)
                    {
                        charPosition = new CharPosition(3, 0);
                        CharPosition charPosition2 = CursorNavigator.GetNextPosition(target, charPosition);
                        target.SetSelection(charPosition2, charPosition);
                        context.OperationResult = (context.OperationResult | target.Remove());
                        // Restores the caret to its original spot, so it does not move into the
                        // fraction after the deletion.
                        target.SetSelection(charPos, charPos);
                        return;
                    }
                }
                // A separator right after the caret is skipped, so the following digit is deleted
                // along with it.
                if (charPosition.SegmentIndex == 1 && charPosition.Offset < editor.IntegerPart.Length && editor.IntegerPart.Text[charPosition.Offset] == editor.IntegerPart.GroupSeparator)
                {
                    charPosition.Offset = charPosition.Offset + 1;
                }
            }
            charPosition = CursorNavigator.GetNextPosition(target, charPosition);
            target.SetSelection(charPosition, charPos);
        }
        context.OperationResult |= target.Remove();
    }
}
