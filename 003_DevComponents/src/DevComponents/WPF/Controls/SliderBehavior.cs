/*
 * Attached property that, when set on a Slider, makes a mouse press jump the value to the pressed
 * point and keep it following the pointer until release. The press handler sets the value,
 * captures the mouse and subscribes move and release handlers. The release handler undoes that
 * capture and those subscriptions.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

namespace DevComponents.WPF.Controls
{
    public static class SliderBehavior
    {
        public static readonly DependencyProperty IsMoveToPointEnabledProperty = DependencyProperty.RegisterAttached(
            "IsMoveToPointEnabled", typeof(bool), typeof(SliderBehavior),
            new UIPropertyMetadata(false, (o, args) =>
            {
                var slider = (Slider)o;

                // WPF calls this only when the value changes, so repeated sets of true do not add
                // the handler twice.
                if ((bool)args.NewValue)
                {
                    slider.PreviewMouseDown += slider_MouseDown;
                }
                else
                {
                    slider.PreviewMouseDown -= slider_MouseDown;
                }
            }));

        public static bool GetIsMoveToPointEnabled(Slider obj)
        {
            return (bool)obj.GetValue(IsMoveToPointEnabledProperty);
        }

        public static void SetIsMoveToPointEnabled(Slider obj, bool value)
        {
            obj.SetValue(IsMoveToPointEnabledProperty, value);
        }

        private static void slider_MouseDown(object sender, MouseButtonEventArgs e)
        {
            var slider = (Slider)sender;
            var position = e.GetPosition(slider);
            AdjustSliderValue(slider, position);
            // Move and release handlers are attached only when capture succeeds, so dragging
            // outside the slider still reaches them.
            if (slider.CaptureMouse())
            {
                slider.MouseMove += slider_MouseMove;
                slider.MouseUp += slider_MouseUp;
            }
        }

        private static void slider_MouseMove(object sender, MouseEventArgs e)
        {
            var slider = (Slider)sender;
            AdjustSliderValue(slider, e.GetPosition(slider));
        }

        private static void slider_MouseUp(object sender, MouseButtonEventArgs e)
        {
            var slider = (Slider)sender;
            slider.ReleaseMouseCapture();
            // Removing these stops later pointer moves from changing the value once the button is
            // up.
            slider.MouseMove -= slider_MouseMove;
            slider.MouseUp -= slider_MouseUp;
        }

        private static void AdjustSliderValue(Slider slider, Point point)
        {
            if (slider.Orientation == Orientation.Horizontal)
            {
                // Linear map from the left edge, e.g. Minimum 0, Maximum 100, width 200, no
                // border, X 50 gives 25.
                slider.Value = slider.Minimum + point.X / (slider.ActualWidth - slider.BorderThickness.Left - slider.BorderThickness.Right)
                               * (slider.Maximum - slider.Minimum);
            }
            else
            {
                // Y grows downward, so the top maps to Maximum, e.g. range 0–10, height 100, Y 20
                // gives 10 - 2 = 8.
                slider.Value = slider.Maximum - point.Y / (slider.ActualHeight - slider.BorderThickness.Top - slider.BorderThickness.Bottom)
                               * (slider.Maximum - slider.Minimum);
            }
        }
    }
}
