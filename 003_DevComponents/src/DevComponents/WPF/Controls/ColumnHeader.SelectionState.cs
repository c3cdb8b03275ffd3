using System;
using System.Windows;

namespace DevComponents.WPF.Controls
{
    public partial class ColumnHeader
    {
        /// <summary>
        /// Shows the column's selection state; the visual state names are the ColumnPresenter
        /// SelectionState names.
        /// </summary>
        internal void UpdateSelectionState(ColumnPresenter.SelectionState state)
        {
            VisualStateManager.GoToState(this, Enum.GetName(typeof(ColumnPresenter.SelectionState), state), true);
        }
    }
}
