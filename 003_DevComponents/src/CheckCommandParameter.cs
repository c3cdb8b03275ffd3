/// <summary>
/// The parameter the ribbon's check-able controls pass to their command: _erm is the control's
/// own CommandParameter, IsChecked its state.
/// </summary>
internal class CheckCommandParameter : ICheckable
{
    internal object _erm;

    public bool IsChecked { get; set; }

    public object Tag { get; set; }
}
