using System.Windows;
using System.Windows.Controls;

namespace DevComponents.WPF.Controls
{
    /// <summary>
    /// Line drawn between a tabular control's pinned rows and its scrolling rows.
    /// </summary>
    public class PinnedRowsSeparator : Control
    {
        static PinnedRowsSeparator()
        {
            DefaultStyleKeyProperty.OverrideMetadata(typeof(PinnedRowsSeparator), new FrameworkPropertyMetadata(typeof(PinnedRowsSeparator)));
        }

        public static readonly DependencyProperty PinProperty =
            DependencyProperty.Register("Pin", typeof(RowPin), typeof(PinnedRowsSeparator), new FrameworkPropertyMetadata(RowPin.NotPinned));

        /// <summary>
        /// Which pinned rows (top or bottom) the separator closes.
        /// </summary>
        public RowPin Pin
        {
            get { return (RowPin)GetValue(PinProperty); }
            set { SetValue(PinProperty, value); }
        }
    }
}
