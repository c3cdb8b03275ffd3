using System.Runtime.InteropServices;
using System.Windows;
using System.Windows.Media;

namespace DevComponents.WPF.Controls
{
    /// <summary>
    /// Reads the pointer position from the system cursor. During a drag WPF's Mouse.GetPosition is not
    /// updated, so the drag-drop code asks the system instead.
    /// </summary>
    public static class MousePositionExtension
    {
        [StructLayout(LayoutKind.Sequential)]
        private struct Win32Point
        {
            public int X;
            public int Y;
        }

        [DllImport("user32.dll")]
        [return: MarshalAs(UnmanagedType.Bool)]
        private static extern bool GetCursorPos(ref Win32Point pt);

        /// <summary>
        /// Returns the cursor position relative to the visual; (0, 0) when the visual is not shown.
        /// </summary>
        public static Point TrueCursorPosition(this Visual relativeTo)
        {
            if (relativeTo == null || PresentationSource.FromVisual(relativeTo) == null)
                return new Point();
            Win32Point w32Mouse = new Win32Point();
            GetCursorPos(ref w32Mouse);
            return relativeTo.PointFromScreen(new Point(w32Mouse.X, w32Mouse.Y));
        }
    }
}
