/// <summary>
/// A command whose users can ask it to raise CanExecuteChanged now, so the controls bound to it
/// re-read their state without waiting for the next requery.
/// </summary>
internal interface IInvokableCanExecuteChanged
{
    void InvalidateState();
}
