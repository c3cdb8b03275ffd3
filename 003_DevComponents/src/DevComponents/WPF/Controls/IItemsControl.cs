using System.Windows;
using System.Windows.Controls;

namespace DevComponents.WPF.Controls
{
    /// <summary>
    /// A control whose items an ItemContainerManager turns into containers placed in its items host panel.
    /// </summary>
    public interface IItemsControl
    {
        /// <summary>
        /// The items shown.
        /// </summary>
        ItemsCollection Items { get; }

        bool HasItems { get; }

        /// <summary>
        /// The panel that holds the item containers; null before the template is applied.
        /// </summary>
        Panel ItemsHost { get; }

        ItemContainerManager ItemContainerManager { get; }

        bool IsItemItsOwnContainer(object item);

        FrameworkElement GetContainerForItem(object item);

        void PrepareContainer(FrameworkElement container, object item);

        void ClearContainer(FrameworkElement container);
    }
}
