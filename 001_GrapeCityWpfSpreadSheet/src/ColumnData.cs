using GrapeCity.Spreadsheet;

namespace GrapeCity.Wpf.SpreadSheet
{
    /// <summary>
    /// The rendered format of one column of a viewport.
    /// </summary>
    internal sealed class ColumnData
    {
        internal StyleFormat Format;
    }
}
