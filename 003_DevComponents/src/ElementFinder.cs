using System.Windows;
using GrapeCity.Wpf.SpreadSheet;

/// <summary>
/// Tree searches over the element tree.
/// </summary>
internal static class ElementFinder
{
    /// <summary>
    /// The element itself when it is a T, otherwise its nearest ancestor of type T, or null.
    /// </summary>
    public static T FindFromDependency<T>(DependencyObject element) where T : DependencyObject
    {
        return element as T ?? TreeHelper.FindVisualParrent<T>(element);
    }

    /// <summary>
    /// The outermost ancestor of type T, or null.
    /// </summary>
    public static T GetTopParent<T>(this DependencyObject element) where T : DependencyObject
    {
        T top = null;
        for (T found = TreeHelper.FindVisualParrent<T>(element); found != null; found = TreeHelper.FindVisualParrent<T>(found))
        {
            top = found;
        }
        return top;
    }
}
