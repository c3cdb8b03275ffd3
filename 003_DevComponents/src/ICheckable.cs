/// <summary>
/// A command parameter that carries a checked state back and forth: the command's CanExecute sets
/// IsChecked for the control to show, and Execute reads the state a click produced. Tag holds a
/// fixed value an adapter attaches to it.
/// </summary>
internal interface ICheckable
{
    bool IsChecked { get; set; }

    object Tag { get; set; }
}
