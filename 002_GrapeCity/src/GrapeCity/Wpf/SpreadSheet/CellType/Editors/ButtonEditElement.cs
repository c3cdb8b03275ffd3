/*
 * A button shown in a spreadsheet cell that sends its mouse input through the hosting BelnoRex
 * control. On press it tries to end any edit in progress and then makes the cell under the button
 * active in the right pane. On release it raises the click itself. OnClick is empty, so the only
 * click comes from the explicit base.OnClick call in OnMouseUp.
 */
using System.ComponentModel;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using GrapeCity.Wpf.SpreadSheet;

namespace GrapeCity.Wpf.SpreadSheet.CellType.Editors
{
    [DesignTimeVisible(false)]
    public class ButtonEditElement : Button
    {
        public ButtonEditElement()
        {
            DefaultStyleKey = typeof(ButtonEditElement);
            this.Cursor = Cursors.Arrow;
        }

        /// <summary>
        /// Sizes the button to the full constraint it is given and stores that size in Width and
        /// Height, so it fills the cell slot.
        /// </summary>
        protected override Size MeasureOverride(Size constraint)
        {
            var constraintSize = constraint;
            Width = constraintSize.Width;
            Height = constraintSize.Height;
            return constraintSize;
        }

        #region CustomCommandParameter

        private object _customCommandParameter;

        public object CustomCommandParameter
        {
            get => _customCommandParameter;
            internal set => _customCommandParameter = value;
        }

        #endregion

        protected override void OnPreviewMouseDown(MouseButtonEventArgs e)
        {
            var gsc = TreeHelper.FindVisualParrent<BelnoRex>(this);
            // Any open edit is ended first; if editing is still on afterwards, the press is marked
            // handled and the cell selection stays as it is.
            if (BuiltInCommands.StopEditing.CanExecute(e, gsc))
                BuiltInCommands.StopEditing.Execute(e, gsc);
            if (gsc.IsEditing)
            {
                e.Handled = true;
                return;
            }
            var relativeCell = gsc.GetCell(this, new Point(double.NaN, double.NaN), out var rowViewportIndex, out var colViewportIndex);
            // An empty result means no cell lies under the button, so the selection is left
            // unchanged.
            if (relativeCell.IsEmpty())
                return;
            var ws = (GrapeCity.Spreadsheet.Worksheet)(gsc.Workbook.ActiveSheet);
            // The pane is activated before the active cell is set, so the cell becomes active in
            // the pane that holds the button.
            ws.LayoutManager.SetActivePane(rowViewportIndex, colViewportIndex);
            ws.View.SetActiveCell(relativeCell.Row, relativeCell.Column, true, false);
            BuiltInCommands.SelectActiveCell.Execute(e, gsc);
        }

        protected override void OnMouseUp(MouseButtonEventArgs e)
        {
            base.OnMouseUp(e);
            var gsc = TreeHelper.FindVisualParrent<BelnoRex>(this);
            if (gsc != null)
            {
                // Raises Click here because the OnClick override below does nothing.
                base.OnClick();
                // If the button kept keyboard focus and is not inside a Window, focus goes back to
                // the sheet control so keys reach the sheet.
                if (Keyboard.FocusedElement == this && Window.GetWindow(this) == null)
                    gsc.Focus();
            }
        }

        /// <summary>
        /// Left empty so that the base class does not raise Click on its own.
        /// </summary>
        protected override void OnClick()
        {
        }
    }
}
