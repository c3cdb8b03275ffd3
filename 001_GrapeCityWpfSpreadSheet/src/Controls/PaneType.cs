namespace GrapeCity.Wpf.SpreadSheet.Controls
{
    /// <summary>
    /// What a pane shows.
    /// </summary>
    internal enum PaneType
    {
        /// <summary>Cells of a worksheet, with its headers.</summary>
        Spreadsheet,
    }
}
