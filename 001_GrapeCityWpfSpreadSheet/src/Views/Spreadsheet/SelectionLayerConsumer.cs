using System.Windows.Input;
using GrapeCity.Wpf.SpreadSheet.Views.Spreadsheet.Adapters;

namespace GrapeCity.Wpf.SpreadSheet.Views.Spreadsheet
{
    /// <summary>
    /// Hands a mouse interaction that starts on the selection layer (or a header) to a selection
    /// adapter, which decides what the drag does.
    /// </summary>
    internal sealed class SelectionLayerConsumer : InteractionConsumer
    {
        private readonly SelectionLayer _layer;
        private readonly SelectionAdapterBase _adapter;

        internal SelectionLayerConsumer(SelectionLayer layer, SelectionAdapterBase adapter)
        {
            _layer = layer;
            _adapter = adapter;
        }

        internal override Cursor GetCursor()
        {
            return _adapter.GetCursor();
        }

        /// <summary>
        /// A drag along a row header scrolls only up and down.
        /// </summary>
        internal override bool IsAllowHorizontalScroll => !(_adapter is WorksheetSelectionAdapter adapter && adapter.WholeRows);

        /// <summary>
        /// A drag along a column header scrolls only sideways.
        /// </summary>
        internal override bool IsAllowVerticalScroll => !(_adapter is WorksheetSelectionAdapter adapter && adapter.WholeColumns);

        protected override void StartMouseProcessingCore(ConsumerInfo consumerInfo)
        {
            _layer.IsSelectingCells = true;
            _adapter.StartCellSelecting(_layer.Viewport, consumerInfo);
        }

        protected override void ProcessingMouseCore(ConsumerInfo consumerInfo)
        {
            _adapter.ContinueCellSelecting(consumerInfo);
        }

        protected override void FinishMouseProcessingCore(ConsumerInfo consumerInfo)
        {
            _layer.IsSelectingCells = false;
            _adapter.StopCellSelecting(consumerInfo);
        }

        protected override void CancelMouseProcessingCore()
        {
            _layer.IsSelectingCells = false;
            _adapter.CancelCellSelecting();
        }
    }
}
