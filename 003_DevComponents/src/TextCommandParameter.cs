/// <summary>
/// Two text slots: NewValue set directly, and Value behind a plain property.
/// </summary>
internal class TextCommandParameter
{
    private string _value;

    internal string NewValue;

    internal string Value
    {
        get { return _value; }
        set
        {
            _value = value;
        }
    }
}
