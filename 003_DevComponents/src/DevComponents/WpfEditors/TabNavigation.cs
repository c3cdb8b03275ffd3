/*
 * Tab control that slides between pages and steps through visible tabs in a loop, driven by two
 * named buttons in its template. Button clicks bubble to a class handler that calls SelectNextTab
 * or SelectPreviousTab. Those methods pick an index with GetSelectableIndex, set a direction flag
 * and change SelectedIndex. OnSelectionChanged then reads and clears the flags to choose the slide
 * direction, wraps the selection update in the template's state animation, and rebinds
 * SelectedHeader to the new tab's Header.
 */
using System.Windows;
using System.Windows.Data;
using System.Windows.Controls;

namespace DevComponents.WpfEditors
{
	[System.ComponentModel.DesignTimeVisible(false)]
	public class TabNavigation:TabControl
	{
		#region Static Constructor
		static TabNavigation()
		{
			DefaultStyleKeyProperty.OverrideMetadata(typeof(TabNavigation), new FrameworkPropertyMetadata(typeof(TabNavigation)));
			// The handler is registered for the whole class, so every button click that bubbles
			// out of the template passes through OnButtonClick, not just the navigation buttons.
			EventManager.RegisterClassHandler(typeof(TabNavigation), System.Windows.Controls.Primitives.ButtonBase.ClickEvent, new RoutedEventHandler(OnTabNavigationButtonClick));
		}
		#endregion

		#region Private variables
		/// <summary>
		/// Taken from the template part PART_StateAnimation; if the template has no such part it
		/// stays null and selection changes are not animated.
		/// </summary>
		private StateAnimationControl _StateAnimation;
		#endregion

		#region Public Properties
		/// <summary>
		/// Identifies the SelectedHeader dependency property
		/// </summary>
		public static readonly DependencyProperty SelectedHeaderProperty =
				DependencyProperty.Register("SelectedHeader", typeof(object), typeof(TabNavigation),
											new FrameworkPropertyMetadata((object) null));

		/// <summary>
		/// Gets or sets the header of selected tab.
		/// </summary>
		public object SelectedHeader
		{
			get { return (object)GetValue(SelectedHeaderProperty); }
			set { SetValue(SelectedHeaderProperty, value); }
		}

		/// <summary>
		/// Identifies the AnimationEnabled dependency property
		/// </summary>
		public static readonly DependencyProperty AnimationEnabledProperty =
				DependencyProperty.Register("AnimationEnabled", typeof(bool), typeof(TabNavigation),
											new UIPropertyMetadata(true));

		/// <summary>
		/// Gets or sets whether animation is enabled when tab selection changes.
		/// </summary>
		[System.ComponentModel.DefaultValue(true)]
		public bool AnimationEnabled
		{
			get { return (bool)GetValue(AnimationEnabledProperty); }
			set { SetValue(AnimationEnabledProperty, value); }
		}
		#endregion


		public override void OnApplyTemplate()
		{
			_StateAnimation = GetTemplateChild("PART_StateAnimation") as StateAnimationControl;

			base.OnApplyTemplate();
		}

		/// <summary>
		/// SelectNextTab and SelectPreviousTab set these flags just before changing SelectedIndex,
		/// and OnSelectionChanged clears them. The slide then follows the button pressed even when
		/// selection wraps: Next from index 3 of 4 to index 0 still scrolls right to left.
		/// </summary>
		private bool _IterateToNext,_IterateToPrevious;
		protected override void OnSelectionChanged(SelectionChangedEventArgs e)
		{
			bool animate = false;
			// Animation runs only for a one-for-one swap, with exactly one item removed and one
			// added. StartStateTransition is called before the base class handles the change and
			// the header rebinds, and AnimateStateTransition is called after, so the two calls
			// bracket the update.
			if (_StateAnimation != null && IsAnimationEnabled() && e.AddedItems != null && e.AddedItems.Count == 1 && e.RemovedItems != null && e.RemovedItems.Count == 1)
			{
				object oldSelection = e.RemovedItems[0];
				if ((Items.IndexOf(oldSelection) < SelectedIndex || _IterateToNext) && !_IterateToPrevious)
					_StateAnimation.AnimationType = eStateAnimationType.ScrollFromRightToLeft;
				else
					_StateAnimation.AnimationType = eStateAnimationType.ScrollFromLeftToRight;

				_StateAnimation.StartStateTransition();
				animate = true;
			}
			_IterateToPrevious = false;
			_IterateToNext = false;
			base.OnSelectionChanged(e);
			// Establish binding
			TabItem selectedItem = GetSelectedTabItem();
			if (selectedItem != null)
			{
				// SelectedHeader follows the selected container's Header one way, so later edits
				// to that tab's header show without another selection change.
				Binding bind = new Binding("Header");
				bind.Source = selectedItem;
				bind.Mode = BindingMode.OneWay;
				BindingOperations.SetBinding(this, SelectedHeaderProperty, bind);
			}
			else
			{
				BindingOperations.ClearBinding(this, SelectedHeaderProperty);
				this.SelectedHeader = null;
			}
			if (animate)
				_StateAnimation.AnimateStateTransition();
		}
		/// <summary>
		/// Returns wheter animation is enabled for transitions
		/// </summary>
		/// <returns></returns>
		private bool IsAnimationEnabled()
		{
			// IsInitialized stops selections made while the control is still being set up from
			// sliding.
			return this.AnimationEnabled && this.IsInitialized;
		}

		private TabItem GetSelectedTabItem()
		{
			object selectedItem = SelectedItem;
			if (selectedItem == null)
				return null;
			// When tabs are declared directly, SelectedItem is the TabItem itself. For data items
			// the generated container at SelectedIndex is used, and that is null if it has not
			// been generated yet.
			TabItem item = selectedItem as TabItem;
			if (item == null)
				item = ItemContainerGenerator.ContainerFromIndex(SelectedIndex) as TabItem;
			return item;
		}

		/// <summary>
		/// Called when a container is being prepared for an item.
		/// </summary>
		protected override void PrepareContainerForItemOverride(DependencyObject element, object item)
		{
			base.PrepareContainerForItemOverride(element, item);

			// The shared TabNavigation TabItem style is applied only to containers without an
			// explicit Style. It is set as a resource reference, so it resolves through resource
			// lookup.
			FrameworkElement feElement = element as FrameworkElement;

			// Set some property if this is our own container
			if ((feElement is TabItem) && ((TabItem)feElement).Style == null)
				feElement.SetResourceReference(StyleProperty, GetItemStyleKey());
		}

		private static object _ComponentKey=null;
		private static object GetItemStyleKey()
		{
			if (_ComponentKey == null)
			{
				_ComponentKey = new ComponentResourceKey(typeof(TabNavigation), "TabItem");
			}
			return _ComponentKey;
		}


		/// <summary>
		/// Moves selection to next tab.
		/// </summary>
		protected virtual void SelectNextTab()
		{
			if (Items.Count == 0)
				return;
			// A result of -1 means there is nowhere to move, so SelectedIndex is left alone and no
			// direction flag is set.
			int index = GetSelectableIndex(SelectedIndex, 1);
			if (index < 0)
				return;
			this._IterateToNext = true;
			SelectedIndex = index;
		}
		/// <summary>
		/// Moves selection to previous tab.
		/// </summary>
		protected virtual void SelectPreviousTab()
		{
			if (Items.Count == 0)
				return;

			int index = GetSelectableIndex(SelectedIndex, -1);
			if (index < 0)
				return;
			this._IterateToPrevious = true;
			this.SelectedIndex = index;
		}

		/// <summary>
		/// Walks from startIndex in the direction of step (1 or -1) and returns the first index
		/// whose item or container is Visible, wrapping once to the far end; -1 means none was
		/// found. Example with 4 items, start 1, step 1: it checks 2 and 3, then restarts at -1 and
		/// checks 0, 1, 2 and 3. The current tab can therefore come back when no other tab is
		/// visible.
		/// </summary>
		private int GetSelectableIndex(int startIndex, int step)
		{
			// A start on the edge in the direction of travel is moved to just outside the opposite
			// edge, so Next from index 3 of 4 begins at -1 and tests index 0 first.
			if (startIndex == 0 && step == -1)
				startIndex = Items.Count;
			else if (startIndex == Items.Count - 1 && step == 1)
				startIndex = -1;

			int index = startIndex;
			// Find first selectable non-empty tab item
			int lastItemIndex = Items.Count - 1;
			int loopStep = 1;
			if (step < 0)
			{
				lastItemIndex = 0;
				loopStep = -1;
				// Stepping back with nothing selected (start -1) returns -1 at once.
				if (startIndex <= 0)
					return -1;
			}
			else
			{
				if (startIndex >= lastItemIndex)
					return -1;
			}

			// Looks for tab..if not found and we started not at starting point
			// try again form starting point (only do this twice)
			for (int startItemLoopCount = 0; startItemLoopCount < 2; startItemLoopCount++)
			{
				for (; lastItemIndex != index; )
				{
					index += loopStep;
					// Items that are not elements are tested through their generated container.
					// Items with no container, or that are Hidden or Collapsed, are skipped.
					UIElement currentElement = Items[index] as UIElement;
					if (currentElement == null)
						currentElement = ItemContainerGenerator.ContainerFromIndex(index) as UIElement;
					if (currentElement != null && currentElement.Visibility == Visibility.Visible)
						return index;
				}
				// Select start point that is next after the last one
				if (step == -1)
				{
					startIndex = Items.Count;
					lastItemIndex = 0;
				}
				else if (step == 1)
				{
					startIndex = -1;
					lastItemIndex = Items.Count - 1;
				}

				index = startIndex;
			}

			return -1;
		}

		private static void OnTabNavigationButtonClick(object sender, RoutedEventArgs e)
		{
			TabNavigation navControl = (TabNavigation)sender;
			navControl.OnButtonClick(e);
		}

		private void OnButtonClick(RoutedEventArgs e)
		{
			// Only buttons named NextTabButton or PreviousTabButton are acted on, and only if no
			// inner handler has already handled the click. The click is then marked handled.
			Button button = e.OriginalSource as Button;
			if (button != null && ! e.Handled)
			{
				if (button.Name == "NextTabButton")
				{
					this.SelectNextTab();
					e.Handled = true;
				}
				else if (button.Name == "PreviousTabButton")
				{
					this.SelectPreviousTab();
					e.Handled = true;
				}
			}
		}
	}
}
