/*
 * Slides the "ContentBorder" template part off one edge or back into view by moving its
 * TranslateTransform according to State. Changing State starts a storyboard toward the point from
 * GetTargetPoint; IsAnimating stays true until it ends, and then the control enters the visual
 * state of the same name. A "DragThumb" part lets the user drag docked content along the docked
 * axis, and the total drag distance decides whether the content returns to Normal or snaps back to
 * its docked spot. On load and on resize, the transform jumps to the target point without
 * animation.
 */
using System;
using System.ComponentModel;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Media;
using System.Windows.Media.Animation;

namespace DevComponents.WPF.Controls
{
    [DesignTimeVisible(false)]
    public class SlidingContentControl : ContentControl
    {
        static SlidingContentControl()
        {
            DefaultStyleKeyProperty.OverrideMetadata(typeof (SlidingContentControl),
                                                     new FrameworkPropertyMetadata(typeof (SlidingContentControl)));
        }

        public bool IsInPosition
        {
            // IsDragging and IsAnimating are set only by the drag handlers and by AnimateState.
            get { return !IsDragging && !IsAnimating; }
        }

        private bool _IsDragging;
        
        public bool IsDragging
        {
            get { return _IsDragging; }
            private set { _IsDragging = value; }
        }

        private bool _IsAnimating;

        public bool IsAnimating
        {
            get { return _IsAnimating; }
            private set { _IsAnimating = value; }
        }

        public static readonly ComponentResourceKey DragThumbStyleKey = new ComponentResourceKey(typeof(SlidingContentControl), "DragThumbStyleKey");
        /// <summary>
        /// The slide lasts 0.2 seconds by default.
        /// </summary>
        public static readonly DependencyProperty DurationProperty = DependencyProperty.Register("Duration", typeof(Duration), typeof(SlidingContentControl), new UIPropertyMetadata(new Duration(TimeSpan.FromSeconds(.2))));

        [Description("The duration of the sliding animation.")]
        [Category("Metro")]
        [Browsable(true)]
        public Duration Duration
        {
            get { return ((Duration)GetValue(DurationProperty)); }
            set
            {
                SetCurrentValue(DurationProperty, value);
            }
        }

        public static readonly DependencyProperty ShowSlideThumbWhenDockedProperty = DependencyProperty.Register("ShowSlideThumbWhenDocked", typeof(bool), typeof(SlidingContentControl), new UIPropertyMetadata(true));

        [Description("Determines whether a Thumb is shown on the edge of the control which allows the user to drag the content back into view.")]
        [Category("Metro")]
        [Browsable(true)]
        public bool ShowSlideThumbWhenDocked
        {
            get { return ((bool)GetValue(ShowSlideThumbWhenDockedProperty)); }
            set
            {
                SetCurrentValue(ShowSlideThumbWhenDockedProperty, value);
            }
        }

        /// <summary>
        /// Every State change, whether from code, a binding or a drag, animates through
        /// OnStateChanged.
        /// </summary>
        public static readonly DependencyProperty StateProperty = DependencyProperty.Register("State", typeof(SlidingContentControlState), typeof(SlidingContentControl), new UIPropertyMetadata(SlidingContentControlState.Normal, (a, b) => ((SlidingContentControl)a).OnStateChanged((SlidingContentControlState)b.OldValue, (SlidingContentControlState)b.NewValue)));

        [Description("Determines whether the content is in view (State = Normal) or off view to the left, right, bottom or top.")]
        [Category("Metro")]
        [Browsable(true)]
        public SlidingContentControlState State
        {
            get { return ((SlidingContentControlState)GetValue(StateProperty)); }
            set
            {
                SetCurrentValue(StateProperty, value);
            }
        }

        private FrameworkElement _ContentBorder;

        public override void OnApplyTemplate()
        {
            base.OnApplyTemplate();
            // Without ContentBorder, the thumb is not hooked up, and AnimateState and
            // SetCurrentLocation return early.
            _ContentBorder = GetTemplateChild("ContentBorder") as FrameworkElement;
            
            if (_ContentBorder != null)
            {
                var thumb = GetTemplateChild("DragThumb") as Thumb;
                if (thumb != null)
                {
                    thumb.DragDelta += OnDragDelta;
                    thumb.DragCompleted += OnDragCompleted;
                }

                // Once loaded, the content is placed at its state position without animation, so a
                // control that starts docked begins off view.
                Loaded += (s, e) =>
                {
                    SetCurrentLocation();
                };
            }
        }

        private void OnStateChanged(SlidingContentControlState oldValue, SlidingContentControlState newValue)
        {
            SyncLocationWithState();
        }

        private void OnDragDelta(object sender, DragDeltaEventArgs e)
        {
            // SetCurrentLocation installs a TranslateTransform, and this cast depends on it. Each
            // delta swaps in a new transform offset only along the docked axis. In Normal state
            // nothing moves, but IsDragging still becomes true.
            TranslateTransform transform = (TranslateTransform) _ContentBorder.RenderTransform;
            var state = State;
            if (state == SlidingContentControlState.DockedLeft || state == SlidingContentControlState.DockedRight)
            {
                _ContentBorder.RenderTransform = new TranslateTransform(transform.X + e.HorizontalChange, 0);
            }
            else if (state == SlidingContentControlState.DockedBottom || state == SlidingContentControlState.DockedTop)
            {
                _ContentBorder.RenderTransform = new TranslateTransform(0, transform.Y + e.VerticalChange);
            }
            IsDragging = true;
        }

        private void OnDragCompleted(object sender, DragCompletedEventArgs e)
        {
            // The drag change here is the total since the drag began. For example, 2 px counts as
            // a tap and opens the content, 50 px snaps it back to docked, and 200 px opens it. In
            // Normal state lastDelta stays 0, so State is set to its current value and nothing
            // animates.
            double lastDelta = 0;
            var state = State;
            if (state == SlidingContentControlState.DockedLeft || state == SlidingContentControlState.DockedRight)
            {
                lastDelta = Math.Abs(e.HorizontalChange);
            }
            else if (state == SlidingContentControlState.DockedBottom || state == SlidingContentControlState.DockedTop)
            {
                lastDelta = Math.Abs(e.VerticalChange);
            }

            if (lastDelta < 3)
            {
                State = SlidingContentControlState.Normal;
            }
            else if (lastDelta < 160)
            {
                // State does not change here, so no callback fires, and the content has to be
                // animated back to its docked point explicitly.
                SyncLocationWithState();
            }
            else
            {
                State = SlidingContentControlState.Normal;
            }

            // The snap animation has already begun by now, and IsAnimating stays true until the
            // storyboard completes.
            IsDragging = false;
        }

        private void SyncLocationWithState()
        {
            AnimateState();
        }

        private void AnimateState()
        {
            if (_ContentBorder == null)
                return;
            Duration duration = Duration;
            Point targetPoint = GetTargetPoint();
            // Only To is set, so each animation starts from the transform's current X or Y. A
            // partly dragged panel therefore slides on from where it was released.
            DoubleAnimation animationX = new DoubleAnimation() { BeginTime = TimeSpan.FromSeconds(0), To = targetPoint.X, Duration = duration };
            DoubleAnimation animationY = new DoubleAnimation() { BeginTime = TimeSpan.FromSeconds(0), To = targetPoint.Y, Duration = duration };

            Storyboard.SetTarget(animationX, _ContentBorder);
            Storyboard.SetTarget(animationY, _ContentBorder);
            Storyboard.SetTargetProperty(animationX, new PropertyPath("(FrameworkElement.RenderTransform).(TranslateTransform.X)"));
            Storyboard.SetTargetProperty(animationY, new PropertyPath("(FrameworkElement.RenderTransform).(TranslateTransform.Y)"));

            Storyboard sb = new Storyboard();
            sb.Children.Add(animationX);
            sb.Children.Add(animationY);

            IsAnimating = true;
            sb.Completed += (s, e) =>
            {
                // Visual state names match the enum names, such as "Normal" or "DockedLeft".
                VisualStateManager.GoToState(this, State.ToString(), true);
                IsAnimating = false;
            };
            sb.Begin();
        }

        private Point GetTargetPoint()
        {
            double x = 0, y = 0;
            // 1 pixel extra to remove any border artifacts during animation
            if (State == SlidingContentControlState.DockedLeft)
                x = -ActualWidth - 1;
            else if (State == SlidingContentControlState.DockedRight)
                x = ActualWidth + 1;
            else if (State == SlidingContentControlState.DockedTop)
                y = -ActualHeight - 1;
            else if (State == SlidingContentControlState.DockedBottom)
                y = ActualHeight + 1;

            // For example, with an ActualWidth of 300 and State DockedLeft the point is (-301, 0),
            // and Normal gives (0, 0).
            return new Point(x, y);
        }

        private void SetCurrentLocation()
        {
            if (_ContentBorder == null)
                return;
            Point p = GetTargetPoint();
            // Assigning a new transform moves the content at once, with no animation.
            _ContentBorder.RenderTransform = new TranslateTransform(p.X, p.Y);
        }

        protected override void OnRenderSizeChanged(SizeChangedInfo sizeInfo)
        {
            base.OnRenderSizeChanged(sizeInfo);
            // Docked offsets depend on ActualWidth and ActualHeight, so they are recomputed after
            // each resize to keep docked content fully out of view.
            SetCurrentLocation();
        }
    }
}
