/*
 * Provides attached properties for ScrollViewer: two offsets that scroll the viewer when set, so
 * bindings or animations can drive its position, and a fade-out period that hides its scroll bars
 * while the mouse is idle. A positive period creates a ScrollBarFader, which is kept in a lazily
 * built registry so later changes reach the same instance. The fader waits for Loaded, finds the
 * viewer's scroll bars and hides them. Mouse movement over the viewer fades the bars in, and a
 * DispatcherTimer whose interval is the period fades them out again. Pointing at a bar keeps all
 * bars fully shown, and a period that is not positive undoes all of this.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Input;
using System.Windows.Media.Animation;
using System.Windows.Threading;

namespace DevComponents.WPF.Controls {
	/// <summary>
	///     Provides additional features for ScrollViewer control.
	/// </summary>
	public static class ScrollViewerBehavior {
		#region HorizontalOffset Property

		public static readonly DependencyProperty HorizontalOffsetProperty = DependencyProperty.RegisterAttached("HorizontalOffset",
																																							typeof(double),
																																							typeof(ScrollViewerBehavior),
																																							new UIPropertyMetadata(0.0, (obj, e) => {
				ScrollViewer scrollViewer = (ScrollViewer)obj;
				// The offset flows one way: user scrolling does not update this property. Because
				// the callback runs only on change, setting the value it already holds does not
				// scroll back.
				scrollViewer.ScrollToHorizontalOffset((double)e.NewValue);
			}));

		public static double GetHorizontalOffset(ScrollViewer obj) {
			return (double)obj.GetValue(HorizontalOffsetProperty);
		}

		public static void SetHorizontalOffset(ScrollViewer obj, double value) {
			obj.SetValue(HorizontalOffsetProperty, value);
		}

		#endregion

		#region VerticalOffset Property

		public static readonly DependencyProperty VerticalOffsetProperty = DependencyProperty.RegisterAttached("VerticalOffset",
																																						 typeof(double),
																																						 typeof(ScrollViewerBehavior),
																																						 new UIPropertyMetadata(0.0, (obj, e) => {
				ScrollViewer scrollViewer = (ScrollViewer)obj;
				scrollViewer.ScrollToVerticalOffset((double)e.NewValue);
			}));

		/// <summary>
		/// These accessors accept any DependencyObject, unlike the horizontal ones, but the change
		/// callback still casts the owner to ScrollViewer.
		/// </summary>
		public static double GetVerticalOffset(DependencyObject obj) {
			return (double)obj.GetValue(VerticalOffsetProperty);
		}

		public static void SetVerticalOffset(DependencyObject obj, double value) {
			obj.SetValue(VerticalOffsetProperty, value);
		}

		#endregion

		#region FadeOutPeriod

		public static readonly DependencyProperty FadeOutPeriodProperty = DependencyProperty.RegisterAttached("FadeOutPeriod",
																																					 typeof(Duration),
																																					 typeof(ScrollViewerBehavior),
																																					 new UIPropertyMetadata(new Duration(), (obj, e) => {
				Duration period = (Duration)e.NewValue;
				ScrollViewer scrollViewer = (ScrollViewer)obj;
				// A fader is created only for a positive period. A period that is zero or has no
				// TimeSpan only reaches an existing fader, if there is one, whose setter then
				// detaches it.
				ScrollBarFader fader = GetFader(scrollViewer, period.HasTimeSpan && period.TimeSpan.TotalSeconds > 0);
				if (null != fader) {
					fader.FadeOutPeriod = period;
				}
			}));

		public static Duration GetFadeOutPeriod(ScrollViewer obj) {
			return (Duration)obj.GetValue(FadeOutPeriodProperty);
		}

		public static void SetFadeOutPeriod(ScrollViewer obj, Duration value) {
			obj.SetValue(FadeOutPeriodProperty, value);
		}

		#endregion

		/// <summary>
		/// Built on first use in GetFader.
		/// </summary>
		private static HelperRegistry<ScrollViewer> _registry;

		private static ScrollBarFader GetFader(ScrollViewer scrollViewer, bool create) {
			if (_registry == null) {
				_registry = new HelperRegistry<ScrollViewer>();
			}
			ScrollBarFader fader = _registry.FindHelper(scrollViewer) as ScrollBarFader;
			// Newly created faders are added to the registry, so a later change or reset of the
			// period finds the same fader.
			if ((null == fader)
					& create) {
				fader = new ScrollBarFader(scrollViewer);
				_registry.Register(fader);
			}
			return fader;
		}

		private class ScrollBarFader : IElementProvider<ScrollViewer> {
			private List<ScrollBar> _scrollBars = new List<ScrollBar>();
			private Storyboard _fadeOutStoryboard;
			private Storyboard _fadeInStoryboard;
			private bool _isVisible;
			private ScrollViewer _scrollViewer;
			private DispatcherTimer _timer;
			private Duration _fadeOutPeriod;

			public ScrollBarFader(ScrollViewer scrollViewer) {
				_scrollViewer = scrollViewer;
			}

			public ScrollViewer Element {
				get {
					return _scrollViewer;
				}
			}

			public Duration FadeOutPeriod {
				get {
					return _fadeOutPeriod;
				}
				set {
					// isAttached is computed from the old period before the assignment below. For
					// example, 0 to 2s attaches, 2s to 5s only sets the interval, and 5s to 0
					// detaches.
					bool isAttached = _fadeOutPeriod.HasTimeSpan && _fadeOutPeriod.TimeSpan.TotalSeconds > 0;
					_fadeOutPeriod = value;
					// Only the first positive value calls Attach, so event handlers and scroll bars
					// are added once; a later one just changes the timer's interval.
					if (_fadeOutPeriod.HasTimeSpan && _fadeOutPeriod.TimeSpan.TotalSeconds > 0) {
						if (null != _timer) {
							_timer.Interval = _fadeOutPeriod.TimeSpan;
						}
						if (!isAttached) {
							Attach();
						}
					} else {
						Detach();
					}
				}
			}

			private void Attach() {
				// An unloaded viewer may not yet have its scroll bars in its visual tree, so the
				// work is deferred to OnLoaded, which calls Attach again.
				if (!_scrollViewer.IsLoaded) {
					_scrollViewer.Loaded += new RoutedEventHandler(OnLoaded);
					return;
				}
				_scrollViewer.PreviewMouseMove += new MouseEventHandler(OnPreviewMouseMove);
				if (null == _timer) {
					_timer = new DispatcherTimer(DispatcherPriority.ContextIdle, _scrollViewer.Dispatcher);
					// A later period change sets the interval in FadeOutPeriod.
					_timer.Interval = FadeOutPeriod.TimeSpan;
					_timer.Tick += new EventHandler(OnTimerTick);
				}
				foreach (ScrollBar scrollBar in _scrollViewer.GetVisuals<ScrollBar>()) {
					scrollBar.MouseEnter += new MouseEventHandler(OnScrollBarMouseEnter);
					scrollBar.MouseLeave += new MouseEventHandler(OnScrollBarMouseLeave);
					scrollBar.MouseMove += new MouseEventHandler(OnScrollBarMouseMove);
					// SetCurrentValue hides the bar without replacing a binding or style value on
					// Opacity.
					scrollBar.SetCurrentValue(UIElement.OpacityProperty, (double)0);
					_scrollBars.Add(scrollBar);
				}
			}

			private void Detach() {
				// Unhooking Loaded cancels a deferred Attach on a viewer that has not loaded yet.
				_scrollViewer.Loaded -= new RoutedEventHandler(OnLoaded);
				// The timer is stopped and dropped, so a later Attach builds it afresh with its Tick
				// handler.
				if (null != _timer) {
					_timer.Stop();
					_timer.Tick -= new EventHandler(OnTimerTick);
					_timer = null;
				}
				_isVisible = false;
				_scrollViewer.PreviewMouseMove -= new MouseEventHandler(OnPreviewMouseMove);
				foreach (ScrollBar scrollBar in _scrollBars) {
					scrollBar.MouseEnter -= new MouseEventHandler(OnScrollBarMouseEnter);
					scrollBar.MouseLeave -= new MouseEventHandler(OnScrollBarMouseLeave);
					scrollBar.MouseMove -= new MouseEventHandler(OnScrollBarMouseMove);
					scrollBar.Opacity = (double)1;
				}
				_scrollBars.Clear();
				if (null != _fadeInStoryboard) {
					// Stopping removes the animated Opacity, which would otherwise override the
					// value set just above.
					_fadeInStoryboard.Stop(_scrollViewer);
				}
				if (null != _fadeOutStoryboard) {
					_fadeOutStoryboard.Stop(_scrollViewer);
				}
			}

			#region Event Handlers

			private void OnLoaded(object sender, RoutedEventArgs e) {
				_scrollViewer.Loaded -= new RoutedEventHandler(OnLoaded);
				Attach();
			}

			private void OnPreviewMouseMove(object sender, MouseEventArgs e) {
				// Any mouse move over the viewer starts the timer and fades the bars in. Over a
				// bar, the bar's own MouseMove follows this tunneling preview and stops the timer
				// again, so the bars stay up while pointed at.
				_timer.Start();
				FadeIn();
			}

			private void OnScrollBarMouseMove(object sender, MouseEventArgs e) {
				_timer.Stop();
			}

			private void OnScrollBarMouseEnter(object sender, MouseEventArgs e) {
				_timer.Stop();
				// The animations are stopped first, because a running or held animation overrides
				// the current value set below.
				if (null != _fadeInStoryboard) {
					_fadeInStoryboard.Stop(_scrollViewer);
				}
				if (null != _fadeOutStoryboard) {
					_fadeOutStoryboard.Stop(_scrollViewer);
				}
				foreach (ScrollBar c in _scrollBars) {
					c.SetCurrentValue(UIElement.OpacityProperty, (double)1);
				}
			}

			private void OnScrollBarMouseLeave(object sender, MouseEventArgs e) {
				// Leaving a bar starts the timer again toward the fade-out.
				_timer.Start();
			}

			private void OnTimerTick(object sender, EventArgs e) {
				// Stopping the timer makes each tick one-shot; the next mouse move starts it
				// again.
				_timer.Stop();
				FadeOut();
			}

			#endregion

			private void FadeIn() {
				// _isVisible keeps repeated mouse moves from restarting the fade-in; FadeOut
				// clears it so the next move fades in again.
				if (_isVisible) {
					return;
				}
				_isVisible = true;
				if (null == _fadeInStoryboard) {
					_fadeInStoryboard = CreateStoryboard(1d);
				}
				// Beginning with the viewer and isControllable set to true is what lets
				// Stop(_scrollViewer) end the storyboard later.
				_fadeInStoryboard.Begin(_scrollViewer, true);
			}

			private void FadeOut() {
				if (null == _fadeOutStoryboard) {
					_fadeOutStoryboard = CreateStoryboard(0d);
				}
				_isVisible = false;
				_fadeOutStoryboard.Begin(_scrollViewer, true);
			}

			private Storyboard CreateStoryboard(double opacity) {
				Storyboard c = new Storyboard();
				foreach (ScrollBar d in _scrollBars) {
					// Only To is set, so each bar animates from its current opacity; a full fade
					// from 0 to 1 takes 3 seconds whatever the period. Each storyboard is built
					// once and covers only the bars listed at that moment.
					DoubleAnimation fa = new DoubleAnimation() { To = opacity, Duration = new Duration(TimeSpan.FromSeconds(3)) };
					Storyboard.SetTarget(fa, d);
					Storyboard.SetTargetProperty(fa, new PropertyPath(UIElement.OpacityProperty));
					c.Children.Add(fa);
				}
				return c;
			}
		}
	}
}
