/// <summary>
/// Holds a state captured by SegmentActionExecutor for undo and RevertToBase.
/// </summary>
internal class ExecutorSnapshot : ISnapshot
{
    private readonly object _state;
    private readonly string _text;

    public ExecutorSnapshot(object state, string text)
    {
        _state = state;
        _text = text ?? string.Empty;
    }

    public object State
    {
        get
        {
            return _state;
        }
    }

    public string Text
    {
        get
        {
            return _text;
        }
    }
}
