using System.Windows;
using System.Windows.Input;

/// <summary>
/// Runs a control's command the way a command source does: a routed command is raised on the
/// control, any other command is called directly.
/// </summary>
internal static class CommandExecutionHelper
{
    /// <summary>
    /// CanExecute; false for a null command.
    /// </summary>
    public static bool CanExecute(ICommand command, object parameter, IInputElement target)
    {
        if (command == null)
        {
            return false;
        }
        RoutedCommand routed = command as RoutedCommand;
        if (routed != null)
        {
            return routed.CanExecute(parameter, target);
        }
        return command.CanExecute(parameter);
    }

    /// <summary>
    /// Execute, when the command can execute.
    /// </summary>
    public static void Execute(ICommand command, object parameter, IInputElement target)
    {
        if (!CanExecute(command, parameter, target))
        {
            return;
        }
        RoutedCommand routed = command as RoutedCommand;
        if (routed != null)
        {
            routed.Execute(parameter, target);
        }
        else
        {
            command.Execute(parameter);
        }
    }
}
