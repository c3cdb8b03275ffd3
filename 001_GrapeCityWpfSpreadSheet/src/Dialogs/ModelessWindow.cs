using System;

namespace GrapeCity.Wpf.SpreadSheet.Dialogs
{
    /// <summary>
    /// A dialog that may stay open while the user works in the sheet, for example to pick a range
    /// for one of its fields. While it is the spread's modeless window, the spread lets ranges be
    /// picked; closing it hands the sheet back.
    /// </summary>
    internal class ModelessWindow : DesignerDialog
    {
        private readonly BelnoRex _spread;

        internal ModelessWindow(BelnoRex spread, IDialogControl dialogControl) : base(dialogControl)
        {
            _spread = spread;
        }

        protected override void OnClosed(EventArgs e)
        {
            base.OnClosed(e);
            if (_spread != null && _spread.ModelessWindow == this)
            {
                _spread.CloseModelssForm();
            }
        }
    }
}
