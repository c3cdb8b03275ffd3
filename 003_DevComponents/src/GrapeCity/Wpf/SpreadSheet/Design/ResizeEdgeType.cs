namespace GrapeCity.Wpf.SpreadSheet.Design
{
    /// <summary>
    /// Identifies the kinds of resize edges.
    /// </summary>
    internal enum ResizeEdgeType
    {
        /// <summary>
        /// Numbered from zero in this order; inserting members renumbers later ones.
        /// </summary>
        HorizontalResize,
        VerticalResize,
        HorizontalResizeToShow,
        VerticalResizeToShow
    }
}
