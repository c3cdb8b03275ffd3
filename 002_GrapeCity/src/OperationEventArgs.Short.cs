/// <summary>
/// Short name the date editor reads for the operation's context.
/// </summary>
internal partial class OperationEventArgs
{
    internal GrapeCity.Windows.Text.OperationContext _amc
    {
        get { return OperationContext; }
    }
}
