using System.Windows.Controls;
using System.Windows.Input;

namespace DevComponents.WPF.Controls
{
    public partial class AdvRowControl
    {
        // Names of the row's visual states that the template declares beside the RowSelectionState
        // names (see the TemplateVisualState attributes).
        private const string CellSelectedWithin = "CellSelectedWithin";
        private const string SelectedInactive = "SelectedInactive";
        private const string CellSelectedInactive = "CellSelectedInactive";
        private const string IsHighlighted = "IsHighlighted";
        private const string NotHighlighted = "NotHighlighted";

        /// <summary>
        /// Moves the keyboard to cell, selecting it as keyboard navigation does: in Extended mode Shift
        /// extends the selection and no modifier replaces it; in Single mode the cell becomes the
        /// selection; other modifiers only move the focus.
        /// </summary>
        protected void NavigateToCell(AdvCellControl cell)
        {
            if (cell == null)
                return;
            AdvTabularControl table = ParentTable;
            if (table.SelectionMode == SelectionMode.Extended)
            {
                if (Keyboard.Modifiers == ModifierKeys.Shift && cell.IsSelectable)
                {
                    table.DoExtendedSelection(cell);
                }
                else if (Keyboard.Modifiers == ModifierKeys.None)
                {
                    table.ClearSelection();
                    if (cell.IsSelectable)
                        cell.IsSelected = true;
                }
            }
            else if (table.SelectionMode == SelectionMode.Single)
            {
                if (cell.IsSelectable)
                    cell.IsSelected = true;
                else
                    table.ClearSelection();
            }
            if (cell.CellDefinition != null)
            {
                if (CellDefinitions != null)
                    CellDefinitions.ActiveColumn = cell.CellDefinition;
                table.BringIntoView(cell.CellDefinition);
            }
            cell.Focus();
        }
    }
}
