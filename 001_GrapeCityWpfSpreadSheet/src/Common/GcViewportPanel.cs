using GrapeCity.Wpf.SpreadSheet.Views.Spreadsheet;

namespace GrapeCity.Wpf.SpreadSheet.Common
{
    /// <summary>
    /// Kinds of viewport panel that content compares against.
    /// </summary>
    internal static class GcViewportPanel
    {
        /// <summary>
        /// The ordinary cell viewport, the only one whose text runs into neighbouring cells.
        /// </summary>
        internal const ViewportType NormalViewport = ViewportType.Cell;
    }
}
