/*
 * Defines the caret and selection commands for segmented text. Each Execute reads the target's two
 * selection ends as CharPositions and writes a new pair through SetSelection. CaretCommandBase
 * holds the shared move rules, and each subclass supplies only GetTarget, the position one step
 * lands on, taken from CursorNavigator. Every move class has a Shift twin that passes extend as
 * true through a protected constructor. A selection whose ends are equal is the plain caret.
 */
using GrapeCity.Windows.Text;

/// <summary>
/// Selects from one position to another.
/// </summary>
internal class SelectAction : CommandBase
{
    private readonly CharPosition _start;
    private readonly CharPosition _end;

    public SelectAction(CharPosition start, CharPosition end)
    {
        _start = start;
        _end = end;
    }

    public override void Execute(ActionTarget target, OperationContext context)
    {
        // The anchor and the active end are set exactly as given, so passing end before start
        // makes a backward selection.
        target.SetSelection(_start, _end);
    }
}

/// <summary>
/// Moves the caret, or with extend, the active end of the selection, to the position GetTarget
/// gives. A plain move over a selection first collapses it to the side it moves to.
/// </summary>
internal abstract class CaretCommandBase : CommandBase
{
    private readonly bool _extend;
    private readonly bool _forward;

    protected CaretCommandBase(bool extend, bool forward)
    {
        _extend = extend;
        _forward = forward;
    }

    /// <summary>
    /// Receives the position to step from and returns where the step lands; position-independent
    /// moves such as start or end ignore the argument.
    /// </summary>
    protected abstract CharPosition GetTarget(ActionTarget target, CharPosition position);

    public override void Execute(ActionTarget target, OperationContext context)
    {
        // SelectionStart is the anchor and SelectionEnd is the active end, and the two can be in
        // either order.
        CharPosition start = target.SelectionStart;
        CharPosition end = target.SelectionEnd;
        if (_extend)
        {
            // Extending keeps the anchor and moves only the active end. For example, with start
            // (0,2) and end (0,3), ShiftCaretRight keeps (0,2) and sets the end to GetNextPosition
            // of (0,3).
            target.SetSelection(start, GetTarget(target, end));
            return;
        }

        CharPosition caret;
        if (start != end)
        {
            // The ends are ordered with CharPosition's < operator, so a backward selection
            // collapses to the same side as a forward one.
            CharPosition first = start < end ? start : end;
            CharPosition last = start < end ? end : start;
            // A forward move starts from the far end of the selection and a backward move from the
            // near end.
            caret = _forward ? last : first;
            CharPosition moved = GetTarget(target, caret);
            // A character step only collapses the selection: with (0,1)-(0,4) selected, Right
            // gives a caret at (0,4). A word, start or end step moves on from that end instead.
            if (IsCharStep)
            {
                moved = caret;
            }

            target.SetSelection(moved, moved);
            return;
        }

        // With no selection, the step is taken from the caret and both ends move to the result.
        caret = GetTarget(target, end);
        target.SetSelection(caret, caret);
    }

    /// <summary>
    /// True for one-character steps, which only collapse a selection.
    /// </summary>
    protected virtual bool IsCharStep
    {
        get
        {
            return false;
        }
    }
}

internal class CaretLeftAction : CaretCommandBase
{
    /// <summary>
    /// This is the plain move, with extend false and direction backward; the protected constructor
    /// lets the Shift twin reuse it with extend true.
    /// </summary>
    public CaretLeftAction() : base(false, false) { }

    protected CaretLeftAction(bool extend) : base(extend, false) { }

    protected override bool IsCharStep
    {
        get
        {
            return true;
        }
    }

    protected override CharPosition GetTarget(ActionTarget target, CharPosition position)
    {
        // CursorNavigator decides where one character back lands, including any crossing from one
        // segment to the previous one.
        return CursorNavigator.GetPreviousPosition(target, position);
    }
}

internal class ShiftCaretLeftAction : CaretLeftAction
{
    public ShiftCaretLeftAction() : base(true) { }
}

internal class WordLeftAction : CaretCommandBase
{
    public WordLeftAction() : base(false, false) { }

    protected WordLeftAction(bool extend) : base(extend, false) { }

    protected override CharPosition GetTarget(ActionTarget target, CharPosition position)
    {
        // Returns the start of the previous segment, so each word step on this text moves one
        // whole segment.
        return CursorNavigator.GetPreviousSegmentStart(target, position);
    }
}

internal class ShiftWordLeftAction : WordLeftAction
{
    public ShiftWordLeftAction() : base(true) { }
}

internal class CaretRightAction : CaretCommandBase
{
    public CaretRightAction() : base(false, true) { }

    protected CaretRightAction(bool extend) : base(extend, true) { }

    protected override bool IsCharStep
    {
        get
        {
            return true;
        }
    }

    protected override CharPosition GetTarget(ActionTarget target, CharPosition position)
    {
        return CursorNavigator.GetNextPosition(target, position);
    }
}

internal class ShiftCaretRightAction : CaretRightAction
{
    public ShiftCaretRightAction() : base(true) { }
}

internal class WordRightAction : CaretCommandBase
{
    public WordRightAction() : base(false, true) { }

    protected WordRightAction(bool extend) : base(extend, true) { }

    protected override CharPosition GetTarget(ActionTarget target, CharPosition position)
    {
        return CursorNavigator.GetNextSegmentEnd(target, position);
    }
}

internal class ShiftWordRightAction : WordRightAction
{
    public ShiftWordRightAction() : base(true) { }
}

/// <summary>
/// To the start of the whole text.
/// </summary>
internal class MoveToStartAction : CaretCommandBase
{
    public MoveToStartAction() : base(false, false) { }

    protected MoveToStartAction(bool extend) : base(extend, false) { }

    protected override CharPosition GetTarget(ActionTarget target, CharPosition position)
    {
        // The arguments true and false give the first position of the whole text;
        // MoveToFirstAction passes true and true to stop at the first segment that takes input.
        return CursorNavigator.GetFirstPosition(target, true, false);
    }
}

internal class SelectToStartAction : MoveToStartAction
{
    public SelectToStartAction() : base(true) { }
}

/// <summary>
/// To the start of the first segment that takes input.
/// </summary>
internal class MoveToFirstAction : CaretCommandBase
{
    public MoveToFirstAction() : base(false, false) { }

    protected MoveToFirstAction(bool extend) : base(extend, false) { }

    protected override CharPosition GetTarget(ActionTarget target, CharPosition position)
    {
        // Differs from MoveToStartAction only in the last flag, which limits the search to
        // segments that take input.
        return CursorNavigator.GetFirstPosition(target, true, true);
    }
}

internal class SelectToFirstAction : MoveToFirstAction
{
    public SelectToFirstAction() : base(true) { }
}

/// <summary>
/// To the end of the whole text.
/// </summary>
internal class MoveToEndAction : CaretCommandBase
{
    public MoveToEndAction() : base(false, true) { }

    protected MoveToEndAction(bool extend) : base(extend, true) { }

    protected override CharPosition GetTarget(ActionTarget target, CharPosition position)
    {
        return CursorNavigator.GetLastPosition(target, true, false);
    }
}

internal class SelectToEndAction : MoveToEndAction
{
    public SelectToEndAction() : base(true) { }
}

/// <summary>
/// To the end of the last segment that takes input.
/// </summary>
internal class MoveToLastAction : CaretCommandBase
{
    public MoveToLastAction() : base(false, true) { }

    protected MoveToLastAction(bool extend) : base(extend, true) { }

    protected override CharPosition GetTarget(ActionTarget target, CharPosition position)
    {
        // Mirrors MoveToLastAction's counterpart MoveToEndAction, using the flag that limits the
        // result to the last segment that takes input.
        return CursorNavigator.GetLastPosition(target, true, true);
    }
}

internal class SelectToLastAction : MoveToLastAction
{
    public SelectToLastAction() : base(true) { }
}

/// <summary>
/// Selects the whole segment the caret is in.
/// </summary>
internal class SelectWordAction : CommandBase
{
    public override void Execute(ActionTarget target, OperationContext context)
    {
        CharPosition caret = target.SelectionEnd;
        // An empty caret or a segment index outside the field list leaves the selection untouched.
        if (caret.SegmentIndex < 0 || caret.SegmentIndex >= target.Fields.Count)
        {
            return;
        }

        // The anchor goes to offset 0 and the caret to the segment's Length, so a segment "2024"
        // selects (i,0) through (i,4).
        target.SetSelection(new CharPosition(caret.SegmentIndex, 0), new CharPosition(caret.SegmentIndex, target.Fields[caret.SegmentIndex].Length));
    }
}

internal class SelectAllAction : CommandBase
{
    public override void Execute(ActionTarget target, OperationContext context)
    {
        // Uses the same whole-text flags as MoveToStartAction and MoveToEndAction, so the
        // selection also spans segments that take no input.
        target.SetSelection(CursorNavigator.GetFirstPosition(target, true, false), CursorNavigator.GetLastPosition(target, true, false));
    }
}
