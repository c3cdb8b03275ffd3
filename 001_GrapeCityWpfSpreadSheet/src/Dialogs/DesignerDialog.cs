namespace GrapeCity.Wpf.SpreadSheet.Dialogs
{
    /// <summary>
    /// The dialog window the built-in dialogs open; its content is one dialog control.
    /// </summary>
    internal class DesignerDialog : DesignerDialogBase
    {
        internal DesignerDialog()
        {
        }

        internal DesignerDialog(IDialogControl dialogControl)
        {
            DialogControl = dialogControl;
        }

        public IDialogControl DialogControl
        {
            get { return HostedControl; }
            set { HostedControl = value; }
        }
    }
}
