/*
 * Adds three attached properties that give any element extra behavior from XAML. CornerRadius only
 * stores a value for templates or styles to read. ReleaseMouseCaptureOnMouseUp hooks a
 * left-button-up handler that drops mouse capture held by the element or any of its descendants.
 * ContainerForUniformStretch replaces the container it is given with a private synchronizer that
 * keeps the element square at the container's smaller side. Its getter unwraps the synchronizer,
 * so callers still see the container.
 */
using System;
using System.Windows;
using System.Windows.Input;

namespace DevComponents.WPF.Controls {
	public static class ControlBehavior {
		#region CornerRadius Property

		/// <summary>
		/// The value is only stored: there is no change callback, and nothing in this class reads
		/// it.
		/// </summary>
		public static readonly DependencyProperty CornerRadiusProperty = DependencyProperty.RegisterAttached("CornerRadius",
																																						typeof(CornerRadius),
																																						typeof(ControlBehavior),
																																						new PropertyMetadata(new CornerRadius(0)));

		public static CornerRadius GetCornerRadius(DependencyObject obj) {
			return (CornerRadius)obj.GetValue(CornerRadiusProperty);
		}

		public static void SetCornerRadius(DependencyObject obj, CornerRadius value) {
			obj.SetValue(CornerRadiusProperty, value);
		}

		#endregion

		#region ReleaseMouseCaptureOnMouseUp Property

		public static readonly DependencyProperty ReleaseMouseCaptureOnMouseUpProperty = DependencyProperty.RegisterAttached("ReleaseMouseCaptureOnMouseUp",
																																						typeof(bool),
																																						typeof(ControlBehavior),
																																						new UIPropertyMetadata(false, (obj, e) => {
				// The cast requires the property to be set on a FrameworkElement; any other
				// DependencyObject throws here.
				FrameworkElement control = (FrameworkElement)obj;
				if ((bool)e.NewValue) {
					// Passing handledEventsToo as true releases capture even when a child, such as
					// a button, has already marked the mouse-up as handled.
					control.AddHandler(UIElement.MouseLeftButtonUpEvent, new MouseButtonEventHandler(OnMouseLeftButtonUp), true);
				} else {
					// A new delegate over the same static method compares equal to the one added,
					// so the earlier registration is found and removed.
					control.RemoveHandler(UIElement.MouseLeftButtonUpEvent, new MouseButtonEventHandler(OnMouseLeftButtonUp));
				}
			}));

		public static bool GetReleaseMouseCaptureOnMouseUp(DependencyObject obj) {
			return (bool)obj.GetValue(ReleaseMouseCaptureOnMouseUpProperty);
		}

		public static void SetReleaseMouseCaptureOnMouseUp(DependencyObject obj, bool value) {
			obj.SetValue(ReleaseMouseCaptureOnMouseUpProperty, value);
		}

		private static void OnMouseLeftButtonUp(object sender, MouseButtonEventArgs e) {
			FrameworkElement control = (FrameworkElement)sender;
			// IsMouseCaptureWithin is true for capture by the element or any descendant; capture
			// held by an unrelated element is left alone.
			if (control.IsMouseCaptureWithin) {
				Mouse.Capture(null);
			}
		}

		#endregion

		#region ContainerForUniformStretch Property

		/// <summary>
		///     适应容器内控件时保证长宽比,容器要保证必须有Height和Width属性。
		/// </summary>
		public static readonly DependencyProperty ContainerForUniformStretchProperty = DependencyProperty.RegisterAttached("ContainerForUniformStretch",
																																									 typeof(object),
																																									 typeof(ControlBehavior),
																																									new UIPropertyMetadata(null, (obj, e) => {
				// The SetValue below re-enters this callback with the synchronizer as the new
				// value; returning here stops the synchronizer from being wrapped again.
				if (e.NewValue is StretchSynchronizer) {
					return;
				}
				FrameworkElement control = (FrameworkElement)obj;
				if (null != e.NewValue) {
					// The property takes a container element but ends up holding the synchronizer,
					// so GetContainerForUniformStretch reads the container from the synchronizer.
					StretchSynchronizer old = e.OldValue as StretchSynchronizer;
					if (null != old) {
						old.Detach();
					}
					// The constructor subscribes to SizeChanged, so the target is first resized on
					// the container's next size change, not at once.
					StretchSynchronizer m = new StretchSynchronizer((FrameworkElement)e.NewValue, control);
					// Replacing one container with another detaches the first synchronizer above.
					control.SetValue(ContainerForUniformStretchProperty, m);
				} else {
					// Clearing the property to null detaches the synchronizer, and the container
					// stops resizing the target.
					StretchSynchronizer m = e.OldValue as StretchSynchronizer;
					if (null != m) {
						m.Detach();
					}
				}
			}));

		public static FrameworkElement GetContainerForUniformStretch(DependencyObject obj) {
			object value = obj.GetValue(ContainerForUniformStretchProperty);
			StretchSynchronizer m = value as StretchSynchronizer;
			// Until the callback has wrapped it, the stored value is the raw container, hence the
			// fallback cast.
			return null != m ? m.Container : (FrameworkElement)value;
		}

		public static void SetContainerForUniformStretch(DependencyObject obj, FrameworkElement value) {
			obj.SetValue(ContainerForUniformStretchProperty, value);
		}

		private class StretchSynchronizer {
			private FrameworkElement _container;
			private FrameworkElement _target;

			public StretchSynchronizer(FrameworkElement container, FrameworkElement target) {
				_target = target;
				_container = container;
				_container.SizeChanged += new SizeChangedEventHandler(OnContainerSizeChanged);
			}

			public void Detach() {
				_container.SizeChanged -= new SizeChangedEventHandler(OnContainerSizeChanged);
			}

			public FrameworkElement Container {
				get { return _container; }
			}

			private void OnContainerSizeChanged(object sender, SizeChangedEventArgs e) {
				// Both sides take the smaller of the container's new sides: a 300 by 200 container
				// makes the target 200 by 200.
				_target.Width = _target.Height = Math.Min(e.NewSize.Width, e.NewSize.Height);
			}
		}

		#endregion
	}
}
