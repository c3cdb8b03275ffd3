using System.Windows;
using GrapeCity.Wpf.SpreadSheet.Design.Common;

namespace GrapeCity.Wpf.SpreadSheet.Design.MessageBox
{
    /// <summary>
    /// Message boxes of the designer, captioned with its name and owned by the window of the
    /// element they are about.
    /// </summary>
    internal static class SpreadMessageBox
    {
        public static MessageBoxResult Show(DependencyObject owner, string text, MessageBoxButton button, MessageBoxImage image)
        {
            string caption = ResourceHelper.GetString("SpreadMessageBox_Caption");
            Window window = owner == null ? null : Window.GetWindow(owner);
            return window != null
                ? System.Windows.MessageBox.Show(window, text, caption, button, image)
                : System.Windows.MessageBox.Show(text, caption, button, image);
        }
    }
}
