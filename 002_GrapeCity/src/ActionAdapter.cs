/*
 * Wraps an OperationCallback delegate as a command. Execute passes its target and context straight
 * to the callback, and a null callback is rejected when the adapter is constructed.
 */
using System;
using GrapeCity.Windows.Text;

/// <summary>
/// Runs an OperationCallback as a command.
/// </summary>
internal class ActionAdapter : CommandBase
{
    private readonly OperationCallback _callback;

    public ActionAdapter(OperationCallback callback)
    {
        if (callback == null)
        {
            throw new ArgumentNullException("callback");
        }

        _callback = callback;
    }

    public override void Execute(ActionTarget target, OperationContext context)
    {
        _callback(target, context);
    }
}
