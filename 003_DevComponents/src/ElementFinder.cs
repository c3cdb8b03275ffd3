using System.Windows;
using System.Windows.Media;

/// <summary>
/// Tree searches over the element tree.
/// </summary>
internal static class ElementFinder
{
    /// <summary>
    /// The nearest ancestor of type T, the element itself excluded, or null. Visual parents are
    /// followed, and logical parents where there is no visual one (popups, menus, content not yet
    /// shown).
    /// </summary>
    public static T FindAncestor<T>(DependencyObject element) where T : DependencyObject
    {
        DependencyObject current = element == null ? null : GetParent(element);
        while (current != null)
        {
            if (current is T found)
            {
                return found;
            }
            current = GetParent(current);
        }
        return null;
    }

    /// <summary>
    /// The element itself when it is a T, otherwise its nearest ancestor of type T, or null.
    /// </summary>
    public static T FindFromDependency<T>(DependencyObject element) where T : DependencyObject
    {
        return element as T ?? FindAncestor<T>(element);
    }

    public static T _bxy<T>(DependencyObject element) where T : DependencyObject => FindFromDependency<T>(element);

    /// <summary>
    /// The outermost ancestor of type T, or null.
    /// </summary>
    public static T GetTopParent<T>(this DependencyObject element) where T : DependencyObject
    {
        T top = null;
        for (T found = FindAncestor<T>(element); found != null; found = FindAncestor<T>(found))
        {
            top = found;
        }
        return top;
    }

    private static DependencyObject GetParent(DependencyObject element)
    {
        DependencyObject parent = null;
        if (element is Visual || element is System.Windows.Media.Media3D.Visual3D)
        {
            parent = VisualTreeHelper.GetParent(element);
        }
        return parent ?? LogicalTreeHelper.GetParent(element);
    }
}
