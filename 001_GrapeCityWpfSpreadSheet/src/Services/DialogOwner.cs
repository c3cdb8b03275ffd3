using System.Windows;

namespace GrapeCity.Wpf.SpreadSheet.Services
{
    /// <summary>
    /// Finds the window a dialog opened from an element belongs over: the element's window once
    /// it is shown, else the application's main window.
    /// </summary>
    internal static class DialogOwner
    {
        internal static Window Find(DependencyObject element)
        {
            Window window = element != null ? Window.GetWindow(element) : null;
            if (window != null && window.IsLoaded)
            {
                return window;
            }
            Application application = Application.Current;
            Window main = application != null ? application.MainWindow : null;
            return main != null && main.IsLoaded ? main : null;
        }

        /// <summary>
        /// Makes the window a dialog's owner, when there is one.
        /// </summary>
        internal static void Assign(Window dialog, DependencyObject element)
        {
            Window owner = Find(element);
            if (owner != null && owner != dialog)
            {
                dialog.Owner = owner;
            }
        }
    }
}
