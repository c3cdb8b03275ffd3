/*
 * Takes the title-bar icon off a WPF window through the Win32 API. The public overload gets the
 * window's handle; when the native window does not exist yet, it waits for SourceInitialized and
 * retries with the new handle. The private overload gives the window the modal-dialog frame style
 * and clears its big and small icons. It then asks the system to redraw the frame without moving,
 * resizing or reordering the window.
 */
using System;
using System.Runtime.InteropServices;
using System.Windows;
using System.Windows.Interop;

namespace GrapeCity.Wpf.SpreadSheet.Dialogs
{
    /// <summary>
    /// Takes the icon off a dialog's title bar, as dialog windows show none.
    /// </summary>
    internal static class IconHelper
    {
        private const int GWL_EXSTYLE = -20;
        private const int WS_EX_DLGMODALFRAME = 0x0001;
        private const int SWP_NOSIZE = 0x0001;
        private const int SWP_NOMOVE = 0x0002;
        private const int SWP_NOZORDER = 0x0004;
        private const int SWP_FRAMECHANGED = 0x0020;
        private const uint WM_SETICON = 0x0080;

        [DllImport("user32.dll")]
        private static extern int GetWindowLong(IntPtr hwnd, int index);

        [DllImport("user32.dll")]
        private static extern int SetWindowLong(IntPtr hwnd, int index, int newStyle);

        [DllImport("user32.dll")]
        private static extern bool SetWindowPos(IntPtr hwnd, IntPtr hwndInsertAfter, int x, int y, int width, int height, uint flags);

        [DllImport("user32.dll")]
        private static extern IntPtr SendMessage(IntPtr hwnd, uint msg, IntPtr wParam, IntPtr lParam);

        /// <summary>
        /// Works on a window that has no handle yet by waiting for its handle to be made.
        /// </summary>
        public static void RemoveIcon(Window window)
        {
            IntPtr hwnd = new WindowInteropHelper(window).Handle;
            if (hwnd == IntPtr.Zero)
            {
                // The handler reads the handle again, because the handle only exists once
                // SourceInitialized is raised.
                window.SourceInitialized += (s, e) => RemoveIcon(new WindowInteropHelper(window).Handle);
                return;
            }
            RemoveIcon(hwnd);
        }

        private static void RemoveIcon(IntPtr hwnd)
        {
            int extendedStyle = GetWindowLong(hwnd, GWL_EXSTYLE);
            // Keeps the existing extended styles and adds only the dialog frame bit.
            SetWindowLong(hwnd, GWL_EXSTYLE, extendedStyle | WS_EX_DLGMODALFRAME);
            // For WM_SETICON, wParam 1 selects the big icon and 0 the small one; passing a zero
            // icon handle clears each.
            SendMessage(hwnd, WM_SETICON, new IntPtr(1), IntPtr.Zero);
            SendMessage(hwnd, WM_SETICON, IntPtr.Zero, IntPtr.Zero);
            // The style change is applied through a frame-changed redraw. The zero position and
            // size are ignored because of the no-move and no-size flags.
            SetWindowPos(hwnd, IntPtr.Zero, 0, 0, 0, 0, SWP_NOMOVE | SWP_NOSIZE | SWP_NOZORDER | SWP_FRAMECHANGED);
        }
    }
}
