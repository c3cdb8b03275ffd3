namespace DevComponents.WPF.Controls
{
    /// <summary>
    /// How AdvTree looks for the node of an item.
    /// </summary>
    public enum AdvTreeNodeSearchMethod
    {
        NodeTraversal,
        TreeTraversal
    }
}
