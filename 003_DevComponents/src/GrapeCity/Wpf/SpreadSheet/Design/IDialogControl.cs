using System.Windows.Input;

namespace GrapeCity.Wpf.SpreadSheet.Design
{
    /// <summary>
    /// The content of a designer DialogWindow. Validate runs when OK is pressed; only a true result
    /// closes the dialog, and then Command, if set, is executed with Value.
    /// </summary>
    internal interface IDialogControl
    {
        ICommand Command { get; set; }

        object Value { get; set; }

        bool Validate();
    }
}
