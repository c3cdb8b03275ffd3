using System;
using System.Windows;
using System.Windows.Threading;

namespace GrapeCity.Wpf.SpreadSheet.Views.Spreadsheet
{
    /// <summary>
    /// Scrolls a pane while a drag holds the mouse beyond its edge: one row or column per tick
    /// towards the mouse, until the mouse comes back or the drag ends.
    /// </summary>
    internal sealed class AutoScrollManager
    {
        private readonly BelnoRex _spread;
        private readonly DispatcherTimer _timer;
        private SpreadsheetPane _pane;
        private int _rowStep;
        private int _columnStep;
        private Action _afterScroll;

        internal AutoScrollManager(BelnoRex spread)
        {
            _spread = spread;
            _timer = new DispatcherTimer(DispatcherPriority.Input) { Interval = TimeSpan.FromMilliseconds(80) };
            _timer.Tick += Timer_Tick;
        }

        internal bool IsAutoScrolling => _timer.IsEnabled;

        /// <summary>
        /// Works out from a point of the pane's cell viewport whether to scroll and which way;
        /// afterScroll runs after every step so the drag can follow.
        /// </summary>
        internal void Update(SpreadsheetPane pane, Point pointInViewport, bool horizontal, bool vertical, Action afterScroll)
        {
            Viewport viewport = pane.Viewport;
            int columnStep = !horizontal || !pane.IsHorizontalScrollable ? 0
                : pointInViewport.X < 0 ? -1 : pointInViewport.X > viewport.ActualWidth ? 1 : 0;
            int rowStep = !vertical || !pane.IsVerticalScrollable ? 0
                : pointInViewport.Y < 0 ? -1 : pointInViewport.Y > viewport.ActualHeight ? 1 : 0;
            if (rowStep == 0 && columnStep == 0)
            {
                Stop();
                return;
            }
            _pane = pane;
            _rowStep = rowStep;
            _columnStep = columnStep;
            _afterScroll = afterScroll;
            if (!_timer.IsEnabled)
            {
                _timer.Start();
            }
        }

        internal void Stop()
        {
            _timer.Stop();
            _pane = null;
            _afterScroll = null;
        }

        private void Timer_Tick(object sender, EventArgs e)
        {
            SpreadsheetPane pane = _pane;
            if (pane == null)
            {
                Stop();
                return;
            }
            Viewport viewport = pane.Viewport;
            if (_rowStep != 0)
            {
                _spread.Scroll(pane.PaneRow, Math.Max(0, Math.Max(viewport.Row, 0) + _rowStep), false);
            }
            if (_columnStep != 0)
            {
                _spread.Scroll(pane.PaneColumn, Math.Max(0, viewport.Column + _columnStep), true);
            }
            _afterScroll?.Invoke();
        }
    }
}
