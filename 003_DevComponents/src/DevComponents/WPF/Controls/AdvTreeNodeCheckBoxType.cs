namespace DevComponents.WPF.Controls
{
    /// <summary>
    /// Check box a tree node shows.
    /// </summary>
    public enum AdvTreeNodeCheckBoxType
    {
        None,
        TwoState,
        ThreeState
    }
}
