using System;
using System.Runtime.InteropServices;
using System.Windows;
using System.Windows.Interop;

/// <summary>
/// Ties a WPF window to a native owner window and hands the focus back to it.
/// </summary>
internal static class WindowFocusHelper
{
    [DllImport("user32.dll")]
    [return: MarshalAs(UnmanagedType.Bool)]
    private static extern bool SetForegroundWindow(IntPtr hWnd);

    /// <summary>
    /// Makes the native window the owner of the WPF window, so it stays above it.
    /// </summary>
    public static void SetOwner(IntPtr ownerHandle, Window window)
    {
        new WindowInteropHelper(window).Owner = ownerHandle;
    }

    /// <summary>
    /// Brings the window's native owner to the foreground, if it has one.
    /// </summary>
    public static void ActivateOwner(Window window)
    {
        IntPtr owner = new WindowInteropHelper(window).Owner;
        if (owner != IntPtr.Zero)
        {
            SetForegroundWindow(owner);
        }
    }
}
