using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Input;
using System.Windows.Media;

namespace GrapeCity.Wpf.SpreadSheet.Controls
{
    /// <summary>
    /// The bar between split panes. It is turned off (IsEnabled) while a cell is edited or a range
    /// is picked, so the split cannot change meanwhile. Dragging it follows the mouse; on release
    /// the split moves there.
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

        protected override void OnMouseLeftButtonDown(MouseButtonEventArgs e)
        {
            base.OnMouseLeftButtonDown(e);
            if (IsEnabled && CaptureMouse())
            {
                e.Handled = true;
            }
        }

        protected override void OnMouseMove(MouseEventArgs e)
        {
            base.OnMouseMove(e);
            if (IsMouseCaptured && Parent is UIElement owner)
            {
                Point point = e.GetPosition(owner);
                Rect slot = LayoutInformation.GetLayoutSlot(this);
                RenderTransform = IsHorizontal
                    ? new TranslateTransform(0, point.Y - slot.Y - slot.Height / 2)
                    : new TranslateTransform(point.X - slot.X - slot.Width / 2, 0);
            }
        }

        protected override void OnMouseLeftButtonUp(MouseButtonEventArgs e)
        {
            base.OnMouseLeftButtonUp(e);
            if (IsMouseCaptured)
            {
                ReleaseMouseCapture();
                RenderTransform = null;
                if (Parent is BelnoRex spread)
                {
                    Point point = e.GetPosition(spread);
                    spread.MoveSplit(IsHorizontal, IsHorizontal ? point.Y : point.X);
                }
                e.Handled = true;
            }
        }

        protected override void OnLostMouseCapture(MouseEventArgs e)
        {
            base.OnLostMouseCapture(e);
            RenderTransform = null;
        }
    }
}
