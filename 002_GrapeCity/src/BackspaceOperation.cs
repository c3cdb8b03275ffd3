/*
 * Implements Backspace for a signed numeric editor whose text is split into indexed segments:
 * segment 1 holds the integer digits and segment 3 holds the fraction. With a collapsed caret, the
 * code first adjusts the caret so the deletion does not land on a separator. It then extends the
 * selection back one position through CursorNavigator and removes it. When a range is already
 * selected, it removes that range directly. Each Remove result is OR-ed into the shared
 * OperationContext.
 */
using GrapeCity.Windows.Text;
using System.Collections.Generic;

internal class BackspaceOperation : CommandBase
{
    public BackspaceOperation() : base()
    {
    }
    public override void Execute(ActionTarget target, OperationContext context)
    {
        if (target.SelectionStart == target.SelectionEnd)
        {
            CharPosition charPosition = target.SelectionEnd;
            if (target.IsReadOnly)
            {
                // When read-only, only a caret at offset 0 of its segment stops the operation; the
                // editable checks below are skipped.
                if (charPosition.Offset <= 0)
                {
                    return;
                }
            }
            else
            {
                if (charPosition.SegmentIndex == 0 && charPosition.Offset == 0)
                {
                    return;
                }

                SignedNumericEditor editor = (SignedNumericEditor)target;

                // At absolute offset 0 there is nothing to delete, so this returns, unless the
                // editor is empty with a value of 0.
                if (CharPosition.GetAbsoluteOffset(charPosition, target) == 0 && !(string.IsNullOrEmpty(editor.Text) && editor.Value == 0m))
                {
                    return;
                }
                // A caret inside segment 2, or at the start of segment 3, jumps to the end of the
                // integer part while a fraction exists, so Backspace removes the last integer
                // digit.
                if ((charPosition.SegmentIndex == 2 && charPosition.Offset > 0) || (charPosition.SegmentIndex == 3 && charPosition.Offset == 0))
                {
                    if (!string.IsNullOrEmpty(editor.FractionPart.Text))
                    {
                        charPosition = new CharPosition(1, editor.IntegerPart.Length);
                    }
                }
                else if (charPosition.SegmentIndex == 1 && charPosition.Offset > 0 && editor.IntegerPart.Text[charPosition.Offset - 1] == editor.IntegerPart.GroupSeparator)
                {
                    charPosition.Offset = charPosition.Offset - 1;
                }
            }
            charPosition = CursorNavigator.GetPreviousPosition(target, charPosition);
            // The selection runs from the original caret back to the previous position, and Remove
            // deletes exactly that span.
            target.SetSelection(target.SelectionStart, charPosition);
            context.OperationResult |= target.Remove();
        }
        else
        {
            context.OperationResult |= target.Remove();
        }
    }
}
