using System.Windows.Input;

/// <summary>
/// A gallery entry that carries the command and parameter its gallery item is given when the
/// ribbon refreshes the gallery.
/// </summary>
internal interface ICommandSource
{
    ICommand Command { get; }

    object CommandParameter { get; }
}
