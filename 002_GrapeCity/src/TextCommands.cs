using GrapeCity.Windows.Text;

/// <summary>
/// Shows the literals in place of the input; the host is read-only until the next edit ends it.
/// </summary>
internal class ShowLiteralsAction : CommandBase
{
    public override void Execute(ActionTarget target, OperationContext context)
    {
        FieldEditHost host = target as FieldEditHost;
        if (host != null)
        {
            host.ShowLiterals();
        }
    }
}

/// <summary>
/// Enters text at the selection.
/// </summary>
internal class InsertAction : CommandBase
{
    private readonly string _text;

    public InsertAction(string text)
    {
        _text = text ?? string.Empty;
    }

    public override void Execute(ActionTarget target, OperationContext context)
    {
        string text = _text;
        context.OperationResult |= target.Insert(ref text);
    }
}

/// <summary>
/// Removes the selected text.
/// </summary>
internal class RemoveAction : CommandBase
{
    public override void Execute(ActionTarget target, OperationContext context)
    {
        context.OperationResult |= target.Remove();
    }
}

/// <summary>
/// Replaces the selected text with new text.
/// </summary>
internal class ReplaceSelectionAction : CommandBase
{
    private readonly string _text;

    public ReplaceSelectionAction(string text)
    {
        _text = text ?? string.Empty;
    }

    public override void Execute(ActionTarget target, OperationContext context)
    {
        if (target.SelectionStart != target.SelectionEnd)
        {
            context.OperationResult |= target.Remove();
            if ((context.OperationResult & OperationResult.Fail) == OperationResult.Fail)
            {
                return;
            }
        }

        string text = _text;
        context.OperationResult |= target.Insert(ref text);
    }
}

/// <summary>
/// Puts new text in place of the whole text.
/// </summary>
internal class SetTextAction : CommandBase
{
    private readonly string _text;

    public SetTextAction(string text)
    {
        _text = text ?? string.Empty;
    }

    public override void Execute(ActionTarget target, OperationContext context)
    {
        string text = _text;
        context.OperationResult |= target.SetText(ref text);
    }
}

internal class ClearAction : CommandBase
{
    public override void Execute(ActionTarget target, OperationContext context)
    {
        target.Clear();
    }
}

/// <summary>
/// With a caret, selects from the caret back to the position GetStart gives and removes that;
/// with a selection, removes the selection.
/// </summary>
internal abstract class DeleteCommandBase : CommandBase
{
    protected abstract CharPosition GetOtherEnd(ActionTarget target, CharPosition caret);

    public override void Execute(ActionTarget target, OperationContext context)
    {
        if (target.IsReadOnly)
        {
            return;
        }

        if (target.SelectionStart == target.SelectionEnd)
        {
            CharPosition caret = target.SelectionEnd;
            CharPosition other = GetOtherEnd(target, caret);
            if (other == caret)
            {
                return;
            }

            target.SetSelection(caret, other);
        }

        context.OperationResult |= target.Remove();
    }
}

internal class DeleteLeftAction : DeleteCommandBase
{
    protected override CharPosition GetOtherEnd(ActionTarget target, CharPosition caret)
    {
        return CursorNavigator.GetPreviousPosition(target, caret);
    }
}

internal class DeleteLeftWordAction : DeleteCommandBase
{
    protected override CharPosition GetOtherEnd(ActionTarget target, CharPosition caret)
    {
        return CursorNavigator.GetPreviousSegmentStart(target, caret);
    }
}

internal class DeleteRightAction : DeleteCommandBase
{
    protected override CharPosition GetOtherEnd(ActionTarget target, CharPosition caret)
    {
        return CursorNavigator.GetNextPosition(target, caret);
    }
}

internal class DeleteRightWordAction : DeleteCommandBase
{
    protected override CharPosition GetOtherEnd(ActionTarget target, CharPosition caret)
    {
        return CursorNavigator.GetNextSegmentEnd(target, caret);
    }
}
