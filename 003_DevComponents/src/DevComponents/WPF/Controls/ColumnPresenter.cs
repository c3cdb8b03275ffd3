/*
 * Presents one column's header as a WPF control whose DataContext is a ColumnDefinition.
 * OnApplyTemplate finds the Header part and hooks its click and SelectionExtended events,
 * subscribes to the owner's focus changes, then links the presenter's properties with the
 * definition's through EnsureDataContextBindings. A header click raises HeaderClicked and, unless
 * a handler marks it handled, either sorts through the owner or runs single, multiple or extended
 * selection against the definition's ParentCollection. Selection, focus and pin changes turn into
 * visual states, and a template Thumb drag resizes the column through
 * ColumnDefinition.ArrangeWidth. ParentColumns must be set before the template is applied, or the
 * header click and selection handlers are never attached.
 */
using System;
using System.ComponentModel;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Data;
using System.Windows.Input;

namespace DevComponents.WPF.Controls
{
	/// <summary>
	/// Provides a user interface that allows the selection, rendering, and manipulation of a ColumnDefinition.
	/// </summary>
	[DesignTimeVisible(false)]
	[TemplatePart(Name = "Header", Type = typeof(Button))]
	[TemplatePart(Name = "ResizeThumb", Type = typeof(Thumb))]
	public class ColumnPresenter : Control
	{
		static ColumnPresenter()
		{
			// Makes the theme look up this control's style by the ColumnPresenter type instead of
			// the inherited Control style.
			FrameworkElement.DefaultStyleKeyProperty.OverrideMetadata(typeof(ColumnPresenter), new FrameworkPropertyMetadata(typeof(ColumnPresenter)));
		}

		#region Resource Keys

		/// <summary>
		/// Foreground of the header
		/// </summary>
		public static readonly ComponentResourceKey HeaderForegroundKey = new ComponentResourceKey(typeof(ColumnPresenter), "HeaderForegroundKey");

		/// <summary>
		/// Style for Column Sort Glyph
		/// </summary>
        public static readonly ComponentResourceKey ColumnSortGlyphStyleKey = new ComponentResourceKey(typeof(ColumnPresenter), "ColumnSortGlyphStyleKey");

		//Header Select Highlight
		public static readonly ComponentResourceKey HeaderSelectHighlightForegroundKey = new ComponentResourceKey(typeof(ColumnPresenter), "HeaderSelectHighlightForegroundKey");
		/// <summary>
		/// Like the other keys in this region, this only names a resource by this type and a
		/// string; the brushes themselves come from whatever dictionary defines these keys.
		/// </summary>
		public static readonly ComponentResourceKey HeaderSelectHighlightBackgroundKey = new ComponentResourceKey(typeof(ColumnPresenter), "HeaderSelectHighlightBackgroundKey");
		public static readonly ComponentResourceKey HeaderSelectHighlightBorderBrushKey = new ComponentResourceKey(typeof(ColumnPresenter), "HeaderSelectHighlightBorderBrushKey");

		//Header Highlight
		public static readonly ComponentResourceKey HeaderHighlightForegroundKey = new ComponentResourceKey(typeof(ColumnPresenter), "HeaderHighlightForegroundKey");
		public static readonly ComponentResourceKey HeaderHighlightBackgroundKey = new ComponentResourceKey(typeof(ColumnPresenter), "HeaderHighlightBackgroundKey");
		public static readonly ComponentResourceKey HeaderHighlightBorderBrushKey = new ComponentResourceKey(typeof(ColumnPresenter), "HeaderHighlightBorderBrushKey");

		//Header Pressed
		public static readonly ComponentResourceKey HeaderPressedForegroundKey = new ComponentResourceKey(typeof(ColumnPresenter), "HeaderPressedForegroundKey");
		public static readonly ComponentResourceKey HeaderPressedBackgroundKey = new ComponentResourceKey(typeof(ColumnPresenter), "HeaderPressedBackgroundKey");
		public static readonly ComponentResourceKey HeaderPressedBorderBrushKey = new ComponentResourceKey(typeof(ColumnPresenter), "HeaderPressedBorderBrushKey");

		//Selected Header
		public static readonly ComponentResourceKey ColumnSelectedHeaderForegroundKey = new ComponentResourceKey(typeof(ColumnPresenter), "ColumnSelectedHeaderForegroundKey");
		public static readonly ComponentResourceKey ColumnSelectedHeaderBackgroundKey = new ComponentResourceKey(typeof(ColumnPresenter), "ColumnSelectedHeaderBackgroundKey");
		public static readonly ComponentResourceKey ColumnSelectedHeaderBorderBrushKey = new ComponentResourceKey(typeof(ColumnPresenter), "ColumnSelectedHeaderBorderBrushKey");

		//Cell Selected Header
		public static readonly ComponentResourceKey CellSelectedHeaderForegroundKey = new ComponentResourceKey(typeof(ColumnPresenter), "CellSelectedHeaderForegroundKey");
		public static readonly ComponentResourceKey CellSelectedHeaderBackgroundKey = new ComponentResourceKey(typeof(ColumnPresenter), "CellSelectedHeaderBackgroundKey");
		public static readonly ComponentResourceKey CellSelectedHeaderBorderBrushKey = new ComponentResourceKey(typeof(ColumnPresenter), "CellSelectedHeaderBorderBrushKey");

		// Selected Header without Focus
		public static readonly ComponentResourceKey SelectedInactiveHeaderForegroundKey = new ComponentResourceKey(typeof(ColumnPresenter), "SelectedInactiveHeaderForegroundKey");
		public static readonly ComponentResourceKey SelectedInactiveHeaderBorderBrushKey = new ComponentResourceKey(typeof(ColumnPresenter), "SelectedInactiveHeaderBorderBrushKey");
		public static readonly ComponentResourceKey SelectedInactiveHeaderBackgroundKey = new ComponentResourceKey(typeof(ColumnPresenter), "SelectedInactiveHeaderBackgroundKey");

		#endregion

		#region Routed Events

		/// <summary>
		/// Raised first on every header click; a handler that sets Handled stops the built-in sort
		/// or select that would follow.
		/// </summary>
		public static readonly RoutedEvent HeaderClickedEvent = EventManager.RegisterRoutedEvent("HeaderClicked", RoutingStrategy.Bubble, typeof(RoutedEventHandler), typeof(ColumnPresenter));
		public event RoutedEventHandler HeaderClicked
		{
			add { AddHandler(HeaderClickedEvent, value); }
			remove { RemoveHandler(HeaderClickedEvent, value); }
		}

		/// <summary>
		/// Raised from HandleIsSelectedChanged each time IsSelected changes to true, after any
		/// SelectionExtent update.
		/// </summary>
		public static readonly RoutedEvent SelectedEvent = EventManager.RegisterRoutedEvent("Selected", RoutingStrategy.Bubble, typeof(RoutedEventHandler), typeof(ColumnPresenter));
		public event RoutedEventHandler Selected
		{
			add { AddHandler(SelectedEvent, value); }
			remove { RemoveHandler(SelectedEvent, value); }
		}

		public static readonly RoutedEvent UnselectedEvent = EventManager.RegisterRoutedEvent("Unselected", RoutingStrategy.Bubble, typeof(RoutedEventHandler), typeof(ColumnPresenter));
		public event RoutedEventHandler Unselected
		{
			add { AddHandler(UnselectedEvent, value); }
			remove { RemoveHandler(UnselectedEvent, value); }
		}

		/// <summary>
		/// Raised at the end of HandlePinChanged, only once the template has been applied.
		/// </summary>
		public static readonly RoutedEvent PinChangedEvent = EventManager.RegisterRoutedEvent("PinChanged", RoutingStrategy.Bubble, typeof(RoutedEventHandler), typeof(ColumnPresenter));
		public event RoutedEventHandler PinChanged
		{
			add { AddHandler(PinChangedEvent, value); }
			remove { RemoveHandler(PinChangedEvent, value); }
		}

		#endregion

		#region Variables

		/// <summary>
		/// Template part "Header" cast to ColumnHeader; it stays null when the part is missing or
		/// of another type, in which case HeaderHeight returns 0 and header visual states are
		/// skipped.
		/// </summary>
		private ColumnHeader _headerWrapper = null;
		/// <summary>
		/// Set through ParentColumns; supplies Owner for sorting, focus and highlight settings, and
		/// ColumnPresenters for pin restyling.
		/// </summary>
		private ColumnsPresenter _parent = null;

		#endregion


		#region ColumnPresenter Specific

		/// <summary>
		/// Null whenever the DataContext is not a ColumnDefinition; the click, selection and resize
		/// paths read it without a null check.
		/// </summary>
		public ColumnDefinition ColumnDefinition
		{
			get { return this.DataContext as ColumnDefinition; }
		}

		internal ColumnsPresenter ParentColumns
		{
			get { return _parent; }
			set { _parent = value; }
		}

		/// <summary>
		/// Uses the header's DesiredSize, so the value is only meaningful after the header has been
		/// measured.
		/// </summary>
		internal double HeaderHeight
		{
			get
			{
				if (_headerWrapper != null)
					return _headerWrapper.DesiredSize.Height;
				return 0;
			}
		}

		/// <summary>
		/// Member names double as visual state names, because UpdateVisualState passes Enum.GetName
		/// of the state to GoToState, so renaming a member requires a matching state in the
		/// template.
		/// </summary>
		internal enum SelectionState
		{
			Unselected,
			ColumnSelected,
			SelectedInactive,
			CellSelectedWithin
		}

		#endregion


		#region Dependency Properties

		#region AlternationIndex

		/// <summary>
		/// Identifies the AlternationIndex dependency property.
		/// </summary>
		public static readonly DependencyProperty AlternationIndexProperty =
			DependencyProperty.Register("AlternationIndex", typeof(int), typeof(ColumnPresenter), new UIPropertyMetadata(0));

		/// <summary>
		/// Gets or sets the index of this ColumnPresenter within the set.
		/// </summary>
		public int AlternationIndex
		{
			get { return (int)GetValue(AlternationIndexProperty); }
			// SetCurrentValue changes the value without removing a binding set up by
			// EnsureDataContextBindings.
			set { SetCurrentValue(AlternationIndexProperty, value); }
		}

		#endregion

		#region HeaderBackground

		/// <summary>
		/// Identifies the HeaderBackground dependency property.
		/// </summary>
		public static readonly DependencyProperty HeaderBackgroundProperty =
			ColumnDefinition.HeaderBackgroundProperty.AddOwner(typeof(ColumnPresenter));

		/// <summary>
		/// Gets or sets the background of the header.
		/// </summary>
		public System.Windows.Media.Brush HeaderBackground
		{
			get { return (System.Windows.Media.Brush)GetValue(HeaderBackgroundProperty); }
			set { SetValue(HeaderBackgroundProperty, value); }
		}

		#endregion

		#region HeaderBorderThickness

		/// <summary>
		/// Identifies the HeaderBorderThickness dependency property.
		/// </summary>
		public static readonly DependencyProperty HeaderBorderThicknessProperty =
			ColumnDefinition.HeaderBorderThicknessProperty.AddOwner(typeof(ColumnPresenter));

		/// <summary>
		/// Gets or sets the border thickness of the header.
		/// </summary>
		public Thickness HeaderBorderThickness
		{
			get { return (Thickness)GetValue(HeaderBorderThicknessProperty); }
			set { SetCurrentValue(HeaderBorderThicknessProperty, value); }
		}

		#endregion

		#region HeaderGridLineBrush

		/// <summary>
		/// Identifies the HeaderGridLineBrush dependency property.
		/// </summary>
		public static readonly DependencyProperty HeaderGridLineBrushProperty =
			DependencyProperty.Register("HeaderGridLineBrush", typeof(System.Windows.Media.Brush), typeof(ColumnPresenter));

		public System.Windows.Media.Brush HeaderGridLineBrush
		{
			get { return (System.Windows.Media.Brush)GetValue(HeaderGridLineBrushProperty); }
			set { SetCurrentValue(HeaderGridLineBrushProperty, value); }
		}

		#endregion

		#region IsCellSelectedWithin

		/// <summary>
		/// Identifies the IsCellSelectedWithin dependency property.
		/// </summary>
		public static readonly DependencyProperty IsCellSelectedWithinProperty =
			ColumnDefinition.IsCellSelectedWithinProperty.AddOwner(typeof(ColumnPresenter));

		/// <summary>
		/// Gets a value indicating if there is a cell selected within the column.
		/// </summary>
		public bool IsCellSelectedWithin
		{
			get { return (bool)GetValue(IsCellSelectedWithinProperty); }
		}

		#endregion

		#region IsSelectable

		/// <summary>
		/// Identifies the IsSelectable dependency property.
		/// </summary>
		public static readonly DependencyProperty IsSelectableProperty =
			ColumnDefinition.IsSelectableProperty.AddOwner(typeof(ColumnPresenter));

		/// <summary>
		/// Gets or sets a value indicating whether the column can be selected.
		/// </summary>
		public bool IsSelectable
		{
			get { return (bool)GetValue(IsSelectableProperty); }
			set { SetCurrentValue(IsSelectableProperty, value); }
		}

		#endregion

		#region IsSelected

		/// <summary>
		/// Identifies the IsSelected dependency property.
		/// </summary>
		public static readonly DependencyProperty IsSelectedProperty =
			ColumnDefinition.IsSelectedProperty.AddOwner(typeof(ColumnPresenter),
				new FrameworkPropertyMetadata((d, e) =>
					{
						// Forwards every change, including ones from the binding to the
						// ColumnDefinition, to HandleIsSelectedChanged.
						ColumnPresenter cp = (ColumnPresenter)d;
						cp.HandleIsSelectedChanged((bool)e.NewValue);
					},
					(d, value) =>
					{
						// Coercion turns true into IsSelectable, so with IsSelectable false a
						// request for true ends up false; false always passes through unchanged.
						if ((bool)value)
						{
							return ((ColumnPresenter)d).IsSelectable;
						}
						else
						{
							return value;
						}
					}));

		/// <summary>
		/// Gets or sets a value indicating whether the column is selected.
		/// </summary>
		public bool IsSelected
		{
			get { return (bool)GetValue(IsSelectedProperty); }
			set { SetCurrentValue(IsSelectedProperty, value); }
		}

		#endregion

		#region Pin

		/// <summary>
		/// Identifies the Pin dependency property.
		/// </summary>
		public static readonly DependencyProperty PinProperty =
			ColumnDefinition.PinProperty.AddOwner(typeof(ColumnPresenter),
				new UIPropertyMetadata((d, e) => ((ColumnPresenter)d).HandlePinChanged((ColumnPin)e.OldValue, (ColumnPin)e.NewValue)));

		/// <summary>
		/// Gets or sets a value indicating whether the column is pinned.
		/// </summary>
		public ColumnPin Pin
		{
			get { return (ColumnPin)GetValue(PinProperty); }
			set { SetCurrentValue(PinProperty, value); }
		}

		#endregion

		#endregion

		#region Loaded & Init

		/// <summary>
		/// A new DataContext means a new ColumnDefinition, so every binding is rebuilt;
		/// IsCellSelectedWithin has no change callback of its own, so its visual state is refreshed
		/// here.
		/// </summary>
		protected override void OnPropertyChanged(DependencyPropertyChangedEventArgs e)
		{
			base.OnPropertyChanged(e);
			if (e.Property == FrameworkElement.DataContextProperty)
			{
				EnsureDataContextBindings();
			}
			else if (e.Property == IsCellSelectedWithinProperty)
			{
				UpdateVisualState();
			}
		}

		/// <summary>
		/// Guards HandlePinChanged and EnsureDataContextBindings so they do nothing before the
		/// template exists; OnApplyTemplate then replays both.
		/// </summary>
		private bool _templateAttached = false;

		/// <summary>
		/// When overridden in a derived class, is invoked whenever application code or internal processes (such as a rebuilding layout pass) call <see cref="M:System.Windows.Controls.Control.ApplyTemplate"/>. In simplest terms, this means the method is called just before a UI element displays in an application. For more information, see Remarks.
		/// </summary>
		public override void OnApplyTemplate()
		{
			base.OnApplyTemplate();
			_templateAttached = true;

			// Catches DragDelta bubbling from any Thumb in the template, such as ResizeThumb, and
			// turns it into a column resize.
			this.AddHandler(Thumb.DragDeltaEvent, new DragDeltaEventHandler(ColumnPresenter_DragDeltaEvent));

			_headerWrapper = GetTemplateChild("Header") as ColumnHeader;

			// Without a parent the header still renders but clicks neither sort, select nor raise
			// HeaderClicked.
			if (_headerWrapper != null && _parent != null)
			{
				_headerWrapper.AddHandler(Button.ClickEvent, new RoutedEventHandler(_headerWrapper_Click));
				_headerWrapper.SelectionExtended += new ColumnHeader.SelectionExtendedEventHandler(this.SelectionHandler);
			}

			// Ensure Pin Style has been initialized
			if (Pin != ColumnPin.NotPinned)
				HandlePinChanged(ColumnPin.NotPinned, Pin);

			// Focus entering or leaving the owner switches selected columns between active and
			// SelectedInactive states.
			if (_parent != null && _parent.Owner != null)
				_parent.Owner.IsKeyboardFocusWithinChanged += new DependencyPropertyChangedEventHandler(Owner_IsKeyboardFocusWithinChanged);

			// Runs after _templateAttached is set, so the guard in EnsureDataContextBindings lets
			// it build the bindings for the DataContext that was assigned before the template.
			EnsureDataContextBindings();
		}

		/// <summary>
		/// Fires the HeaderClicked Event
		/// </summary>
		/// <param name="args"></param>
		protected virtual void OnHeaderClicked(RoutedEventArgs args)
		{
			// Raises the caller's args instance, so the caller can read Handled afterwards.
			base.RaiseEvent(args);
		}

		/// <summary>
		/// Fires the Selected Event
		/// </summary>
		protected virtual void OnSelected()
		{
			RoutedEventArgs args = new RoutedEventArgs(SelectedEvent, this);
			base.RaiseEvent(args);
		}

		/// <summary>
		/// Fires the Unselected Event
		/// </summary>
		protected virtual void OnUnselected()
		{
			RoutedEventArgs args = new RoutedEventArgs(UnselectedEvent, this);
			base.RaiseEvent(args);
		}

		/// <summary>
		/// Fires the PinChanged Event
		/// </summary>
		protected virtual void OnPinChanged()
		{
			RoutedEventArgs args = new RoutedEventArgs(PinChangedEvent, this);
			base.RaiseEvent(args);
		}
		#endregion

		/// <summary>
		/// With IsSelected true: SelectedInactive if the owner is focus aware and lacks keyboard
		/// focus, else ColumnSelected; otherwise, a cell selected in the column with the owner's
		/// HighlightSelectedCellColumnHeader on gives CellSelectedWithin, or SelectedInactive under
		/// the same focus rule; anything else is Unselected. _parent is dereferenced
		/// unconditionally.
		/// </summary>
		internal SelectionState GetSelectionState()
		{
			SelectionState state = SelectionState.Unselected;

			if (this.IsSelected)
			{
				if (_parent.Owner != null
					&& _parent.Owner.IsSelectionFocusAware
					&& _parent.Owner.IsKeyboardFocusWithin == false)
				{
					state = SelectionState.SelectedInactive;
				}
				else
				{
					state = SelectionState.ColumnSelected;
				}
			}
			else
			{
				if (_parent.Owner != null
					&& _parent.Owner.HighlightSelectedCellColumnHeader
					&& this.ColumnDefinition != null
					&& this.ColumnDefinition.IsCellSelectedWithin)
				{
					if (_parent.Owner.IsSelectionFocusAware
						&& _parent.Owner.IsKeyboardFocusWithin == false)
					{
						state = SelectionState.SelectedInactive;
					}
					else
					{
						state = SelectionState.CellSelectedWithin;
					}
				}
			}

			return state;
		}

		#region Event Handling

		/// <summary>
		/// Helper function for intializing/resetting selection ranges
		/// </summary>
		private void SelectionHandler(object sender, ColumnHeader.SelectionExtendedEventArgs e)
		{
			// Selects the inclusive range between the column where the extension started and the
			// one it reached.
			SetSelectedRange(e.InitiatedAt, e.ExtendedTo);
		}

		/// <summary>
		/// A helper function to set the current range selection
		/// </summary>
		private void SetSelectedRange(ColumnDefinition from, ColumnDefinition to)
		{
			// Indexes come from IndexInParent; for example from index 5 to index 2 the else branch
			// selects 2 through 5, and when both are equal only that one column is selected.
			int selectedIndex = from.IndexInParent;
			int extendedToIndex = to.IndexInParent;

			// Iterates the collection of the from column, so both ends are expected to share one
			// ParentCollection.
			foreach (ColumnDefinition column in from.ParentCollection)
			{
				bool select = false;
				if (selectedIndex < extendedToIndex)
				{
					select = (column.IndexInParent >= selectedIndex) && !(column.IndexInParent > extendedToIndex);
				}
				else
				{
					select = (column.IndexInParent <= selectedIndex) && !(column.IndexInParent < extendedToIndex);
				}
				
				// Every column is assigned, so columns outside the range are deselected; the
				// change reaches each presenter through its IsSelected binding.
				column.IsSelected = select;
			}
		}

		private void _headerWrapper_Click(object sender, RoutedEventArgs e)
		{
			RoutedEventArgs args = new RoutedEventArgs(HeaderClickedEvent, this);
			OnHeaderClicked(args);
			if (args.Handled)
			{
				return;
			}

			// Behaviors other than SortByColumn and SelectColumn leave the click with no further
			// effect.
			if (this.ColumnDefinition.HeaderClickBehavior == ColumnHeaderClickBehavior.SortByColumn)
			{
				HeaderClickHandler();
			}
			else if (this.ColumnDefinition.HeaderClickBehavior == ColumnHeaderClickBehavior.SelectColumn)
			{
				DoSelection();
			}
		}
		/// <summary>
		/// The main handler for the header click action
		/// </summary>
		private void HeaderClickHandler()
		{
			// Sort cycle: None or Descending becomes Ascending, any other sortable value becomes
			// Descending, so repeated clicks alternate.
			ColumnSort sortType = this.ColumnDefinition.ColumnSort;
			if (sortType == ColumnSort.Unsortable)
				return; //Check To Make Sure we aren't user sorting if it's not allowed

			ListSortDirection newSortDirection;

			if (sortType == ColumnSort.None || sortType == ColumnSort.Descending)
				newSortDirection = ListSortDirection.Ascending;
			else
				newSortDirection = ListSortDirection.Descending;

			// Without an owner the click does nothing; the sort itself, and any change to
			// ColumnSort, are left to the owner.
			if (_parent.Owner != null)
				_parent.Owner.SortByColumn(this.ColumnDefinition, newSortDirection);
		}

		/// <summary>
		/// Executes Selection Logic for the ColumnPresenter
		/// </summary>
		private void DoSelection()
		{
			// Checked here as well as in the IsSelected coercion, so a non-selectable column's
			// click does not clear other selections either.
			if (this.IsSelectable == false)
				return;

			switch (this.ColumnDefinition.ParentCollection.SelectionPolicy)
			{
				case SelectionMode.Single:
				{
					// Single mode clears every selected column first, so exactly this column
					// remains selected.
					ClearColumnSelections();
					this.ColumnDefinition.IsSelected = true;
					break;
				}
				case SelectionMode.Multiple:
				{
					// Multiple mode toggles this column only and leaves the others as they are.
					this.ColumnDefinition.IsSelected = !this.ColumnDefinition.IsSelected;
					break;
				}
				case SelectionMode.Extended:
				default:
				{
					//If CTRL is down, toggle
					if (Keyboard.Modifiers == ModifierKeys.Control)
					{
						this.ColumnDefinition.IsSelected = !this.ColumnDefinition.IsSelected;
					}
					//If Shift is down, select all with the range
					else if (Keyboard.Modifiers == ModifierKeys.Shift)
					{
						// Anchors the range at SelectionExtent; with no extent set, only this
						// column is selected.
						SetSelectedRange(this.ColumnDefinition, this.ColumnDefinition.ParentCollection.SelectionExtent ?? this.ColumnDefinition);
					}
					else
					{
						ClearColumnSelections();
						this.ColumnDefinition.IsSelected = true;
					}
					break;
				}
			}
		}

		/// <summary>
		/// Clears all selected Columns
		/// </summary>
		private void ClearColumnSelections()
		{
			// Writes go through ColumnDefinition, and each presenter follows through its binding.
			foreach (ColumnDefinition column in this.ColumnDefinition.ParentCollection.Where(a => a.IsSelected))
			{
				column.IsSelected = false;
			}
		}

		/// <summary>
		/// Handles Property Changes
		/// </summary>
		private void HandleIsSelectedChanged(bool newValue)
		{
			if (newValue == true)
			{
				// The anchor used for Shift ranges moves to this column only when it is now the
				// single selected column; for example clicking column 3 alone sets the anchor to
				// 3, and a later Shift click on 6 selects 3 through 6.
				if (this.ColumnDefinition.ParentCollection.SelectionExtent != this.ColumnDefinition && this.ColumnDefinition.ParentCollection.SelectedColumns.Count() == 1)
					this.ColumnDefinition.ParentCollection.SelectionExtent = this.ColumnDefinition;

				this.OnSelected();
			}
			else
			{
				this.OnUnselected();
			}
			// Runs for both selection and deselection, after the routed event, so handlers see the
			// old visual state.
			UpdateVisualState();
		}

		private void UpdateVisualState()
		{
			SelectionState state = GetSelectionState();
			// The final argument asks for transitions to be played.
			VisualStateManager.GoToState(this, Enum.GetName(typeof(SelectionState), state), true);
			if (_headerWrapper != null)
				_headerWrapper.UpdateSelectionState(state);
		}

		/// <summary>
		/// Restyles every pinned sibling, not just this one; pins of Left, Left, none, Right, Right
		/// become PinnedLeft, PinnedLeftLast, unchanged, PinnedRightFirst, PinnedRight.
		/// </summary>
		private void HandlePinChanged(ColumnPin oldPin, ColumnPin newPin)
		{
			// Before the template exists there are no states or header to update; OnApplyTemplate
			// calls this again with NotPinned as the old value.
			if (!_templateAttached) return;

			if (newPin == ColumnPin.NotPinned)
			{
				// Only the presenter whose Pin changed gets NotPinned; other unpinned siblings
				// keep their current pin state.
				VisualStateManager.GoToState(this, "NotPinned", true);
			}

			// Update other Pinned Items
			ColumnPresenter lastLeftPin = null;
			bool useFirstRight = false;
			foreach (ColumnPresenter cp in _parent.ColumnPresenters)
			{
				if (cp.Pin == ColumnPin.Left)
				{
					// The last left-pinned presenter receives PinnedLeft here and is then
					// overwritten with PinnedLeftLast after the loop.
					cp.HandleRefreshPinStyleRequest("PinnedLeft");
					lastLeftPin = cp;
				}
				else if (cp.Pin == ColumnPin.Right)
				{
					// The flag is set after the first right pin, so only the leftmost right-pinned
					// presenter in ColumnPresenters order gets PinnedRightFirst.
					if (!useFirstRight)
						cp.HandleRefreshPinStyleRequest("PinnedRightFirst");
					else
						cp.HandleRefreshPinStyleRequest("PinnedRight");

					useFirstRight = true;
				}
			}

			if (lastLeftPin != null)
				lastLeftPin.HandleRefreshPinStyleRequest("PinnedLeftLast");

			OnPinChanged();
		}

		/// <summary>
		/// Applies the same named state to this control and to its header, so both templates must
		/// define it.
		/// </summary>
		private void HandleRefreshPinStyleRequest(string visualState)
		{
			VisualStateManager.GoToState(this, visualState, true);
			if (_headerWrapper != null)
				VisualStateManager.GoToState(_headerWrapper, visualState, true);
		}

		/// <summary>
		/// Width goes from ActualWidth plus the drag distance for a right-aligned thumb and minus
		/// it for a left-aligned one: at 100 wide, a drag of 15 gives 115 on the right and 85 on
		/// the left; other alignments keep the current width.
		/// </summary>
		private void ColumnPresenter_DragDeltaEvent(object sender, DragDeltaEventArgs e)
		{
			double newWidth = this.ActualWidth;
			Thumb t = (Thumb)e.OriginalSource;
			if (t.HorizontalAlignment == System.Windows.HorizontalAlignment.Right)
			{
				newWidth = newWidth + e.HorizontalChange;
			}
			else if (t.HorizontalAlignment == System.Windows.HorizontalAlignment.Left)
			{
				newWidth = newWidth - e.HorizontalChange;
			}
			// Keeps the result at or above MinWidth before handing it to
			// ColumnDefinition.ArrangeWidth, which sets the actual width.
			if (newWidth < this.MinWidth)
				newWidth = this.MinWidth;

			this.ColumnDefinition.ArrangeWidth(newWidth);
		}

		private void EnsureDataContextBindings()
		{
			if (!_templateAttached)
				return;

			// This binding is a path on the DataContext, so it is rebuilt before the null check
			// and needs no ColumnDefinition instance.
			ClearValue(IsCellSelectedWithinProperty);
			SetBinding(IsCellSelectedWithinProperty, new Binding("IsCellSelectedWithin"));

			var se = this.ColumnDefinition;
			if (se == null)
				return;

			// Each pair is cleared and re-linked on every call, so a changed DataContext replaces
			// the links to the previous definition.
			RefreshBinding(se, ColumnDefinition.VisibilityProperty, UIElement.VisibilityProperty);
			RefreshBinding(se, ColumnDefinition.IsSelectableProperty, IsSelectableProperty);
			RefreshBinding(se, ColumnDefinition.IsSelectedProperty, IsSelectedProperty);
			RefreshBinding(se, ColumnDefinition.PinProperty, PinProperty);

			RefreshBinding(se, ColumnDefinition.PaddingProperty, Control.PaddingProperty);
			RefreshBinding(se, ColumnDefinition.HeaderBackgroundProperty, HeaderBackgroundProperty);
			RefreshBinding(se, ColumnDefinition.HeaderBorderThicknessProperty, HeaderBorderThicknessProperty);
			RefreshBinding(se, ColumnDefinition.BackgroundProperty, Control.BackgroundProperty);
			RefreshBinding(se, ColumnDefinition.HorizontalContentAlignmentProperty, Control.HorizontalContentAlignmentProperty);
			RefreshBinding(se, ColumnDefinition.VerticalContentAlignmentProperty, Control.VerticalContentAlignmentProperty);
		}

		/// <summary>
		/// After clearing the local value, IsUnsetValue decides the direction: this presenter binds
		/// its target to the definition's source, or otherwise the definition binds its source to
		/// this presenter's target.
		/// </summary>
		private void RefreshBinding(ColumnDefinition se, DependencyProperty source, DependencyProperty target)
		{
			// Removes any local value or binding left by an earlier call, so links do not stack
			// and the check that follows sees only non-local values.
			ClearValue(target);

			if (target.IsUnsetValue(this, true))
			{
				this.Bind(target, se, source);
			}
			else
			{
				se.Bind(source, this, target);
			}
		}

		/// <summary>
		/// Only the visual state depends on owner focus, so that state is recomputed and nothing
		/// else.
		/// </summary>
		private void Owner_IsKeyboardFocusWithinChanged(object sender, DependencyPropertyChangedEventArgs e)
		{
			UpdateVisualState();
		}
		#endregion
	}
}
