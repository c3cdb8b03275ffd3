using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

namespace GrapeCity.Wpf.SpreadSheet.Controls
{
    /// <summary>
    /// The bar between split panes. It is turned off (IsEnabled) while a cell is edited or a range
    /// is picked, so the split cannot change meanwhile.
    /// </summary>
    internal sealed class SplitBar : Border
    {
        internal SplitBar(bool isHorizontal)
        {
            IsHorizontal = isHorizontal;
            Background = SystemColors.ControlBrush;
            BorderBrush = SystemColors.ControlDarkBrush;
            BorderThickness = isHorizontal ? new Thickness(0, 1, 0, 1) : new Thickness(1, 0, 1, 0);
            Cursor = isHorizontal ? Cursors.SizeNS : Cursors.SizeWE;
        }

        /// <summary>
        /// Whether the bar lies between pane rows (true) or pane columns.
        /// </summary>
        internal bool IsHorizontal { get; }
    }
}
