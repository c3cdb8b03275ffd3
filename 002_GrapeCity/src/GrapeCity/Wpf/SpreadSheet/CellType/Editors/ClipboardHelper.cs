using System;
using System.Runtime.InteropServices;
using System.Threading;
using System.Windows;

namespace GrapeCity.Wpf.SpreadSheet.CellType.Editors
{
    /// <summary>
    /// Puts text on the clipboard, trying again while another program holds it open.
    /// </summary>
    internal static class ClipboardHelper
    {
        /// <summary>
        /// True when the text got onto the clipboard within the given number of tries.
        /// </summary>
        public static bool TrySetText(string text, bool copy, uint retryTimes, int retryDelay)
        {
            if (text == null)
            {
                return false;
            }
            for (uint attempt = 0; ; attempt++)
            {
                try
                {
                    Clipboard.SetDataObject(new DataObject(DataFormats.UnicodeText, text), copy);
                    return true;
                }
                catch (COMException)
                {
                    if (attempt >= retryTimes)
                    {
                        return false;
                    }
                    Thread.Sleep(retryDelay);
                }
            }
        }
    }
}
