namespace DevComponents.WPF.Controls
{
    /// <summary>
    /// How a tabular control scrolls vertically.
    /// </summary>
    public enum ScrollMode
    {
        Normal = 0,
        Standard = Normal,
        Pixel,
        ByItem
    }
}
