namespace DevComponents.WPF.Controls
{
    /// <summary>
    /// Direction of keyboard navigation between cells.
    /// </summary>
    public enum NavigationDirection
    {
        Left,
        Up,
        Right,
        Down
    }
}
