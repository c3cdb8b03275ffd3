namespace DevComponents.WPF.Controls
{
    /// <summary>
    /// A helper attached to one element; HelperRegistry finds helpers by their element.
    /// </summary>
    public interface IElementProvider<T>
    {
        T Element { get; }
    }
}
