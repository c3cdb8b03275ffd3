/*
 * Hosts a property grid's rows as PropertyGridItem containers and keeps one shared vertical grid
 * line position that divides the names from the values. Once the template is applied, it finds the
 * enclosing PropertyGrid and its ScrollViewer. It then sizes the line from the grid's
 * FirstColumnWidth in one of three ways: as a ratio of the available width, refreshed on scroll or
 * resize; as a fixed pixel width; or, for NaN, to the widest item header. It also tracks the
 * selected row through routed events, so focus entering the control is sent to that row.
 */
using System.Collections;
using System.ComponentModel;
using System.Windows;
using System.Windows.Controls;

namespace DevComponents.WPF.Controls
{
	[DesignTimeVisible(false)]
	public class PropertyGridItemsControl : ItemsControl
	{
		private ScrollViewer _scrollViewer;
		private PropertyGridItem _selectedItem;
		private static readonly DependencyPropertyKey GridLinePositionPropertyKey = DependencyProperty.RegisterReadOnly("GridLinePosition", typeof(double), typeof(PropertyGridItemsControl), new UIPropertyMetadata(0.0, delegate(DependencyObject d, DependencyPropertyChangedEventArgs e)
		{
			((PropertyGridItemsControl)d).OnGridLinePositionChanged((double)e.OldValue, (double)e.NewValue);
		}));

		public static readonly DependencyProperty GridLinePositionProperty = GridLinePositionPropertyKey.DependencyProperty;

		private PropertyGrid _parentPropertyGrid;

		/// <summary>
		/// Column ratio of the usable width; double.MinValue marks it as not yet seeded, so the
		/// first UpdateGridLinePosition copies FirstColumnWidth into it.
		/// </summary>
		private double _gridLineRatio = double.MinValue;

		public double GridLinePosition
		{
			get
			{
				return (double)GetValue(GridLinePositionProperty);
			}
			internal set
			{
				SetValue(GridLinePositionPropertyKey, value);
			}
		}

		public PropertyGrid ParentPropertyGrid
		{
			get
			{
				return _parentPropertyGrid;
			}
			private set
			{
				_parentPropertyGrid = value;
			}
		}

		public PropertyGridProperty FirstVisibleProperty
		{
			get
			{
				return FindFirstVisibleProperty();
			}
		}

		static PropertyGridItemsControl()
		{
			FrameworkElement.DefaultStyleKeyProperty.OverrideMetadata(typeof(PropertyGridItemsControl), new FrameworkPropertyMetadata(typeof(PropertyGridItemsControl)));
		}

		public PropertyGridItemsControl()
		{
			// Registered with handledEventsToo set, so selection is tracked even when another
			// handler marks the event handled.
			AddHandler(PropertyGridItem.SelectedEvent, new RoutedEventHandler(OnItemSelected), true);
			AddHandler(PropertyGridItem.UnselectedEvent, new RoutedEventHandler(OnItemUnselected), true);
		}

		public void BringIntoView(PropertyGridProperty property)
		{
			PropertyGridItem propertyGridItem = (PropertyGridItem)ItemContainerGenerator.ContainerFromItem(property);
			if (propertyGridItem != null)
			{
				propertyGridItem.BringIntoView();
			}
		}

		public void ScrollToTop()
		{
			_scrollViewer.ScrollToVerticalOffset(0.0);
		}

		/// <summary>
		/// Scrolls far down first so that the following BringIntoView has to scroll back up, which
		/// leaves the item at the top edge; does nothing when the item has no generated container.
		/// </summary>
		public void BringToTop(PropertyGridProperty property)
		{
			PropertyGridItem obj = (PropertyGridItem)ItemContainerGenerator.ContainerFromItem(property);
			if (obj != null)
			{
				_scrollViewer.ScrollToVerticalOffset(10000.0);
				obj.BringIntoView();
			}
		}

		public override void OnApplyTemplate()
		{
			base.OnApplyTemplate();
			ParentPropertyGrid = VisualTreeExtensions.GetVisualParent<PropertyGrid>(this, null, true);
			_scrollViewer = base.GetTemplateChild("ScrollViewer") as ScrollViewer;
			// A FirstColumnWidth of 1.0 or less is read as a ratio; NaN fails this test and falls
			// to the else branch, where it selects content sizing.
			if (IsProportionalColumnWidth)
			{
				if (_scrollViewer != null)
				{
					_scrollViewer.ScrollChanged += OnScrollChanged;
				}
				else
				{
					base.SizeChanged += OnSizeChanged;
				}
			}
			else
			{
				// Deferred to a later dispatcher pass, so sizing runs after template application
				// returns and can read the item containers and header widths.
				base.Dispatcher.BeginInvoke((System.Action)InitializeGridLinePosition);
			}
		}

		protected override bool IsItemItsOwnContainerOverride(object item)
		{
			return item is UIElement;
		}

		protected override DependencyObject GetContainerForItemOverride()
		{
			return new PropertyGridItem();
		}

		protected override void PrepareContainerForItemOverride(DependencyObject element, object item)
		{
			base.PrepareContainerForItemOverride(element, item);
			PropertyGridItem propertyGridItem = element as PropertyGridItem;
			if (propertyGridItem != null)
			{
				propertyGridItem.ParentPropertyGrid = ParentPropertyGrid;
				if (((PropertyGridProperty)item).IsSelected)
				{
					propertyGridItem.BringIntoView();
				}
			}
		}

		protected override void OnGotFocus(RoutedEventArgs e)
		{
			if (_selectedItem != null)
			{
				e.Handled = true;
				_selectedItem.Focus();
			}
			else
			{
				base.OnGotFocus(e);
			}
		}

		private bool IsProportionalColumnWidth
		{
			get
			{
				return ParentPropertyGrid.FirstColumnWidth <= 1.0;
			}
		}

		private bool IsAutoColumnWidth
		{
			get
			{
				return double.IsNaN(ParentPropertyGrid.FirstColumnWidth);
			}
		}

		private void OnGridLinePositionChanged(double oldValue, double newValue)
		{
			if (GridLinePosition <= 0.0)
			{
				return;
			}
			double num = GetAvailableWidth();
			// Stores the line as a fraction of the usable width so that resizes keep the
			// proportion: position 120, margin 20 and available width 400 give a ratio of 0.25.
			_gridLineRatio = (GridLinePosition - ParentPropertyGrid.InnerLeftMargin) / num;
		}

		private void UpdateGridLinePosition()
		{
			if (!base.HasItems || ParentPropertyGrid == null)
			{
				GridLinePosition = 0.0;
				return;
			}
			if (_gridLineRatio == double.MinValue)
			{
				_gridLineRatio = ParentPropertyGrid.FirstColumnWidth;
			}
			double num = GetAvailableWidth();
			// Continuing the example, a viewport of 600 leaves 580 usable, so the line moves to
			// 0.25 * 580 + 20 = 165.
			GridLinePosition = _gridLineRatio * num + ParentPropertyGrid.InnerLeftMargin;
		}

		private double GetAvailableWidth()
		{
			// Prefers the viewport width, which excludes a vertical scroll bar, and falls back to
			// ActualWidth before the viewer has been laid out.
			double num = ((_scrollViewer != null && _scrollViewer.ViewportWidth > 0.0) ? _scrollViewer.ViewportWidth : base.ActualWidth);
			return num - ParentPropertyGrid.InnerLeftMargin;
		}

		private void SizeGridLineToContent()
		{
			double num = 0.0;
			for (int i = 0; i < base.Items.Count; i++)
			{
				PropertyGridItem propertyGridItem = (PropertyGridItem)base.ItemContainerGenerator.ContainerFromIndex(i);
				// If any row has no container yet, the method stops and leaves GridLinePosition
				// unchanged.
				if (propertyGridItem == null)
				{
					return;
				}
				num = System.Math.Max(num, propertyGridItem.GetHeaderDesiredWidth());
			}
			if (ParentPropertyGrid != null)
			{
				num += ParentPropertyGrid.InnerLeftMargin;
			}
			GridLinePosition = num;
		}

		private PropertyGridProperty FindFirstVisibleProperty()
		{
			foreach (object item in (IEnumerable)base.Items)
			{
				FrameworkElement frameworkElement = (FrameworkElement)base.ItemContainerGenerator.ContainerFromItem(item);
				// A row counts only if its top lies strictly below this control's top edge, so a
				// row sitting exactly at 0 or scrolled partly out of view is skipped.
				if (frameworkElement != null && frameworkElement.TranslatePoint(default(Point), this).Y > 0.0)
				{
					return (PropertyGridProperty)item;
				}
			}
			return null;
		}

		private void OnItemSelected(object sender, RoutedEventArgs e)
		{
			_selectedItem = (PropertyGridItem)e.OriginalSource;
		}

		private void OnItemUnselected(object sender, RoutedEventArgs e)
		{
			if ((object)_selectedItem == e.OriginalSource)
			{
				_selectedItem = null;
			}
		}

		private void OnScrollChanged(object sender, ScrollChangedEventArgs e)
		{
			UpdateGridLinePosition();
		}

		private void OnSizeChanged(object sender, SizeChangedEventArgs e)
		{
			UpdateGridLinePosition();
		}

		private void InitializeGridLinePosition()
		{
			if (IsAutoColumnWidth)
			{
				SizeGridLineToContent();
			}
			else
			{
				GridLinePosition = ParentPropertyGrid.FirstColumnWidth + ParentPropertyGrid.InnerLeftMargin;
			}
		}
	}
}
