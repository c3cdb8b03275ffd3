namespace DevComponents.WPF.Controls
{
    /// <summary>
    /// Where in-row content of a property editor is shown.
    /// </summary>
    public enum InRowContentRelativePosition
    {
        BelowProperty,
        CategoryEnd
    }
}
