using System.Windows.Input;

namespace GrapeCity.Wpf.SpreadSheet.Views.Spreadsheet
{
    /// <summary>
    /// One mouse interaction from press to release. The pane calls StartMouseProcessing once, then
    /// ProcessingMouse for every move, then FinishMouseProcessing on release; CancelMouseProcessing
    /// ends it early without finishing. Subclasses do the work in the *Core methods.
    /// </summary>
    internal abstract class InteractionConsumer
    {
        private bool _started;

        /// <summary>
        /// Whether the pane must work out the cell under the mouse for each move.
        /// </summary>
        internal virtual bool IsRequiredCellPosition => true;

        /// <summary>
        /// Whether dragging past the pane's edge scrolls it sideways.
        /// </summary>
        internal virtual bool IsAllowHorizontalScroll => true;

        internal virtual bool IsAllowVerticalScroll => true;

        /// <summary>
        /// Whether the interaction is under way.
        /// </summary>
        internal bool IsProcessing => _started;

        /// <summary>
        /// The cursor shown during the interaction; null keeps the current one.
        /// </summary>
        internal virtual Cursor GetCursor()
        {
            return null;
        }

        /// <summary>
        /// Whether a press (such as a double click) ends the interaction at once.
        /// </summary>
        protected internal virtual bool ShouldFinishedByMouseDown(MouseButtonEventArgs e)
        {
            return false;
        }

        protected internal virtual void OnFinishedByMouseDown(MouseButtonEventArgs e)
        {
        }

        /// <summary>
        /// Called for the press that starts the interaction, before StartMouseProcessing.
        /// </summary>
        internal virtual void ProcessMouseDown(MouseButtonEventArgs e)
        {
        }

        /// <summary>
        /// Whether starting the interaction deselects selected shapes.
        /// </summary>
        internal virtual bool ShouldDeselectDrawingObjects()
        {
            return true;
        }

        internal void StartMouseProcessing(ConsumerInfo consumerInfo)
        {
            _started = true;
            StartMouseProcessingCore(consumerInfo);
        }

        internal void ProcessingMouse(ConsumerInfo consumerInfo)
        {
            if (_started)
            {
                ProcessingMouseCore(consumerInfo);
            }
        }

        internal void FinishMouseProcessing(ConsumerInfo consumerInfo)
        {
            if (_started)
            {
                _started = false;
                FinishMouseProcessingCore(consumerInfo);
            }
        }

        internal void CancelMouseProcessing()
        {
            if (_started)
            {
                _started = false;
                CancelMouseProcessingCore();
            }
        }

        protected virtual void StartMouseProcessingCore(ConsumerInfo consumerInfo)
        {
        }

        protected virtual void ProcessingMouseCore(ConsumerInfo consumerInfo)
        {
        }

        protected virtual void FinishMouseProcessingCore(ConsumerInfo consumerInfo)
        {
        }

        protected virtual void CancelMouseProcessingCore()
        {
        }
    }
}
