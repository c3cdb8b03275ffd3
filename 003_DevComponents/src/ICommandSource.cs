using System.Windows;
using System.Windows.Input;

/// <summary>
/// A gallery entry that carries the command, parameter and target its gallery item is given when
/// the ribbon refreshes the gallery.
/// </summary>
internal interface ICommandSource
{
    ICommand Command { get; }

    object CommandParameter { get; }

    IInputElement CommandTarget { get; }
}
