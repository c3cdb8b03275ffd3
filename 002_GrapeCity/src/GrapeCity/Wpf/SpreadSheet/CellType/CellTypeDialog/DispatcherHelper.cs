using System.Windows.Threading;

namespace GrapeCity.Wpf.SpreadSheet.CellType.CellTypeDialog
{
    /// <summary>
    /// Lets the dialogs of this assembly wait for the dispatcher (the designer's control library,
    /// which has the same helper, is not referenced from here).
    /// </summary>
    internal static class DispatcherHelper
    {
        /// <summary>
        /// Runs a nested message loop until every queued operation at or above the given priority
        /// has run.
        /// </summary>
        public static void WaitForPriority(DispatcherPriority priority)
        {
            DispatcherFrame frame = new DispatcherFrame();
            DispatcherOperation operation = Dispatcher.CurrentDispatcher.BeginInvoke(priority, new DispatcherOperationCallback(delegate
            {
                frame.Continue = false;
                return null;
            }), null);
            Dispatcher.PushFrame(frame);
            if (operation.Status != DispatcherOperationStatus.Completed)
            {
                operation.Abort();
            }
        }
    }
}
