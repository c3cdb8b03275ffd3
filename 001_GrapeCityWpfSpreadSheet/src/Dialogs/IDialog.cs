using System.Windows;

namespace GrapeCity.Wpf.SpreadSheet.Dialogs
{
    /// <summary>
    /// A dialog window returned by <see cref="BuiltInDialogs"/>.
    /// </summary>
    public interface IDialog
    {
        /// <summary>
        /// The value the dialog produced: when accepted, its result; when closed otherwise, what
        /// it changed on the way (null when nothing). Null while it is open.
        /// </summary>
        object Value { get; }

        Window Owner { get; set; }

        void Show();

        /// <summary>
        /// Shows the dialog without blocking at the given screen position; NaN for either
        /// coordinate centres it over its owner.
        /// </summary>
        void Show(double left, double top);

        bool ShowDialog();

        bool ShowDialog(double left, double top);
    }
}
