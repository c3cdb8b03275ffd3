namespace GrapeCity.Wpf.SpreadSheet.Views.Spreadsheet
{
    /// <summary>
    /// The corner of a formula reference frame that is dragged to resize the reference; None for
    /// the frame's edge, which moves it.
    /// </summary>
    internal enum PositionSelection
    {
        None,
        LeftTop,
        RightTop,
        LeftBottom,
        RightBottom,
    }

    /// <summary>
    /// Which formula reference a drag started on, and where on its frame.
    /// </summary>
    internal sealed class FormulaSelectionInfo
    {
        internal FormulaSelectionInfo(int selectionItemIndex, PositionSelection position)
        {
            SelectionItemIndex = selectionItemIndex;
            Position = position;
        }

        /// <summary>The index of the reference in FormulaSelectionItems.</summary>
        internal int SelectionItemIndex { get; }

        internal PositionSelection Position { get; }
    }
}
