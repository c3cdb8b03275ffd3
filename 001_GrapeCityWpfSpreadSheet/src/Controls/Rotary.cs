/*
 * Draws a half-circle angle picker and turns mouse input into a text angle on its host. On load it
 * walks up the visual tree, falling back to the logical tree, to the nearest TextRotationControl.
 * It then redraws whenever that host's value, IsVIndent or IsHideHand changes, and on unload it
 * detaches those handlers. A click captures the mouse, and every move while captured sets the
 * host's angle from AngleOf and clears IsVIndent. Rendering draws 13 dots at 15-degree steps on a
 * radius fitted to the size, then the hand, a red tip and a rotated label at the host's angle.
 */
using System;
using System.Globalization;
using System.Windows;
using System.Windows.Input;
using System.Windows.Media;
using GrapeCity.Wpf.SpreadSheet.Dialogs;

namespace GrapeCity.Wpf.SpreadSheet.Controls
{
    /// <summary>
    /// The half dial of the text orientation box: dots every 15 degrees from -90 to 90 and a hand
    /// at the current angle. Clicking or dragging sets the angle of the
    /// <see cref="TextRotationControl"/> it sits in; the hand is hidden while that control shows
    /// stacked (vertical) text or no angle.
    /// </summary>
    internal class Rotary : FrameworkElement
    {
        /// <summary>
        /// Null until the element is loaded inside a TextRotationControl, and again after unload;
        /// while it is null, clicks are ignored and no hand is drawn.
        /// </summary>
        private TextRotationControl _host;

        public Rotary()
        {
            MinWidth = 80;
            MinHeight = 120;
            Loaded += OnLoaded;
            Unloaded += OnUnloaded;
        }

        private void OnLoaded(object sender, RoutedEventArgs e)
        {
            _host = FindHost();
            if (_host != null)
            {
                _host.ValueChanged += OnHostChanged;
                _host.IsVIndentChanged += OnHostChanged;
                _host.IsHideHandChanged += OnHostChanged;
            }
            InvalidateVisual();
        }

        private void OnUnloaded(object sender, RoutedEventArgs e)
        {
            if (_host != null)
            {
                _host.ValueChanged -= OnHostChanged;
                _host.IsVIndentChanged -= OnHostChanged;
                _host.IsHideHandChanged -= OnHostChanged;
                _host = null;
            }
        }

        private TextRotationControl FindHost()
        {
            DependencyObject current = this;
            while (current != null)
            {
                // The visual parent comes first; the logical parent is used when there is no
                // visual parent.
                current = VisualTreeHelper.GetParent(current) ?? LogicalTreeHelper.GetParent(current);
                if (current is TextRotationControl host)
                {
                    return host;
                }
            }
            return null;
        }

        private void OnHostChanged(object sender, RoutedEventArgs e)
        {
            InvalidateVisual();
        }

        private Point Center
        {
            // The centre sits 4 pixels in from the left edge and halfway down, so the dial opens
            // to the right.
            get { return new Point(4, RenderSize.Height / 2); }
        }

        private double Radius
        {
            // The radius fits both the width and half the height, less margins: 100 by 120 gives
            // min(88, 52) = 52.
            get { return Math.Max(0, Math.Min(RenderSize.Width - 12, RenderSize.Height / 2 - 8)); }
        }

        /// <summary>
        /// The angle, in whole degrees from -90 (down) to 90 (up), of the point as seen from the
        /// dial's centre.
        /// </summary>
        internal static int AngleOf(Point center, Point point)
        {
            // Screen Y grows downward, so dy is flipped to make up positive. A point left of the
            // centre is clamped to dx 0 and maps to straight up or down, so the angle cannot pass
            // 90. For example, a point 30 right of and 30 above the centre gives atan2(30, 30) =
            // 45.
            double dx = Math.Max(0, point.X - center.X);
            double dy = center.Y - point.Y;
            double degrees = Math.Atan2(dy, dx) * 180 / Math.PI;
            return (int)Math.Round(Math.Max(-90, Math.Min(90, degrees)));
        }

        protected override void OnMouseLeftButtonDown(MouseButtonEventArgs e)
        {
            base.OnMouseLeftButtonDown(e);
            if (IsEnabled && _host != null)
            {
                // Capturing keeps move events coming during a drag, even outside the element,
                // until button up releases the capture.
                CaptureMouse();
                SetAngle(e.GetPosition(this));
                e.Handled = true;
            }
        }

        protected override void OnMouseMove(MouseEventArgs e)
        {
            base.OnMouseMove(e);
            if (IsMouseCaptured)
            {
                SetAngle(e.GetPosition(this));
            }
        }

        protected override void OnMouseLeftButtonUp(MouseButtonEventArgs e)
        {
            base.OnMouseLeftButtonUp(e);
            if (IsMouseCaptured)
            {
                ReleaseMouseCapture();
            }
        }

        private void SetAngle(Point point)
        {
            int angle = AngleOf(Center, point);
            // Setting an angle clears IsVIndent, because the hand is hidden while IsVIndent is
            // set.
            _host.IsVIndent = false;
            _host.Value = angle;
            InvalidateVisual();
        }

        protected override void OnRender(DrawingContext dc)
        {
            Brush ink = IsEnabled ? Brushes.Black : Brushes.Gray;
            Point center = Center;
            double radius = Radius;
            // A transparent fill over the whole area makes every point hit-testable, so clicks
            // between the dots still reach the element.
            dc.DrawRectangle(Brushes.Transparent, null, new Rect(RenderSize));
            for (int degrees = -90; degrees <= 90; degrees += 15)
            {
                double rad = degrees * Math.PI / 180;
                var dot = new Point(center.X + radius * Math.Cos(rad), center.Y - radius * Math.Sin(rad));
                // Dots at multiples of 45 degrees (-90, -45, 0, 45, 90) are drawn larger.
                double size = degrees % 45 == 0 ? 2.5 : 1.5;
                dc.DrawEllipse(ink, null, dot, size, size);
            }

            if (_host == null || _host.IsVIndent || _host.IsHideHand || !_host.Value.HasValue)
            {
                return;
            }
            double angle = _host.Value.Value * Math.PI / 180;
            var pen = new Pen(ink, 1);
            var end = new Point(center.X + radius * Math.Cos(angle), center.Y - radius * Math.Sin(angle));
            dc.DrawLine(pen, center, end);
            dc.DrawEllipse(Brushes.Red, null, end, 3, 3);

            var text = new FormattedText(UI.ResourceManagers.AlignmentView.GetString("Alignment.TextRotationControl.OrientationText") ?? "Text", CultureInfo.CurrentUICulture, FlowDirection.LeftToRight,
                new Typeface("Segoe UI"), 11, ink, VisualTreeHelper.GetDpi(this).PixelsPerDip);
            // The label is rotated about the centre by the negated angle, because WPF rotates
            // clockwise while the dial counts counter-clockwise. It is drawn just right of the
            // centre, so it lies along the hand.
            dc.PushTransform(new RotateTransform(-_host.Value.Value, center.X, center.Y));
            dc.DrawText(text, new Point(center.X + 8, center.Y - text.Height / 2));
            dc.Pop();
        }
    }
}
