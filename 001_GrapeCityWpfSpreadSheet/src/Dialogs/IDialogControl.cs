using System.Windows.Input;

namespace GrapeCity.Wpf.SpreadSheet.Dialogs
{
    /// <summary>
    /// The content of a dialog window: the window asks it to validate and apply the user's choice
    /// when OK is pressed, and tells it when it is shown and closing.
    /// </summary>
    internal interface IDialogControl
    {
        /// <summary>
        /// A command the host may run after the control has applied its value.
        /// </summary>
        ICommand Command { get; set; }

        /// <summary>
        /// The result of the dialog; the host hands it on as the dialog's value after OK.
        /// </summary>
        object Value { get; set; }

        bool ValidateValue();

        /// <summary>
        /// Applies the choice; false keeps the dialog open.
        /// </summary>
        bool Execute();

        void AttachToDialogWindow(DesignerDialogBase dialog);

        void OnClosing();

        void OnShown();
    }
}
