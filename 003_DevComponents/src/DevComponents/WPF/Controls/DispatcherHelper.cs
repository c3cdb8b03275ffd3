using System.Threading;
using System.Windows.Threading;

namespace DevComponents.WPF.Controls
{
  /// <summary>
  /// Utility to help with doing events on the UI thread.
  /// </summary>
  /// <example><c>DispatcherHelper.WaitForPriority(DispatcherPriority.ApplicationIdle);</c></example>
  public static class DispatcherHelper
  {
    /// <summary>
    /// Runs a nested message loop on the current thread until every queued operation at or above
    /// the given priority has run.
    /// </summary>
    public static void WaitForPriority(DispatcherPriority priority)
    {
      var frame = new DispatcherFrame();

      DispatcherOperation dispatcherOp = null;
      try
      {
        dispatcherOp = Dispatcher.CurrentDispatcher.BeginInvoke(priority, new DispatcherOperationCallback(delegate { frame.Continue = false; return null; }), frame);
        // PushFrame returns only once the callback above runs and sets Continue to false.
        Dispatcher.PushFrame(frame);
      }
      catch (System.InvalidOperationException) // invalid operation means we don't have a dispatcher for this thread
      {
        //Because we aren't currently in a dispatcher, we need to make a synchronization context if necessary to force WPF into
        //working async.
        SynchronizationContext ctx = new DispatcherSynchronizationContext(Dispatcher.CurrentDispatcher);
        SynchronizationContext.SetSynchronizationContext(ctx);

        dispatcherOp = Dispatcher.CurrentDispatcher.BeginInvoke(priority, new DispatcherOperationCallback(delegate { frame.Continue = false; return null; }), frame);
        // Off a dispatcher thread the frame is pushed only through the posted callback, so this
        // call can return before the wait completes.
        ctx.Post(delegate { Dispatcher.PushFrame(frame); }, null);   // insert this to the queue at top. Msg is dummy
      }

      // Aborting the operation if it has not yet run keeps it from stopping a later frame.
      if (dispatcherOp.Status != DispatcherOperationStatus.Completed)
      {
        dispatcherOp.Abort();
      }
    }
  }
}
