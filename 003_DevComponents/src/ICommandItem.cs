using System.Windows.Input;

/// <summary>
/// A menu entry built from data: the command it runs and the parameter (Tag) it passes.
/// </summary>
internal interface ICommandItem
{
    ICommand Command { get; set; }

    object Tag { get; set; }
}
