/// <summary>
/// How a date field checks its value: against the other fields (Contextual), its own bounds (Absolute), the range or not at all.
/// </summary>
public enum ValidateMode
{
    Default,
    Contextual,
    Absolute,
    Strict,
    Range,
    None,
    Disable,
    Normal,
    _ftg = Normal,
}
