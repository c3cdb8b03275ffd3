namespace DevComponents.WPF.Controls
{
    /// <summary>
    /// Where a SlidingContentControl's content stands.
    /// </summary>
    public enum SlidingContentControlState
    {
        Normal,
        DockedLeft,
        DockedTop,
        DockedRight,
        DockedBottom
    }
}
