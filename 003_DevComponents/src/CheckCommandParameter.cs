/// <summary>
/// The parameter the ribbon's check-able controls pass to their command: CommandParameter is the
/// control's own, IsChecked its state.
/// </summary>
internal class CheckCommandParameter : ICheckable
{
    internal object CommandParameter;

    public bool IsChecked { get; set; }

    public object Tag { get; set; }
}
