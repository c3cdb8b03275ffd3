/// <summary>
/// The settings a mask's fields take when they do not set their own.
/// </summary>
internal partial class FieldEditHost
{
    private char _promptChar = '_';
    private bool _autoConvert = true;

    /// <summary>
    /// The prompt character of the mask, which a pattern field without its own shows.
    /// </summary>
    internal char PromptChar
    {
        get { return _promptChar; }
        set { _promptChar = value; }
    }

    /// <summary>
    /// Whether typed characters are converted to what the pattern allows, for a pattern field
    /// without its own setting.
    /// </summary>
    internal bool AutoConvert
    {
        get { return _autoConvert; }
        set { _autoConvert = value; }
    }
}
