using System.Windows;
using System.Windows.Controls;

namespace DevComponents.WPF.Controls
{
    /// <summary>
    /// Line drawn between a tabular control's pinned columns and its scrolling columns.
    /// </summary>
    public class PinnedColumnsSeparator : Control
    {
        static PinnedColumnsSeparator()
        {
            DefaultStyleKeyProperty.OverrideMetadata(typeof(PinnedColumnsSeparator), new FrameworkPropertyMetadata(typeof(PinnedColumnsSeparator)));
        }

        public static readonly DependencyProperty PinProperty =
            DependencyProperty.Register("Pin", typeof(ColumnPin), typeof(PinnedColumnsSeparator), new FrameworkPropertyMetadata(ColumnPin.NotPinned));

        /// <summary>
        /// Which pinned columns (left or right) the separator closes.
        /// </summary>
        public ColumnPin Pin
        {
            get { return (ColumnPin)GetValue(PinProperty); }
            set { SetValue(PinProperty, value); }
        }
    }
}
