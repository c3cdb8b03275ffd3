/*
 * Declares ten parameterless RoutedCommand instances for header editing, with no names or
 * gestures; each is its own object, so Clear here and DesignerCommands.Clear never share a
 * binding.
 */
using System.Windows.Input;

class HeaderDesignerCommands
{
    public static RoutedCommand Merge = new RoutedCommand();
    public static RoutedCommand Unmerge = new RoutedCommand();

    public static RoutedCommand InsertColumns = new RoutedCommand();
    public static RoutedCommand InsertRows = new RoutedCommand();
    public static RoutedCommand AddColumns = new RoutedCommand();
    public static RoutedCommand AddRows = new RoutedCommand();
    public static RoutedCommand DeleteColumns = new RoutedCommand();
    public static RoutedCommand DeleteRows = new RoutedCommand();
    public static RoutedCommand Clear = new RoutedCommand();

    /// <summary>
    /// Like the others, it does nothing until an element binds this exact instance.
    /// </summary>
    public static RoutedCommand SyncHeader = new RoutedCommand();
}
