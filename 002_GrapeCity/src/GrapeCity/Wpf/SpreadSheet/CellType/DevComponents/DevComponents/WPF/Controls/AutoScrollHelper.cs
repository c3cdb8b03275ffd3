/*
 * Scrolls a ScrollViewer one line at a time while the mouse stays near its leading or trailing
 * edge along one orientation. The caller passes each mouse position to DoScroll. DoScroll picks a
 * direction, and a tick interval based on how close the mouse is to the edge, then starts or stops
 * a DispatcherTimer. Each tick scrolls one line in the stored direction and reapplies the latest
 * interval. The timer stops once the viewer can't move further that way, and Stop ends scrolling
 * at any time.
 */
using System;
using System.Windows;
using System.Windows.Threading;
using System.Windows.Controls;

namespace DevComponents.WPF.Controls
{
    internal class AutoScrollHelper
    {
        public AutoScrollHelper(ScrollViewer scrollViewer, Orientation orientation)
        {
            _ScrollViewer = scrollViewer;
            _Orientation = orientation;
        }

        /// <summary>
        /// Works out to 300 * distanceFromEdge / bufferSize milliseconds, floored at 25, so ticks
        /// come faster as the mouse nears the edge. For a buffer of 20, a distance of 5 gives 300 *
        /// (1 - 15/20) = 75 ms, and a distance of 0 gives 25 ms. Subclasses can override it to
        /// change the speed curve.
        /// </summary>
        protected virtual int GetScrollTimerInterval(double distanceFromEdge, double bufferSize)
        {
            double remainder = bufferSize - distanceFromEdge;
            double scrollTimerInterval = 300 * (1 - remainder / bufferSize);
            return (int) Math.Max(scrollTimerInterval, 25);
        }

        /// <summary>
        /// True only while a timer exists and is enabled; StopScrollTimer discards the timer, so
        /// this turns false once scrolling ends.
        /// </summary>
        public bool IsScrolling
        {
            get { return _ScrollTimer != null && _ScrollTimer.IsEnabled; }
        }

        /// <summary>
        /// mousePosition is in the ScrollViewer's coordinates, and bufferSize is the width of the
        /// edge band that triggers scrolling. The return value says whether a direction was chosen,
        /// which also tells whether the timer now runs.
        /// </summary>
        public bool DoScroll(Point mousePosition, double bufferSize)
        {
            // Reset on each call so that a position outside every band stops the timer.
            _Scroll = 0;
            double distance = 0;

            // Edges are measured against the presenter that shows the scrolled content, falling
            // back to the Content element when none is found.
            FrameworkElement root = _ScrollViewer.GetFirstDescendent<ScrollContentPresenter>();
            if (root == null)
                root = _ScrollViewer.Content as FrameworkElement;

            // After translation, 0 is the top or left edge of that element.
            Point point = _ScrollViewer.TranslatePoint(mousePosition, root);
            if (_Orientation == Orientation.Vertical)
            {
                // Scrolls up only inside the top band, from 0 to bufferSize inclusive, and only
                // when the viewer is not already at the top.
                if (point.Y >= 0 && point.Y <= bufferSize && _ScrollViewer.VerticalOffset > 0)
                {
                    distance = point.Y;
                    _Scroll = -1;
                }
                else if (point.Y > root.RenderSize.Height - bufferSize)
                {
                    // Scrolls down only inside the bottom band and only while the offset is below
                    // its maximum, ExtentHeight - ViewportHeight. For example, with a height of
                    // 200 and a buffer of 20, a Y of 190 gives a distance of 10.
                    if (point.Y <= root.RenderSize.Height &&
                        _ScrollViewer.VerticalOffset < _ScrollViewer.ExtentHeight - _ScrollViewer.ViewportHeight)
                    {
                        distance = root.RenderSize.Height - point.Y;
                        _Scroll = 1;
                    }
                }
            }
            else
            {
                // Unlike the vertical case, the horizontal bands have no outer bound, so a point
                // left of 0 or right of the width still scrolls.
                if (point.X < bufferSize && _ScrollViewer.HorizontalOffset > 0)
                {
                    distance = point.X;
                    _Scroll = -1;
                }
                else if (point.X > root.RenderSize.Width - bufferSize && _ScrollViewer.HorizontalOffset < _ScrollViewer.ExtentWidth - _ScrollViewer.ViewportWidth)
                {
                    distance = root.RenderSize.Width - point.X;
                    _Scroll = 1;
                }
            }

            if (_Scroll != 0)
            {
                // The interval is stored before starting because StartScrollTimer reads it; a
                // timer that is already running picks it up on its next tick.
                _ScrollTimerInterval = GetScrollTimerInterval(distance, bufferSize);
                StartScrollTimer();
            }
            else
                StopScrollTimer();

            return _Scroll != 0;
        }

        public void Stop()
        {
            StopScrollTimer();
        }

        /// <summary>
        /// Creates a timer only when none exists, so repeated DoScroll calls keep one timer running
        /// instead of restarting it.
        /// </summary>
        private void StartScrollTimer()
        {
            if (_ScrollTimer == null)
            {
                _ScrollTimer = new DispatcherTimer {Interval = TimeSpan.FromMilliseconds(_ScrollTimerInterval) };
                _ScrollTimer.Tick += HandleScrollTimerTick;
                _ScrollTimer.Start();
            }
        }

        /// <summary>
        /// Unhooks and drops the timer, so IsScrolling turns false and the next start builds a
        /// fresh one.
        /// </summary>
        private void StopScrollTimer()
        {
            if (_ScrollTimer != null)
            {
                _ScrollTimer.Tick -= HandleScrollTimerTick;
                _ScrollTimer.Stop();
                _ScrollTimer = null;
            }
        }

        /// <summary>
        /// The Interval is reassigned only if the timer survived this tick, which applies the
        /// latest value computed by DoScroll.
        /// </summary>
        private void HandleScrollTimerTick(object sender, EventArgs e)
        {
            bool scrolled;

            if (_Orientation == Orientation.Vertical)
                scrolled = ScrollVertically(_Scroll);
            else
                scrolled = ScrollHorizontally(_Scroll);

            if (!scrolled)
                StopScrollTimer();

            if (_ScrollTimer != null)
                _ScrollTimer.Interval = TimeSpan.FromMilliseconds(_ScrollTimerInterval);
        }

        /// <summary>
        /// Scrolls one line by the sign of scroll and returns whether room remains in that
        /// direction, so the tick handler stops at the top or bottom.
        /// </summary>
        private bool ScrollVertically(int scroll)
        {
            if (scroll < 0)
            {
                _ScrollViewer.LineUp();
                return _ScrollViewer.VerticalOffset > 0;
            }
            else
            {
                _ScrollViewer.LineDown();
                return _ScrollViewer.VerticalOffset < _ScrollViewer.ExtentHeight - _ScrollViewer.ViewportHeight;
            }
        }

        private bool ScrollHorizontally(int scroll)
        {
            if (scroll < 0)
            {
                _ScrollViewer.LineLeft();
                return _ScrollViewer.HorizontalOffset > 0;
            }
            else 
            {
                _ScrollViewer.LineRight();
                return _ScrollViewer.HorizontalOffset < _ScrollViewer.ExtentWidth - _ScrollViewer.ViewportWidth;
            }
        }

        private ScrollViewer _ScrollViewer;
        private DispatcherTimer _ScrollTimer;
        /// <summary>
        /// Direction of scrolling: -1 toward the start, 1 toward the end, 0 for none.
        /// </summary>
        private int _Scroll;
        /// <summary>
        /// Only a default; DoScroll overwrites it before any timer starts.
        /// </summary>
        private int _ScrollTimerInterval = 100;
        private Orientation _Orientation;
    }
}
