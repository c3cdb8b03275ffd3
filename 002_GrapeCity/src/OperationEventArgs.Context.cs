/// <summary>
/// The operation's context (OperationContext), under the name the date editor reads.
/// </summary>
internal partial class OperationEventArgs
{
    internal GrapeCity.Windows.Text.OperationContext Context
    {
        get { return OperationContext; }
    }
}
