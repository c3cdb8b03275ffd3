using System.Windows.Controls;
using System.Windows.Media;

namespace DevComponents.WPF.Controls
{
    /// <summary>
    /// Helpers for ItemsControl.
    /// </summary>
    public static class ItemsControlExtensions
    {
        /// <summary>
        /// The panel that hosts the control's item containers (IsItemsHost), searched breadth first in
        /// its visual tree; null before the template is applied.
        /// </summary>
        public static Panel GetItemsHost(this ItemsControl itemsControl)
        {
            if (itemsControl == null)
                return null;
            System.Collections.Generic.Queue<Visual> queue = new System.Collections.Generic.Queue<Visual>();
            queue.Enqueue(itemsControl);
            while (queue.Count > 0)
            {
                Visual current = queue.Dequeue();
                Panel panel = current as Panel;
                if (panel != null && panel.IsItemsHost && ItemsControl.GetItemsOwner(panel) == itemsControl)
                    return panel;
                // A nested ItemsControl hosts its own items; its panels are not ours.
                if (current != itemsControl && current is ItemsControl)
                    continue;
                int count = VisualTreeHelper.GetChildrenCount(current);
                for (int i = 0; i < count; i++)
                {
                    Visual child = VisualTreeHelper.GetChild(current, i) as Visual;
                    if (child != null)
                        queue.Enqueue(child);
                }
            }
            return null;
        }
    }
}
