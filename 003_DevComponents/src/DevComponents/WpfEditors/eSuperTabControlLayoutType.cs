namespace DevComponents.WpfEditors
{
    /// <summary>
    /// How SuperTabControl lays out its tabs.
    /// </summary>
    public enum eSuperTabControlLayoutType
    {
        SingleLine,
        SingleLineFit,
        MultiLine
    }
}
