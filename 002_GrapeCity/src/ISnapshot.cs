/// <summary>
/// A captured editor state, with the text it showed.
/// </summary>
internal interface ISnapshot
{
    object State { get; }

    string Text { get; }
}
