/*
 * Holds one process-wide native owner handle and applies it to WPF windows through reflection.
 * Also defers closing a dialog onto that dialog's own dispatcher. OwnerHandle must be set to a
 * nonzero value before TrySetOwner has any effect.
 */
using System;
using System.Reflection;
using System.Windows;
using System.Windows.Threading;
using GrapeCity.Wpf.SpreadSheet.Design.Dialogs;

internal static class DialogOwnerHelper
{
    private static nint ownerHandle;

    public static void CloseDialogOnDispatcher(this DialogWindow dialog)
    {
        if (dialog != null)
        {
            // ApplicationIdle priority runs the close only after pending input and render work on
            // that dispatcher has finished; a null dialog is ignored.
            dialog.Dispatcher.BeginInvoke(new Action(() => dialog.CloseSafely()), DispatcherPriority.ApplicationIdle, Array.Empty<object>());
        }
    }

    /// <summary>
    /// Returns false when no handle is stored or when any exception is thrown; otherwise it returns
    /// true.
    /// </summary>
    public static bool TrySetOwner(Window window)
    {
        try
        {
            if (OwnerHandle != IntPtr.Zero)
            {
                SetOwnerHandle(window, OwnerHandle);
                return true;
            }
        }
        catch
        {
        }
        return false;
    }

    private static void SetOwnerHandle(Window window, nint ptr)
    {
        MethodInfo method = typeof(Window).GetMethod("SetOwnerHandle", BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic);
        if (method != null)
        {
            method.Invoke(window, new object[] { ptr });
        }
    }

    public static nint OwnerHandle
    {
        get
        {
            return ownerHandle;
        }
        set
        {
            ownerHandle = value;
        }
    }
}
