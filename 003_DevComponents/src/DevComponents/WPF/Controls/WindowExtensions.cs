using System;
using System.Windows;
using System.Windows.Interop;

namespace DevComponents.WPF.Controls
{
	public static class WindowExtensions
	{
		/// <summary>
		/// Removes the maximize and minimize buttons from a window.
		/// </summary>
		/// <param name="window"></param>
		public static void RemoveMaximizeAndMinimizeButtons(this Window window)
		{
			// Get this window's handle
			IntPtr hwnd = new WindowInteropHelper(window).Handle;

			// Change the window style to not show the minimize and maximize buttons
			int extendedStyle = NativeMethods.GetWindowLong(hwnd, NativeMethods.GWL_STYLE);
			// Clearing both bits with a mask leaves every other style flag of the window as it is.
			int newStyle = extendedStyle & ~NativeMethods.WS_MINIMIZEBOX & ~NativeMethods.WS_MAXIMIZEBOX;
			NativeMethods.SetWindowLong(hwnd, NativeMethods.GWL_STYLE, newStyle);
		}

		private class NativeMethods
		{
			internal const int GWL_STYLE = -16;
			internal const int WS_MAXIMIZEBOX = 0x10000;
			internal const int WS_MINIMIZEBOX = 0x20000;

			[System.Runtime.InteropServices.DllImport("user32.dll")]
			internal static extern int GetWindowLong(IntPtr hWnd, int index);

			[System.Runtime.InteropServices.DllImport("user32.dll")]
			internal static extern int SetWindowLong(IntPtr hWnd, int index, int value);
		}
	}
}
