/*
 * Abstract base resource dictionary type shared by the tree's visual style dictionaries.
 */
namespace DevComponents.WPF.Controls
{
    using System.Windows;

    public abstract class AdvTreeVisualStyleDictionary : ResourceDictionary
    {
        protected AdvTreeVisualStyleDictionary()
        {
        }
    }
}
