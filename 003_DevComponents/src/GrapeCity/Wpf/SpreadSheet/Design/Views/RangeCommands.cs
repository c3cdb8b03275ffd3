using System.Windows.Input;

namespace GrapeCity.Wpf.SpreadSheet.Design.Views
{
    /// <summary>
    /// The Home tab's merge buttons. Merge's parameter names the kind of merge ("MergeCenter",
    /// "MergeAcross", "MergeCells"); the tab's own bindings carry them out.
    /// </summary>
    internal static class RangeCommands
    {
        public static readonly RoutedCommand Merge = new RoutedCommand("Merge", typeof(RangeCommands));
        public static readonly RoutedCommand UnmergeRange = new RoutedCommand("UnmergeRange", typeof(RangeCommands));
    }
}
