namespace DevComponents.WPF.Controls
{
    /// <summary>
    /// Where the property grid draws its expanders.
    /// </summary>
    public enum PropertyGridExpanderAlignment
    {
        LeftMargin,
        Left,
        Right
    }
}
