namespace DevComponents.WPF.Controls
{
    /// <summary>
    /// What happens to dragged data at the source after a drop elsewhere.
    /// </summary>
    public enum DropAction
    {
        Move,
        Copy
    }
}
