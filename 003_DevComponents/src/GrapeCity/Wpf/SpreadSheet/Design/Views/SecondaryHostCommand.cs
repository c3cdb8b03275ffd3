using System.Windows.Input;

namespace GrapeCity.Wpf.SpreadSheet.Design.Views
{
    /// <summary>
    /// DesignerCommands.SecondCustomCommand: runs the host's SecondaryCommand, and is disabled while
    /// the host has set none.
    /// </summary>
    internal class SecondaryHostCommand : PrimaryHostCommand
    {
        protected override ICommand HostCommand
        {
            get { return DesignerCommands.SecondaryCommand; }
        }
    }
}
