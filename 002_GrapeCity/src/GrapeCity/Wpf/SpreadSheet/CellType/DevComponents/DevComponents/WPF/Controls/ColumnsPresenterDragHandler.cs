/*
 * Supplies the dragged item for a column-header drag: the item behind the header under the mouse,
 * or nothing when that column is locked, in which case DragHandler aborts the drag.
 */
using System.Windows;
using System.Windows.Controls;

namespace DevComponents.WPF.Controls
{
    /// <summary>
    /// Provides drag handling for a ColumnsPresenter's header columns.
    /// </summary>
    internal class ColumnsPresenterDragHandler : ItemsControlDragHandler
    {
        private object _Data;

        /// <summary>
        /// Computed on the first read and then cached; while it stays null it is recomputed on
        /// every read.
        /// </summary>
        public override object Data
        {
            get
            {
                if (_Data == null)
                    SetData();
                return _Data;
            }
        }

        private void SetData()
        {
            ItemsControl columns = (ItemsControl)DragSource;
            ColumnPresenter container = columns.ContainerFromElement(OriginalDragSource) as ColumnPresenter;
            if (container != null)
            {
                if (!container.ColumnDefinition.IsLocked)
                    _Data = columns.ItemContainerGenerator.ItemFromContainer(container);
            }
        }
    }
}
