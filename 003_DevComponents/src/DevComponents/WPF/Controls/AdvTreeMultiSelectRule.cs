namespace DevComponents.WPF.Controls
{
    /// <summary>
    /// Which nodes may be selected together in AdvTree.
    /// </summary>
    public enum AdvTreeMultiSelectRule
    {
        AnyNode,
        SameParent,
        SameLevel,
        SameType,
        SameColumn
    }
}
