namespace DevComponents.WPF.Controls
{
    /// <summary>
    /// Where an insertion adorner marks the drop.
    /// </summary>
    public enum InsertionAdornerMode
    {
        InsertBefore,
        InsertAfter,
        InsertInto
    }
}
