using GrapeCity.Windows.Text;

/// <summary>
/// A named edit command that SegmentActionExecutor creates by name and runs against the segments.
/// </summary>
internal abstract class CommandBase
{
    protected CommandBase()
    {
    }

    public abstract void Execute(ActionTarget target, OperationContext context);
}
