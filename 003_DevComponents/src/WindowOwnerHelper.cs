/*
 * Links windows to the main window of this process's parent process, but only when the running
 * application is an App with IsVsixActivation set. SetOwner looks up the parent process id through
 * ProcessHelper, stops when the id is not positive or the parent has no main window handle, and
 * otherwise passes the handle and window to WindowFocusHelper.SetOwner. ReleaseOwner re-enables
 * the parent's main window when the parent is found, then calls WindowFocusHelper.ActivateOwner.
 * In any other application both methods return without doing anything.
 */
using System;
using System.Windows;
using System.Windows.Interop;
using System.Diagnostics;
using GrapeCity.Wpf.SpreadSheet.Design.Views;

class WindowOwnerHelper
{
    public static void SetOwner(Window window)
    {
        // The type test comes before the cast, so a null Application.Current or a different
        // Application subclass skips everything.
        if (System.Windows.Application.Current is App &&
            ((App)System.Windows.Application.Current).IsVsixActivation)
        {
            var currentProcess = System.Diagnostics.Process.GetCurrentProcess();
            // As in ReleaseOwner, a non-positive id means no host process was found, so ownership
            // is skipped.
            int vsProcId = ProcessHelper.GetParentProcessId(currentProcess);
            if (vsProcId <= 0)
                return;

            // GetProcessById raises ArgumentException if the parent has exited since its id was
            // read, and that exception reaches the caller.
            var vsProcess = Process.GetProcessById(vsProcId);
            SetOwner(vsProcess, window);
        }
    }
    public static void ReleaseOwner(Window window)
    {
        if (System.Windows.Application.Current is App &&
            ((App)System.Windows.Application.Current).IsVsixActivation)
        {
            var currentProcess = System.Diagnostics.Process.GetCurrentProcess();
            int vsProcId = ProcessHelper.GetParentProcessId(currentProcess);
            if (vsProcId>0)
            {
                var vsProcess = Process.GetProcessById(vsProcId);
                // Passes the parent's main window handle and true to
                // NativeWindowMethods.SetWindowEnabled.
                NativeWindowMethods.SetWindowEnabled(vsProcess.MainWindowHandle, true);
            }
            // Runs even when no parent process was found, unlike the enable step above.
            WindowFocusHelper.ActivateOwner(window);
        }
    }

    private static void SetOwner(Process vsProcess, Window window)
    {
        var vsHandle = vsProcess.MainWindowHandle;
        // MainWindowHandle is zero when the parent has no main window, and in that case the window
        // is left without an owner.
        if (vsHandle == IntPtr.Zero)
            return;
        WindowFocusHelper.SetOwner(vsHandle, window);
    }
}
