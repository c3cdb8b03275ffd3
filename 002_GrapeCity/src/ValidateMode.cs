/// <summary>
/// How a date field bounds its value: by the other fields (Contextual, also named Strict and
/// Normal, the mode of an editor left as it is), by its own absolute limits (Absolute, also named
/// Range), by the plain defaults (Default, also named None), or not at all (Disable).
/// </summary>
public enum ValidateMode
{
    Default = 0,
    None = Default,
    Contextual = 1,
    Strict = Contextual,
    Normal = Contextual,
    _ftg = Contextual,
    Absolute = 2,
    Range = Absolute,
    Disable = 3,
}
