/*
 * Links a Popup to a ToggleButton and can close the popup on clicks, Esc or item picks inside it,
 * through two attached properties set on the Popup. Both properties share one PopupTracker per
 * popup, found through a static list of weak references. Whichever property is set first creates
 * the tracker, and it is disposed only once both are off. The tracker keeps the toggle's checked
 * state and the popup's open state in step in both directions. Depending on the click mode, it
 * also holds StaysOpen true while a press on the toggle is in progress.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Input;

namespace DevComponents.WPF.Controls {
	/// <summary>
	/// Provides attached behavior for the popup control
	/// </summary>
	public static class PopupBehavior {
		#region CloseOnInternalClick Property

		public static readonly DependencyProperty CloseOnInternalClickProperty = DependencyProperty.RegisterAttached("CloseOnInternalClick",
																																							 typeof(bool),
																																							 typeof(PopupBehavior),
																																							 new UIPropertyMetadata(false, (obj, e) => {
				Popup popup = (Popup)obj;
				PopupTracker m = FindTracker(popup);
				bool value = (bool)e.NewValue;
				// Turning the property off only clears the flag while a ToggleButton is still
				// linked; with no toggle, the tracker is unsubscribed and dropped.
				if (!value) {
					if (m != null) {
						m.IsOpenRequested = false;
						if (null == m.ToggleButton) {
							m.Dispose();
							RemoveTracker(m);
						}
					}
					return;
				}
				if (null == m) {
					m = new PopupTracker(popup);
					_trackers.Add(new WeakReference(m));
				}
				// OnPopupOpened reads this flag, so the child handlers are added at the next
				// opening, not to a popup that is already open.
				m.IsOpenRequested = value;
			}));

		public static Boolean GetCloseOnInternalClick(DependencyObject obj) {
			return (Boolean)obj.GetValue(CloseOnInternalClickProperty);
		}

		public static void SetCloseOnInternalClick(DependencyObject obj, Boolean value) {
			obj.SetValue(CloseOnInternalClickProperty, value);
		}

		#endregion

		/// <summary>
		/// Weak references stop this static list from keeping trackers alive by itself. A tracker
		/// stays reachable while its popup's Opened and Closed events refer to it. FindTracker and
		/// RemoveTracker prune dead entries.
		/// </summary>
		private static List<WeakReference> _trackers = new List<WeakReference>();

		#region ToggleButton Property

		public static readonly DependencyProperty ToggleButtonProperty = DependencyProperty.RegisterAttached("ToggleButton",
																																					typeof(ToggleButton),
																																					typeof(PopupBehavior),
																																					new UIPropertyMetadata(null, (obj, e) => {
				Popup popup = (Popup)obj;
				ToggleButton tb = e.NewValue as ToggleButton;
				PopupTracker m = FindTracker(popup);
				// Clearing the toggle keeps the tracker while close-on-click is still on, the
				// mirror of the rule in the other property's callback.
				if (null == tb) {
					if (m != null) {
						m.ToggleButton = null;
						if (!m.IsOpenRequested) {
							m.Dispose();
							RemoveTracker(m);
						}
					}
					return;
				}
				if (null == m) {
					m = new PopupTracker(popup);
					_trackers.Add(new WeakReference(m));
				}
				// Assigning runs the ToggleButton setter, which swaps event subscriptions and may
				// open the popup at once.
				m.ToggleButton = tb;
			}));

		public static ToggleButton GetToggleButton(DependencyObject obj) {
			return (ToggleButton)obj.GetValue(ToggleButtonProperty);
		}

		public static void SetToggleButton(DependencyObject obj, ToggleButton value) {
			obj.SetValue(ToggleButtonProperty, value);
		}

		#endregion

		private static void RemoveTracker(PopupTracker tracker) {
			// Walking backwards keeps the remaining indexes valid while removing; entries whose
			// tracker was collected go in the same pass.
			for (int i = _trackers.Count - 1; i >= 0; i--) {
				WeakReference wr = _trackers[i];
				if (wr.Target == tracker || !wr.IsAlive) {
					_trackers.RemoveAt(i);
				}
			}
		}

		private static PopupTracker FindTracker(Popup popup) {
			PopupTracker result = null;
			// If several live trackers matched, the one nearest the front of the list wins. The
			// callbacks add a tracker only when none is found, so there is normally just one.
			for (int i = _trackers.Count - 1; i >= 0; i--) {
				WeakReference wr = _trackers[i];
				PopupTracker m = (PopupTracker)wr.Target;
				if (m != null) {
					if (m.Popup == popup) {
						result = m;
					}
				} else {
					_trackers.Remove(wr);
				}
			}
			return result;
		}

		/// <summary>
		///     用于关联可能有多个实例的Popup和ToggleButton。
		/// </summary>
		private class PopupTracker : IDisposable {
			private Popup _popup;
			private ToggleButton _toggleButton;
			private bool _isOpenRequested;

			public PopupTracker(Popup popup) {
				_popup = popup;
				_popup.Closed += new EventHandler(OnPopupClosed);
				_popup.Opened += new EventHandler(OnPopupOpened);
			}

			public void Dispose() {
				_popup.Closed -= new EventHandler(OnPopupClosed);
				_popup.Opened -= new EventHandler(OnPopupOpened);
				// Dispose unhooks the popup and toggle events only; the child and window handlers
				// are removed only by OnPopupClosed and ClosePopup.
				if (null != _toggleButton) {
					_toggleButton.Checked -= new RoutedEventHandler(ToggleButton_Checked);
					_toggleButton.Unchecked -= new RoutedEventHandler(ToggleButton_Unchecked);
				}
			}

			public Popup Popup {
				get { return _popup; }
			}

			public ToggleButton ToggleButton {
				get { return _toggleButton; }
				set {
					if (value == _toggleButton) {
						return;
					}
					if (null != _toggleButton) {
						_toggleButton.Checked -= new RoutedEventHandler(ToggleButton_Checked);
						_toggleButton.Unchecked -= new RoutedEventHandler(ToggleButton_Unchecked);
					}
					_toggleButton = value;
					if (null != _toggleButton) {
						_toggleButton.Checked += new RoutedEventHandler(ToggleButton_Checked);
						_toggleButton.Unchecked += new RoutedEventHandler(ToggleButton_Unchecked);
						// A button that is already checked when linked opens the popup now, since
						// no Checked event will arrive for it.
						if (_toggleButton.IsChecked.GetValueOrDefault()) {
							OpenPopup();
						}
					}
				}
			}

			public bool IsOpenRequested {
				get { return _isOpenRequested; }
				set { _isOpenRequested = value; }
			}

			#region Event Handlers

			private void OnPopupClosed(object sender, EventArgs e) {
				if (null != _toggleButton) {
					// Closing by any means, such as a click outside, unchecks the toggle; the
					// resulting ClosePopup sets IsOpen false on a popup that is already closed.
					_toggleButton.IsChecked = false;
					if (ClickMode.Release == _toggleButton.ClickMode) {
						// Release mode removes the window hook added in OpenPopup and resets
						// StaysOpen, which OnWindowPreviewMouseDown may have left true.
						_popup.StaysOpen = false;
						Window parent = Window.GetWindow(_toggleButton);
						parent.RemoveHandler(UIElement.PreviewMouseLeftButtonDownEvent,
														new MouseButtonEventHandler(OnWindowPreviewMouseDown));
					}
				}
				// Child handlers are removed only while close-on-click is on, matching when
				// OnPopupOpened added them.
				if (IsOpenRequested) {
					FrameworkElement c = _popup.Child as FrameworkElement;
					if (c != null) {
						c.KeyDown -= new KeyEventHandler(OnChildKeyDown);
						c.RemoveHandler(UIElement.MouseLeftButtonUpEvent,
													 new RoutedEventHandler(OnChildMouseUp));
						c.RemoveHandler(ButtonBase.ClickEvent, new RoutedEventHandler(OnChildClick));
					}
				}
			}

			private void OnPopupOpened(object sender, EventArgs e) {
				if (null != _toggleButton) {
					// When the popup was opened through IsOpen directly, checking the toggle keeps
					// the two in step; Checked then calls OpenPopup on a popup that is already
					// open.
					if (!_toggleButton.IsChecked.GetValueOrDefault()) {
						_toggleButton.IsChecked = true;
					}
				}
				if (IsOpenRequested) {
					FrameworkElement c = _popup.Child as FrameworkElement;
					if (c != null) {
						c.KeyDown += new KeyEventHandler(OnChildKeyDown);
						// handledEventsToo is true so that mouse-ups and clicks already handled by
						// controls inside the popup still close it.
						c.AddHandler(UIElement.MouseLeftButtonUpEvent,
												 new RoutedEventHandler(OnChildMouseUp),
												 true);
						c.AddHandler(ButtonBase.ClickEvent,
												 new RoutedEventHandler(OnChildClick),
												 true);
					}
				}
			}

			private void ToggleButton_Checked(object sender, RoutedEventArgs e) {
				OpenPopup();
			}

			private void ToggleButton_Unchecked(object sender, RoutedEventArgs e) {
				ClosePopup();
			}

			private void OnToggleButtonMouseUp(object sender, System.Windows.Input.MouseEventArgs e) {
				// Ends the Press-mode hold set up in OpenPopup: capture is released, this one-shot
				// handler removes itself, and StaysOpen goes back to false.
				_toggleButton.ReleaseMouseCapture();
				_toggleButton.PreviewMouseLeftButtonUp -= new MouseButtonEventHandler(OnToggleButtonMouseUp);
				_popup.StaysOpen = false;
			}

			private void OnWindowPreviewMouseDown(object sender, MouseButtonEventArgs e) {
				// In Release mode, a press on the toggle while the popup is open sets StaysOpen
				// true, so the toggle's own click decides the outcome rather than the popup's
				// outside-click closing.
				if (_popup.IsOpen) {
					Point clientCoordinates = MousePositionExtension.TrueCursorPosition(_toggleButton);
					if (_toggleButton.IsPointWithin(clientCoordinates, null)) {
						_popup.StaysOpen = true;
						((FrameworkElement)sender).AddHandler(UIElement.MouseLeftButtonUpEvent, new MouseButtonEventHandler(OnWindowMouseUp), true);
					}
				}
			}

			private void OnWindowMouseUp(object sender, MouseButtonEventArgs e) {
				((FrameworkElement)sender).RemoveHandler(UIElement.MouseLeftButtonUpEvent, new MouseButtonEventHandler(OnWindowMouseUp));
				// Registered only for a press that landed on the toggle; on the matching release
				// it removes itself and restores StaysOpen.
				_popup.StaysOpen = false;
			}

			private void OnChildMouseUp(object sender, RoutedEventArgs e) {
				// A mouse-up whose original source has a MenuItem or ListBoxItem found by
				// GetVisualParent closes the popup; other mouse-ups inside leave it open.
				if (((UIElement)e.OriginalSource).GetVisualParent<MenuItem>() != null) {
					_popup.IsOpen = false;
				} else {
					if (((UIElement)e.OriginalSource).GetVisualParent<ListBoxItem>() != null) {
						_popup.IsOpen = false;
					}
				}
			}

			private bool IsFromScrollBar(RoutedEventArgs e) {
				FrameworkElement c = e.OriginalSource as FrameworkElement;
				if ((c != null) && (c.GetVisualParent<ScrollBar>() != null)) {
					return true;
				}
				return false;
			}

			private void OnChildClick(object sender, RoutedEventArgs e) {
				// A ScrollBar's arrow and page parts are buttons whose Click bubbles up to here,
				// so without this check scrolling the popup's content would close it.
				if (!IsFromScrollBar(e)) {
					_popup.IsOpen = false;
				}
			}

			/// <summary>
			/// 弹出层内部按Esc键关闭。
			/// </summary>
			private void OnChildKeyDown(object sender, KeyEventArgs e) {
				if (e.Key == Key.Escape) {
					_popup.IsOpen = false;
				}
			}

			#endregion

			private void OpenPopup() {

				// In Press mode with the button still held down, the toggle captures the mouse and
				// StaysOpen stays true until OnToggleButtonMouseUp runs for that same press.
				if (ClickMode.Press == _toggleButton.ClickMode && 
					Mouse.LeftButton == MouseButtonState.Pressed) {
					if (_toggleButton.CaptureMouse()) {
						_toggleButton.PreviewMouseLeftButtonUp += new MouseButtonEventHandler(OnToggleButtonMouseUp);
						_popup.StaysOpen = true;
					}
				} else if (ClickMode.Release == _toggleButton.ClickMode) {
					// Release mode requires the toggle to sit inside a Window, because the handler
					// is added to the window found here.
					Window parent = Window.GetWindow(_toggleButton);
					parent.AddHandler(UIElement.PreviewMouseLeftButtonDownEvent,
														new MouseButtonEventHandler(OnWindowPreviewMouseDown),
														true);
				}

				_popup.IsOpen = true;
			}

			private void ClosePopup() {
				// Removing the window hook pairs with the AddHandler in OpenPopup; Press mode
				// leaves nothing to undo here.
				_popup.IsOpen = false;
				if (ClickMode.Release == _toggleButton.ClickMode) {
					Window parent = Window.GetWindow(_toggleButton);
					parent.RemoveHandler(UIElement.PreviewMouseLeftButtonDownEvent,
															 new MouseButtonEventHandler(OnWindowPreviewMouseDown));
				}
			}
		}

	}
}
