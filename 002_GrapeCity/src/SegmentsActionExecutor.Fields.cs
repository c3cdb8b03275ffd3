using System.Collections.Generic;
using GrapeCity.Windows.Text;

/// <summary>
/// What the fields editors ask of the executor beyond running operations: the spin flag, update
/// brackets, and the change scopes the number fields run their operations through.
/// </summary>
internal partial class SegmentActionExecutor
{
    private bool _isSpin;
    private readonly Stack<OperationContext> _updateContexts = new Stack<OperationContext>();

    /// <summary>
    /// Set while an up or down key spins the value, so the operation counts as a spin step
    /// rather than caret movement; the editor clears it afterwards.
    /// </summary>
    public bool IsSpin
    {
        get { return _isSpin; }
        set { _isSpin = value; }
    }

    /// <summary>
    /// True while an operation or change scope is running.
    /// </summary>
    public bool FlagProcessing
    {
        get { return !IsIdle; }
    }

    /// <summary>
    /// Opens an update: changes up to the matching EndUpdate raise their events once.
    /// </summary>
    public OperationContext BeginUpdate()
    {
        OperationContext context = BeginChange();
        _updateContexts.Push(context);
        return context;
    }

    public OperationContext EndUpdate(OperationContext context)
    {
        if (_updateContexts.Count > 0 && _updateContexts.Peek() == context)
        {
            _updateContexts.Pop();
        }
        return EndChange(context);
    }

    /// <summary>
    /// Closes the update opened last.
    /// </summary>
    public OperationContext EndUpdate()
    {
        if (_updateContexts.Count == 0)
        {
            return null;
        }
        return EndChange(_updateContexts.Pop());
    }

    public OperationContext ExecuteAction(OperationCallback action, bool commit, bool autoCorrection)
    {
        return Execute(action, commit, autoCorrection);
    }

    public OperationContext ExecuteAction(OperationCallback action, bool commit, bool autoCorrection, bool canCanceled)
    {
        return Execute(action, commit, autoCorrection, canCanceled);
    }

    /// <summary>
    /// Opens a change scope with the given flags; EndChange runs its body and closes it.
    /// </summary>
    internal OperationContext OpenChangeScope(bool commit, bool autoCorrection, bool canCanceled)
    {
        OperationContext context = CreateOperationContext(commit, autoCorrection, canCanceled);
        if (_actionExecutingDisableCount <= 0)
        {
            _actionExecutingDisableCount = 1;
            OnOperationStarted(new OperationEventArgs(context));
        }
        else
        {
            _actionExecutingDisableCount++;
        }
        Suspend();
        OnExecuting(new OperationEventArgs(context));
        return context;
    }

    internal OperationContext CreateContext(bool commit, bool autoCorrection, bool canCanceled)
    {
        return OpenChangeScope(commit, autoCorrection, canCanceled);
    }

    internal OperationContext ExecuteInContext(OperationCallback action, OperationContext context)
    {
        return EndChange(action, context);
    }
}

internal static class ActionTargetExtensions
{
    /// <summary>
    /// Sets the selection, saying whether the segments take it too.
    /// </summary>
    public static void SetSelection(this ActionTarget target, CharPosition start, CharPosition end, bool updateSegments)
    {
        target.SetRawSelection(start, end, updateSegments);
    }
}
