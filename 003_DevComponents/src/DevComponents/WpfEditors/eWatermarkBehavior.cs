namespace DevComponents.WpfEditors
{
    /// <summary>
    /// When a watermark hides.
    /// </summary>
    public enum eWatermarkBehavior
    {
        HideOnFocus,
        HideNonEmpty
    }
}
