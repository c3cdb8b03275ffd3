using System.Windows;

namespace GrapeCity.Wpf.SpreadSheet.Common
{
    /// <summary>
    /// Cell content whose text may run into neighbouring empty cells. The layer reads how far it
    /// wants to go (DesiredSize, ExtendColumn..ExtendColumn2) and arranges it over the span it gets,
    /// telling it where its own cell lies inside that span.
    /// </summary>
    internal interface ICellOverflow
    {
        TextAlignment TextAlignment { get; set; }

        CellOverflow Overflow { get; set; }

        Size DesiredSize { get; set; }

        int ExtendColumn { get; set; }

        int ExtendColumn2 { get; set; }

        Thickness BorderThickness { get; set; }

        Rect VisualRect { get; }

        void Arrange(Rect finalRect, double cellX, double cellWidth);
    }
}
