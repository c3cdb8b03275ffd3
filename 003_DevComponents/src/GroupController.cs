/*
 * Holds seven shared RoutedCommand instances for group editing; only MoveUp and MoveDown carry a
 * name and owner type, and each acts only where a CommandBinding for that instance exists.
 */
using System.Windows;
using System.Windows.Input;

internal class GroupController
{
    #region Command
    public static RoutedCommand Add = new RoutedCommand();
    public static RoutedCommand Insert = new RoutedCommand();
    public static RoutedCommand Delete = new RoutedCommand();
    public static RoutedCommand MoveUp = new RoutedCommand("MoveUp", typeof(GroupController));
    public static RoutedCommand MoveDown = new RoutedCommand("MoveDown", typeof(GroupController));
    public static RoutedCommand CollapseAll = new RoutedCommand();
    public static RoutedCommand ExpandAll = new RoutedCommand();
    #endregion

}
