namespace DevComponents.WPF.Controls
{
    /// <summary>
    /// Which column definitions a tree node's cells follow.
    /// </summary>
    public enum AdvTreeNodeInheritsColumnsMode
    {
        /// <summary>
        /// The columns of the parent node's children (ChildColumnDefinitions), else the parent's own, up
        /// to the tree's columns for a root node.
        /// </summary>
        Inherits,
        /// <summary>
        /// Always the tree's columns.
        /// </summary>
        Always,
        /// <summary>
        /// No columns: the node shows its item through the tree's item template.
        /// </summary>
        Never
    }
}
