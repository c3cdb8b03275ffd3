namespace GrapeCity.Wpf.SpreadSheet.Views.Spreadsheet
{
    /// <summary>
    /// An element of a layer that remembers which item (such as which merged range) it paints, so
    /// measure and arrange can find that item's bounds.
    /// </summary>
    internal interface IIndexedControlPresenter
    {
        int Index { get; }

        void SetIndex(int index);
    }
}
