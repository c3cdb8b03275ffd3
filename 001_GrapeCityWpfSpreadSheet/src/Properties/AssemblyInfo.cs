using System.Runtime.CompilerServices;
using GrapeCity.Wpf.SpreadSheet.Properties;

// The cell types, the designer and the tests use the control's internal members.
[assembly: InternalsVisibleTo(FriendAssemblies.CellType)]
[assembly: InternalsVisibleTo(FriendAssemblies.Designer)]
[assembly: InternalsVisibleTo(FriendAssemblies.Tests)]

namespace GrapeCity.Wpf.SpreadSheet.Properties
{
    /// <summary>
    /// The assemblies that may use this library's internal members.
    /// </summary>
    internal static class FriendAssemblies
    {
        internal const string CellType = "GrapeCity.Wpf.SpreadSheet.CellType";
        internal const string Designer = "SpreadSheetDesigner";
        internal const string Tests = "Spreadsheet.Tests";
    }
}
