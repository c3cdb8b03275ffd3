/*
 * Implements a table row that shows one data item of an AdvTabularControl, hosts AdvCellControl
 * cells through an AdvCellPanel from its template, and tracks both row-level and cell-level
 * selection. Connect attaches the row to a table and an item, unwrapping virtualized items that
 * may still be loading, and Disconnect releases them so the row can be reused. Selection input
 * comes from IsSelected, bubbled cell Selected/Unselected events, and the table's SelectionChanged
 * and keyboard-focus changes. ComputeSelectionState turns these into a RowSelectionState that
 * drives the visual state. Key and mouse handlers move focus and selection through the table, and
 * grid-line properties are bound one way to the table once a template exists.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Input;
using System.Windows.Media;

namespace DevComponents.WPF.Controls
{
    [TemplateVisualState(Name = nameof(Selected), GroupName = "SelectionStates")]
    [TemplateVisualState(Name = nameof(CellSelectedWithin), GroupName = "SelectionStates")]
    [TemplateVisualState(Name = nameof(SelectedInactive), GroupName = "SelectionStates")]
    [TemplateVisualState(Name = nameof(CellSelectedInactive), GroupName = "SelectionStates")]
	[TemplateVisualState(Name = nameof(Unselected), GroupName = "SelectionStates")]
    [TemplateVisualState(Name = nameof(IsHighlighted), GroupName = "HighlightedStates")]
    [TemplateVisualState(Name = nameof(NotHighlighted), GroupName = "HighlightedStates")]
    [System.ComponentModel.DesignTimeVisible(false)]
    public partial class AdvRowControl : Control
    {
        #region RowSelectionState enumeration
        /// <summary>
        /// Each member name is also a visual state name: the SelectionState setter passes
        /// Enum.GetName of the current value to VisualStateManager.GoToState, so renaming a member
        /// changes the state the template must define. The Inactive variants are chosen when the
        /// table is focus-aware and keyboard focus is outside it.
        /// </summary>
        protected internal enum RowSelectionState
        {
            Unselected,
            Selected,
            CellSelectedWithin,
            AllColumnsSelected,
            SelectedInactive,
            CellSelectedWithinInactive,
            AllColumnsSelectedInactive
        }
        #endregion

        #region Fields
        /// <summary>
        /// Set from GetEffectiveCellDefinitions in ConnectCells and reset to null in Disconnect;
        /// null means the row shows no cells and disables cell selection.
        /// </summary>
        private ColumnDefinitionCollection _cellDefinitions;
        /// <summary>
        /// Either the bound data item or, while a virtualized item is still loading, the
        /// VirtualizingItemWrapper itself.
        /// </summary>
        private object _item;
        private AdvTabularControl _parentTable;
        private AdvCellPanel _cellPanel;
        private bool _isConnected;
        /// <summary>
        /// Set only in OnApplyTemplate; ConnectCells and GoToAlternateState do nothing until it is
        /// true, because the cell panel and visual states exist only after the template is applied.
        /// </summary>
        protected bool _IsTemplateApplied;
        /// <summary>
        /// Cached so the SelectionState setter can skip repeated visual transitions and keep its
        /// focus subscription balanced.
        /// </summary>
        private RowSelectionState _selectionState;
        #endregion

        #region Static
        public static readonly RoutedEvent UnselectedEvent = 
            EventManager.RegisterRoutedEvent(nameof(Unselected), RoutingStrategy.Bubble, typeof(RoutedEventHandler), typeof(AdvRowControl));

        public static readonly RoutedEvent SelectedEvent = 
            EventManager.RegisterRoutedEvent(nameof(Selected), RoutingStrategy.Bubble, typeof(RoutedEventHandler), typeof(AdvRowControl));

        public static readonly RoutedEvent BeforeSelectedEvent = 
            EventManager.RegisterRoutedEvent(nameof(BeforeSelected), RoutingStrategy.Bubble, typeof(RoutedEventHandler), typeof(AdvRowControl));

        public static readonly RoutedEvent IsCellSelectedWithinChangedEvent = 
            EventManager.RegisterRoutedEvent(nameof(IsCellSelectedWithinChanged), RoutingStrategy.Bubble, typeof(RoutedEventHandler), typeof(AdvRowControl));

		public static readonly RoutedEvent PinChangedEvent =
			EventManager.RegisterRoutedEvent(nameof(PinChanged), RoutingStrategy.Bubble, typeof(RoutedEventHandler), typeof(AdvRowControl));

		public static readonly RoutedEvent ConnectingEvent = 
            EventManager.RegisterRoutedEvent(nameof(Connecting), RoutingStrategy.Bubble, typeof(RoutedEventHandler), typeof(AdvRowControl));

        public static readonly RoutedEvent DisconnectingEvent = 
            EventManager.RegisterRoutedEvent(nameof(Disconnecting), RoutingStrategy.Bubble, typeof(RoutedEventHandler), typeof(AdvRowControl));

        public static readonly DependencyProperty AlternationIndexProperty =
            DependencyProperty.Register(nameof(AlternationIndex), typeof(int), typeof(AdvRowControl));

        public static readonly DependencyProperty HorizontalGridLineBrushProperty =
            AdvTabularControl.HorizontalGridLineBrushProperty.AddOwner(typeof(AdvRowControl));

        public static readonly DependencyProperty HorizontalGridLineHeightProperty =
            AdvTabularControl.HorizontalGridLineHeightProperty.AddOwner(typeof(AdvRowControl));

        /// <summary>
        /// The change callback raises IsCellSelectedWithinChanged, so any change of the value,
        /// including ClearValue in Disconnect, notifies listeners.
        /// </summary>
        protected static readonly DependencyPropertyKey IsCellSelectedWithinPropertyKey =
            DependencyProperty.RegisterReadOnly(nameof(IsCellSelectedWithin), typeof(bool), typeof(AdvRowControl),
                new UIPropertyMetadata(false, (d, e) => ((AdvRowControl)d).HandleIsCellSelectedWithinChanged((bool)e.NewValue)));

        public static readonly DependencyProperty IsCellSelectedWithinProperty =
            IsCellSelectedWithinPropertyKey.DependencyProperty;

        /// <summary>
        /// True while the connected item is a VirtualizingItemWrapper that has not finished
        /// loading; OnApplyTemplate uses it to show the "DataLoading" visual state.
        /// </summary>
        private static readonly DependencyPropertyKey IsDataLoadingPropertyKey =
            DependencyProperty.RegisterReadOnly(nameof(IsDataLoading), typeof(bool), typeof(AdvRowControl), new UIPropertyMetadata(false));

        internal static readonly DependencyProperty IsDataLoadingProperty =
            IsDataLoadingPropertyKey.DependencyProperty;

        /// <summary>
        /// Shares AdvCellControl's IsSelected property but gives the row its own change callback
        /// and a coercion that lets BeforeSelected handlers veto selection.
        /// </summary>
        public static readonly DependencyProperty IsSelectedProperty =
            AdvCellControl.IsSelectedProperty.AddOwner(typeof(AdvRowControl),
                new UIPropertyMetadata(false,
                    (d, e) => ((AdvRowControl)d).HandleIsSelectedChanged((bool)e.NewValue),
                    (d, value) =>
                    {
                        // Only a change from false to true on a connected row is checked:
                        // BeforeSelected is raised, and if a handler marks it Handled the value is
                        // coerced back to false. Setting false is never vetoed.
                        if ((bool)value == true)
                        {
                            var row = (AdvRowControl)d;
                            if (row.IsConnected && !row.IsSelected)
                            {
                                if (row.DoBeforeCellSelected())
                                    return false;
                            }
                        }
                        return value;
                    }));

        public static readonly DependencyProperty IsSelectableProperty =
            AdvCellControl.IsSelectableProperty.AddOwner(typeof(AdvRowControl));

        /// <summary>
        /// The change callback raises PinChanged for every new value, whatever the old and new pins
        /// are.
        /// </summary>
        public static readonly DependencyProperty PinProperty =
            DependencyProperty.Register(nameof(Pin), typeof(RowPin), typeof(AdvRowControl),
                new UIPropertyMetadata(RowPin.NotPinned, (d, e) => ((AdvRowControl)d).HandlePinChanged((RowPin)e.OldValue, (RowPin)e.NewValue)));

        public static readonly DependencyProperty ShowHorizontalGridLinesProperty =
            AdvTabularControl.ShowHorizontalGridLinesProperty.AddOwner(typeof(AdvRowControl));
        #endregion

        #region Construction
        /// <summary>
        /// Cell Selected/Unselected events bubble up to the row, so these handlers keep
        /// IsCellSelectedWithin in step with the row's cells.
        /// </summary>
        public AdvRowControl()
        {
            AddHandler(AdvCellControl.SelectedEvent, new RoutedEventHandler(Cell_Selected));
            AddHandler(AdvCellControl.UnselectedEvent, new RoutedEventHandler(Cell_Unselected));
        }
        #endregion

        #region Events
        /// <summary>
        /// Occurs when this row is no longer the selected row.
        /// </summary>
        public event RoutedEventHandler Unselected
        {
            add { AddHandler(UnselectedEvent, value); }
            remove { RemoveHandler(UnselectedEvent, value); }
        }

        /// <summary>
        /// Occurs when this row becomes the selected row.
        /// </summary>
        public event RoutedEventHandler Selected
        {
            add { AddHandler(SelectedEvent, value); }
            remove { RemoveHandler(SelectedEvent, value); }
        }

        /// <summary>
        /// Occurs when there is a current <see cref="IsSelected"/> change request
        /// and before the <see cref="Selected"/> or <see cref="Unselected"/> events are raised.
        /// </summary>
        public event RoutedEventHandler BeforeSelected
        {
            add { AddHandler(BeforeSelectedEvent, value); }
            remove { RemoveHandler(BeforeSelectedEvent, value); }
        }

        public event RoutedEventHandler IsCellSelectedWithinChanged
        {
            add { AddHandler(IsCellSelectedWithinChangedEvent, value); }
            remove { RemoveHandler(IsCellSelectedWithinChangedEvent, value); }
        }

        public event RoutedEventHandler PinChanged
        {
            add { AddHandler(PinChangedEvent, value); }
            remove { RemoveHandler(PinChangedEvent, value); }
        }

        /// <summary>
        /// Occurs before <see cref="Connect" /> logic is executed.
        /// </summary>
        public event RoutedEventHandler Connecting
        {
            add { AddHandler(ConnectingEvent, value); }
            remove { RemoveHandler(ConnectingEvent, value); }
        }

        /// <summary>
        /// Occurs before <see cref="Disconnect" /> logic is executed.
        /// </summary>
        public event RoutedEventHandler Disconnecting
        {
            add { AddHandler(DisconnectingEvent, value); }
            remove { RemoveHandler(DisconnectingEvent, value); }
        }
        #endregion

        #region Public Properties
        /// <summary>
        /// Gets the definitions of the cells that are currently in this row. 
        /// </summary>
        /// <seealso cref="HasCells" />
        /// <seealso cref="Cells" />
        
        public ColumnDefinitionCollection CellDefinitions
        {
            get { return _cellDefinitions; }
            protected set
            {
                _cellDefinitions = value;
            }
        }

        /// <summary>
        /// Gets the data item this row represents.
        /// </summary>
        public object Item
        {
            get { return _item; }
            protected internal set { _item = value; }
        }

        /// <summary>
        /// Gets whether or not this row has cells.
        /// </summary>
        /// <seealso cref="CellDefinitions" />
        /// <seealso cref="Cells" />
        public bool HasCells
        {
            // False both when no definitions are attached and when the attached collection is
            // empty.
            get { return CellDefinitions != null && CellDefinitions.Count > 0; }
        }

        /// <summary>
        /// Gets the cells that are currently part of this row.  This enumerable
        /// will contain no items if <see cref="HasCells"/> is false.
        /// </summary>
        /// <seealso cref="CellDefinitions" />
        /// <seealso cref="Cells" />
        public IEnumerable<AdvCellControl> Cells
        {
            get 
            {
				// Cells are the AdvCellControl children of the template's cell panel; with no
				// panel the sequence is empty rather than null.
				if (CellPanel != null)
					return CellPanel.Children.OfType<AdvCellControl>();
				return Enumerable.Empty<AdvCellControl>();
            }
        }

        /// <summary>
        /// Gets whether or not a cell in this row is in edit mode.
        /// </summary>
        public bool IsCellEditingWithin
        {
            get
            {
                // Returns true at the first cell in edit mode, so a single editing cell is enough.
                if (HasCells)
                {
                    foreach (var cel in Cells)
                    {
                        if (cel.IsEditing)
                            return true;
                    }
                }
                return false;
            }
        }

        /// <summary>
        /// Gets the table this row is currently providing a template for.
        /// </summary>
        public AdvTabularControl ParentTable
        {
            get { return _parentTable; }
            internal set { _parentTable = value; }
        }
        #endregion

        #region Protected/Internal Properties
        /// <summary>
        /// Gets/sets the cell panel that is managing the content of this row.
        /// </summary>
        protected AdvCellPanel CellPanel
        {
            get { return _cellPanel; }
            set
            {
                _cellPanel = value;
            }
        }

        /// <summary>
        /// When >= 0, indicates the position of this row in an alternating
        /// sequence of rows.
        /// </summary>
        public int AlternationIndex
        {
            get { return (int)GetValue(AlternationIndexProperty); }
            set { SetValue(AlternationIndexProperty, value); }
        }

        /// <summary>
        /// Makes it possible to connect this control to an item.
        /// </summary>
        public bool IsConnected
        {
            // Only the setter in this class writes the field; Disconnect sets it to false, and
            // Connect and ParentTable_SelectionChanged read it to decide whether to run disconnect
            // and selection-state logic.
            get { return _isConnected; }
            protected set { _isConnected = value; }
        }

        public bool IsCellSelectedWithin
        {
            get { return (bool)GetValue(IsCellSelectedWithinProperty); }
            internal set
            {
                // Writes through the protected key because the public property is read-only; the
                // change callback then raises IsCellSelectedWithinChanged.
                SetValue(IsCellSelectedWithinPropertyKey, value);
            }
        }

        internal bool IsDataLoading
        {
            get { return (bool)GetValue(IsDataLoadingProperty); }
            private set
            {
                SetValue(IsDataLoadingPropertyKey, value);
            }
        }

        /// <summary>
        /// Get/sets whether or not the row has been selected.
        /// </summary>
        public bool IsSelected
        {
            get { return (bool)GetValue(IsSelectedProperty); }
            set { SetValue(IsSelectedProperty, value); }
        }

        /// <summary>
        /// Gets/sets whether or not the row can be selected.
        /// </summary>
        public bool IsSelectable
        {
            get { return (bool)GetValue(IsSelectableProperty); }
            set { SetValue(IsSelectableProperty, value); }
        }

        /// <summary>
        /// Gets/sets the pin operation that is currently applied to this row.
        /// </summary>
		public RowPin Pin
		{
			get { return (RowPin)GetValue(PinProperty); }
			// Uses SetCurrentValue rather than SetValue, so assigning Pin from code keeps any
			// binding or style on PinProperty in place.
			set { SetCurrentValue(PinProperty, value); }
		}

        public bool ShowHorizontalGridLines
        {
            get { return (bool)GetValue(ShowHorizontalGridLinesProperty); }
            set { SetValue(ShowHorizontalGridLinesProperty, value); }
        }

        public Brush HorizontalGridLineBrush
        {
            get { return (Brush)GetValue(HorizontalGridLineBrushProperty); }
            set { SetValue(HorizontalGridLineBrushProperty, value); }
        }

        public double HorizontalGridLineHeight
        {
            get { return (double)GetValue(HorizontalGridLineHeightProperty); }
            set { SetValue(HorizontalGridLineHeightProperty, value); }
        }
        #endregion

        #region Handlers
        private void Cell_Selected(object sender, RoutedEventArgs e)
        {
            // Any cell reporting selection makes the row count as containing a selected cell; no
            // scan is needed when turning it on.
            IsCellSelectedWithin = true;
        }

        private void Cell_Unselected(object sender, RoutedEventArgs e)
        {
            // Clears the flag only when no remaining cell is selected. Example: with two cells
            // selected, unselecting one finds the other still selected and returns, so the flag
            // stays true.
            foreach (var cell in Cells)
            {
                if (cell.IsSelected)
                    return;
            }
            IsCellSelectedWithin = false;
        }

        protected override void OnGotFocus(RoutedEventArgs e)
        {
            // Moves to the "Focused" state and raises the received event on this row instead of
            // calling the base implementation.
            VisualStateManager.GoToState(this, "Focused", true);
            RaiseEvent(e);
        }

        protected override void OnLostFocus(RoutedEventArgs e)
        {
            base.OnLostFocus(e);
            VisualStateManager.GoToState(this, "Unfocused", true);
        }
		#endregion

		#region Implementation
        public override void OnApplyTemplate()
        {
            base.OnApplyTemplate();
            // Must be set before the calls below, because GoToAlternateState and ConnectCells
            // return early while it is false.
            _IsTemplateApplied = true;

            // A row created directly in a template, and not connected through Connect, finds its
            // table by walking up the visual tree.
            if (ParentTable == null)
                ParentTable = VisualTreeExtensions.GetVisualParent<AdvTabularControl>(this, null, true);

            // Recomputed here because the visual states only exist once the template is applied,
            // so any earlier selection state needs to be shown now.
            SelectionState = ComputeSelectionState();
            IsEnabledChanged += AdvRowControl_IsEnabledChanged;
            GoToAlternateState();

            // Covers a row connected to a still-loading item before its template existed; Connect
            // alone could not enter the state then.
            if (IsDataLoading)
                VisualStateManager.GoToState(this, "DataLoading", true);
        }

		protected override void OnMouseEnter(MouseEventArgs e)
        {
            base.OnMouseEnter(e);

            // Entering a row with the left button held, in a non-Single mode and with something
            // already selected, is treated as drag selection and extends the table's selection to
            // this row; HitTestRow lets subclasses narrow the area that counts.
            if (e.LeftButton == MouseButtonState.Pressed &&
                ParentTable.SelectionMode != SelectionMode.Single &&
                ParentTable.SelectedItems.Count > 0 &&
                HitTestRow(e.GetPosition(this)))
            {
                // dragged-selected a row
                ParentTable.DoExtendedSelection(this);
            }
        }

        protected override void OnMouseLeave(MouseEventArgs e)
        {
            base.OnMouseLeave(e);
            VisualStateManager.GoToState(this, "NotHighlighted", true);
        }

        protected override void OnMouseMove(MouseEventArgs e)
        {
            base.OnMouseMove(e);

            // The highlight state is used only for row-level selection; when cells are selectable,
            // IsSelectableInternal is false and the row stays not highlighted.
            if (IsSelectableInternal &&
                HitTestRow(e.GetPosition(this)))
            {
                VisualStateManager.GoToState(this, "IsHighlighted", true);
            }
            else
            {
                VisualStateManager.GoToState(this, "NotHighlighted", true);
            }

        }
		
        protected override void OnKeyDown(KeyEventArgs e)
        {
            // Enter toggles selection only for a selectable row in Multiple mode; in every other
            // case the key is left unhandled, yet the method still returns without checking the
            // arrow and Tab keys.
            if (e.Key == Key.Enter)
            {
                {
                    if (IsSelectableInternal && ParentTable.SelectionMode == SelectionMode.Multiple)
                    {
                        IsSelected = !IsSelected;
                        e.Handled = true;
                    }
                }

                return;
            }
            if (e.Key == Key.Right)
            {
                // Each navigation call reports whether a target was found, so at the edge of the
                // table Handled stays false and the key continues to route.
                e.Handled = NavigateRight(KeyboardNavigation.GetDirectionalNavigation(ParentTable));
                return;
            }
            else if (e.Key == Key.Left)
            {
                e.Handled = NavigateLeft(KeyboardNavigation.GetDirectionalNavigation(ParentTable));
                return;
            }
            else if (e.Key == Key.Down)
            {
                e.Handled = NavigateDown(KeyboardNavigation.GetDirectionalNavigation(ParentTable));
                return;
            }
            else if (e.Key == Key.Up)
            {
                e.Handled = NavigateUp(KeyboardNavigation.GetDirectionalNavigation(ParentTable));
                return;
            }

            else if (e.Key == Key.Tab)
            {
                // Tab combinations are tested from most to least specific: Ctrl+Shift and Shift
                // move left, Ctrl and every other combination move right. Ctrl variants use the
                // table's ControlTabNavigation mode and the others its TabNavigation mode.
                if (Keyboard.Modifiers == (ModifierKeys.Control | ModifierKeys.Shift))
                {
                    e.Handled = NavigateLeft(KeyboardNavigation.GetControlTabNavigation(ParentTable));
                    return;
                }
                if (Keyboard.Modifiers == ModifierKeys.Shift)
                {
                    e.Handled = NavigateLeft(KeyboardNavigation.GetTabNavigation(ParentTable));
                    return;
                }
                if (Keyboard.Modifiers == ModifierKeys.Control)
                {
                    e.Handled = NavigateRight(KeyboardNavigation.GetControlTabNavigation(ParentTable));
                    return;
                }
                e.Handled = NavigateRight(KeyboardNavigation.GetTabNavigation(ParentTable));
            }
        }

        public AdvCellControl GetCell(ColumnDefinition definition)
        {
            // Returns null when no cell in the panel uses this definition, for example when the
            // panel has not created it.
            return Cells.Where(c => c.CellDefinition == definition).FirstOrDefault();
        }

        public virtual bool NavigateRight(KeyboardNavigationMode navigationMode)
        {
            // skipRow stays true when cells are not selectable or the active column is already the
            // last one; in both cases focus moves to a whole row instead of a cell.
            bool skipRow = true;
            if (AreCellsSelectable)
            {
                // Starting at -1 makes "no active column" advance to index 0. Example: three
                // columns with the active column at index 1 gives idx 2, the last cell.
                int idx = -1;
                if (CellDefinitions.ActiveColumn != null)
                    idx = CellDefinitions.IndexOf(CellDefinitions.ActiveColumn);
                idx++;
                // Past the last cell, focus goes to the next row down, which enters it from the
                // right-moving direction and so lands on that row's first cell.
                if (idx < CellDefinitions.Count)
                {
                    var cell = CellPanel.GetCell(CellDefinitions[idx], true);
                    NavigateToCell(cell);
                    skipRow = false;
                }
            }
            if (skipRow)
            {
                // Returns false when there is no next row, so callers leave the key unhandled.
                var row = ParentTable.GetNextRowForKeyboardNavigation(this, NavigationDirection.Down, navigationMode);
                if (row != null)
                    row.NavigateTo(NavigationDirection.Right);
                return row != null;
            }
            return true;
        }

        public virtual bool NavigateLeft(KeyboardNavigationMode navigationMode)
        {
            bool skipRow = true;
            if (AreCellsSelectable)
            {
                // Starting at Count makes "no active column" step back to the last cell. Example:
                // with five columns, idx becomes 4; with the active column at index 0, idx becomes
                // -1 and focus moves to the previous row.
                int idx = CellDefinitions.Count;
                if (CellDefinitions.ActiveColumn != null)
                    idx = CellDefinitions.IndexOf(CellDefinitions.ActiveColumn);
                idx--;
                if (idx >= 0)
                {
                    var cell = CellPanel.GetCell(CellDefinitions[idx], true);
                    NavigateToCell(cell);
                    skipRow = false;
                }
            }
            if (skipRow)
            {
                var row = ParentTable.GetNextRowForKeyboardNavigation(this, NavigationDirection.Up, navigationMode);
                if (row != null)
                    row.NavigateTo(NavigationDirection.Left);
                return row != null;
            }
            return true;
        }

        public virtual bool NavigateUp(KeyboardNavigationMode navigationMode)
        {
            // Up and Down always move to another row; NavigateTo with Up or Down keeps the active
            // column index when cells are selectable.
            var row = ParentTable.GetNextRowForKeyboardNavigation(this, NavigationDirection.Up, navigationMode);
            if (row != null)
            {
                row.NavigateTo(NavigationDirection.Up);
                return true;
            }
            return false;
        }

        public virtual bool NavigateDown(KeyboardNavigationMode navigationMode)
        {
            var row = ParentTable.GetNextRowForKeyboardNavigation(this, NavigationDirection.Down, navigationMode);
            if (row != null)
            {
                row.NavigateTo(NavigationDirection.Down);
                return true;
            }
            return false;
        }
        #endregion

        #region Internal API
        /// <summary>
        /// Creates a cell to represent a column in this row.
        /// </summary>
        /// <returns>A cell to represent the column.</returns>
        protected internal virtual AdvCellControl CreateCell()
        {
            // Subclasses override this to supply their own cell type for each column.
            return new AdvCellControl();
        }

        /// <summary>
        /// Sets the parent table and item for this row and loads any templates.  This may be
        /// called during virtualization.
        /// </summary>
        /// <param name="parentTable">The parent table that contains item.</param>
        /// <param name="item">The item to bind to this row.</param>
        protected internal virtual void Connect(AdvTabularControl parentTable, object item)
        {
            // Reconnecting an already connected row first disconnects with isConnecting true,
            // which keeps the existing SelectionChanged subscription so the handler is not added
            // twice.
            if (IsConnected)
            {
                Disconnect(true);
            }
            else
            {
                parentTable.SelectionChanged += ParentTable_SelectionChanged;                
            }

            var wrapper = item as VirtualizingItemWrapper;
            if (wrapper != null)
            {
                // A wrapper still loading stays as Item, and DataContext is cleared below, until
                // Wrapper_PropertyChanged swaps in the real item; a loaded wrapper is unwrapped at
                // once.
                if (wrapper.IsLoading)
                {                                        
                    Item = item;
                    wrapper.PropertyChanged += Wrapper_PropertyChanged;
                    IsDataLoading = true;
                }
                else
                {
                    Item = wrapper.Item;
                }
            }
            else
            {
                Item = item;
            }
                        
            // ParentTable is set before GoToAlternateState and IsRowSelected run, because both
            // read it.
            ParentTable = parentTable;

            // While data loads the row shows no data context. The Item != this check avoids making
            // the row its own DataContext when the row itself is the item.
            if (IsDataLoading)
                DataContext = null;
            else if (Item != this)
                SetValue(DataContextProperty, Item);

            GoToAlternateState();

            // A bound IsSelected is left to its binding; only an unbound row takes its initial
            // selection from the table.
            if (GetBindingExpression(IsSelectedProperty) == null)
            {
                IsSelected = ParentTable.IsRowSelected(this);
            }
        }

        /// <summary>
        /// Called whenever this row is released by the list that was containing it.  This
        /// method should remove all connections to the underlying item as well as reset
        /// any relevant state.
        /// </summary>
        protected internal virtual void Disconnect(bool isConnecting)
        {
            // Expects ParentTable to be set. For a virtualizing source the wrapper's load listener
            // is removed and the item is handed back to the collection through ReleaseItem.
            var coll = ParentTable.ItemsSource as VirtualizingCollection;
            if (coll != null)
            {
                var wrapper = Item as VirtualizingItemWrapper;
                if (wrapper != null)
                {
                    wrapper.PropertyChanged -= Wrapper_PropertyChanged;
                }
                coll.ReleaseItem(Item);
            }
            
            // Columns are detached while CellDefinitions still holds them; it is set to null only
            // at the end of the method.
            if (CellPanel != null && CellDefinitions != null)
                CellPanel.DetachColumns(CellDefinitions);
            IsDataLoading = false;
            // Clearing these values removes the local values and one-way bindings set by Connect
            // and GoToAlternateState, so the next Connect starts from defaults and re-binds grid
            // lines to its new table.
            ClearValue(IsSelectedProperty);
            ClearValue(IsCellSelectedWithinPropertyKey);
            ClearValue(ShowHorizontalGridLinesProperty);
            ClearValue(HorizontalGridLineHeightProperty);
            ClearValue(HorizontalGridLineBrushProperty);
            ClearValue(AlternationIndexProperty);
            // Focus is handed to the table so it does not stay on a row that is being released.
            if (IsKeyboardFocusWithin)
            {
                ParentTable.Focus();
            }
            // Only a final disconnect unsubscribes from SelectionChanged; during reconnect Connect
            // keeps the subscription and skips adding another.
            if (!isConnecting)
            {
                ParentTable.SelectionChanged -= ParentTable_SelectionChanged;
            }
            Item = null;
            ParentTable = null;
            CellDefinitions = null;            
            IsConnected = false;
        }

        protected virtual void OnSelected()
        {
            var args = new RoutedEventArgs(SelectedEvent, this);
            RaiseEvent(args);
        }

        protected virtual void OnUnselected()
        {
            var args = new RoutedEventArgs(UnselectedEvent, this);
            RaiseEvent(args);
        }

        /// <summary>
        /// Unlike the other raisers, this one takes the args from the caller, so
        /// DoBeforeCellSelected can read Handled after the event has been routed.
        /// </summary>
        protected void OnBeforeSelected(RoutedEventArgs args)
        {
            RaiseEvent(args);
        }
        protected virtual void OnIsCellSelectedWithinChanaged()
        {
            var args = new RoutedEventArgs(IsCellSelectedWithinChangedEvent, this);
            RaiseEvent(args);
        }

        protected virtual void OnPinChanged()
		{
			var args = new RoutedEventArgs(PinChangedEvent, this);
			RaiseEvent(args);
		}

		protected virtual void OnConnecting()
        {
            var args = new RoutedEventArgs(ConnectingEvent, this);
            RaiseEvent(args);
        }

        protected virtual void OnDisconnecting()
        {
            var args = new RoutedEventArgs(DisconnectingEvent, this);
            RaiseEvent(args);
        }

        protected internal virtual bool IsSelectableInternal
        {
            // Row-level and cell-level selection are exclusive: the row itself is selectable only
            // when its cells are not.
            get { return IsSelectable && !AreCellsSelectable; }
        }

        /// <summary>
        /// Determines if the cells are available to be selected.
        /// </summary>
        protected internal virtual bool AreCellsSelectable
        {
            get
            {
                // Needs ParentTable to be set, and turns false whenever the row has no cell
                // definitions.
                return IsSelectable &&
                        ParentTable.CellSelectInternal &&
                        CellDefinitions != null;
            }
        }

        /// <summary>
        /// Determines whether or not a point is within the bounds of 
        /// the row and is therefore a candidate for highlighting the
        /// row.
        /// </summary>
        /// <param name="point">A point in the coordinate space of the row.</param>
        /// <returns>True if the point should cause the row to highlight, otherwise false.</returns>
        protected virtual bool HitTestRow(Point point)
        {
            return this.IsPointWithin(point);
        }

        /// <summary>
        /// Gives focus to this row.
        /// </summary>
        protected virtual void NavigateTo(NavigationDirection navigationDirection)
        {
            // Without selectable cells the row itself is the target. Extended mode with Shift
            // extends the selection, and with no modifiers it clears and then selects; other
            // modifiers such as Ctrl only move focus. Single mode selects the row or clears the
            // table. Multiple mode changes nothing but focus.
            if (AreCellsSelectable == false)
            {
                if (ParentTable.SelectionMode == SelectionMode.Extended)
                {
                    if (Keyboard.Modifiers == ModifierKeys.Shift &&
                        IsSelectable)
                    {
                        ParentTable.DoExtendedSelection(this);
                    }
                    else if (Keyboard.Modifiers == ModifierKeys.None)
                    {
                        ParentTable.ClearSelection();
                        if (IsSelectable)
                            IsSelected = true;

                    }
                }
                else if (ParentTable.SelectionMode == SelectionMode.Single)
                {
                    if (IsSelectable)
                        IsSelected = true;
                    else
                        ParentTable.ClearSelection();
                }
                Focus();
                return;
            }

            // Up or Down keeps the active column index, Left takes the last cell, and Right (or no
            // active column) uses the first cell.
            int lastCellDefinition = 0;
            // The index starts at 0, so Right, or Up and Down with no active column, picks the
            // first cell. Example: Left across a four-column row gives index 3.
            if (navigationDirection == NavigationDirection.Up || navigationDirection == NavigationDirection.Down)
            {
                if (CellDefinitions.ActiveColumn != null)
                    lastCellDefinition = CellDefinitions.IndexOf(CellDefinitions.ActiveColumn);
            }
            else if (navigationDirection == NavigationDirection.Left)
            {
                lastCellDefinition = CellDefinitions.Count - 1;
            }
            
            NavigateToCell(CellPanel.GetCell(CellDefinitions[lastCellDefinition], true));
        }

        /// <summary>
        /// Gets the definitions of the columns contained by this row.  This method
        /// is implemented by AdvDataGridRowControl to return indented definitions.
        /// </summary>
        /// <returns>The column definitions for this row.</returns>
        protected internal virtual ColumnDefinitionCollection GetEffectiveCellDefinitions()
        {
            // Returns null when the row is not attached to a table; ConnectCells then collapses
            // the cell panel. Subclasses can return a different collection for this row.
            if (ParentTable == null)
                return null;
            return ParentTable.ColumnDefinitions;
        }

        protected void ConnectCells()
        {
            // We cannot do anything until the template has applied which
            // will bind the cell panel.
            if (!_IsTemplateApplied)
                return;

            // Definitions are looked up again on each call, so a changed table or override is
            // applied.
            CellDefinitions = GetEffectiveCellDefinitions();
            if (CellDefinitions != null)
            {
                if (CellPanel == null)
                {
                    // The "CellPanel" template part is looked up lazily and made visible; if the
                    // template has no such AdvCellPanel, columns are not attached.
                    CellPanel = GetTemplateChild("CellPanel") as AdvCellPanel;
                    if (CellPanel != null)
                        CellPanel.Visibility = Visibility.Visible;
                }
                if (CellPanel != null)
                    CellPanel.AttachColumns(CellDefinitions);
            }
            else if (CellPanel != null)
            {
                // Without definitions the panel is hidden and the reference dropped, so a later
                // call finds it again and makes it visible.
                CellPanel.Visibility = Visibility.Collapsed;
                CellPanel = null;
            }
        }
        #endregion

        #region Private
        private void ParentTable_SelectionChanged(object sender, RoutedEventArgs e)
        {
            // Disconnected rows ignore table selection changes; their state is recomputed in
            // HandleIsSelectedChanged instead.
            if (IsConnected)
            {
                SelectionState = ComputeSelectionState();
            }
        }

        private void Wrapper_PropertyChanged(object sender, System.ComponentModel.PropertyChangedEventArgs e)
        {
            // Any change to IsLoading ends loading: the listener is removed and both Item and
            // DataContext take the wrapped item.
            if (e.PropertyName == "IsLoading")
            {
                IsDataLoading = false;
                var wrapper = (VirtualizingItemWrapper)sender;
                wrapper.PropertyChanged -= Wrapper_PropertyChanged;
                Item = DataContext = wrapper.Item;
            }
        }
        
        /// <summary>
        /// Raises the before selection event.  The handler can set the Handled
        /// property on the event args to true if they want to disallow selection
        /// when the <see cref="IsSelected"/> property is true.
        /// </summary>
        /// <returns></returns>
        private bool DoBeforeCellSelected()
        {
            // Reports whether any BeforeSelected handler set Handled, which the IsSelected
            // coercion uses to reject the selection.
            var args = new RoutedEventArgs(BeforeSelectedEvent, this);
            OnBeforeSelected(args);
            return args.Handled;
        }

        private bool CanHighlight { get { return IsSelectableInternal; } }

        private void HandleIsSelectedChanged(bool value)
        {
            // A disconnected row only updates its visual state and raises neither Selected nor
            // Unselected.
            if (!IsConnected)
            {
                SelectionState = ComputeSelectionState();
                return;
            }

            if (value)
                OnSelected();
            else
                OnUnselected();
        }

        private void HandleIsCellSelectedWithinChanged(bool value)
        {
            OnIsCellSelectedWithinChanaged();
        }

        private void HandlePinChanged(RowPin oldValue, RowPin newValue)
        {
            OnPinChanged();
        }
		#endregion

		#region Selection Management
        protected internal virtual RowSelectionState SelectionState
        {
            get { return _selectionState; }
            set
            {
                // Only rows in a state other than Unselected listen to the table's keyboard-focus
                // changes, which they need in order to switch between active and inactive.
                // Example: Selected to SelectedInactive removes the handler and adds it back,
                // leaving one subscription.
                if (_selectionState != value)
                {
                    if (ParentTable != null && _selectionState != RowSelectionState.Unselected)                            
                        ParentTable.IsKeyboardFocusWithinChanged -= ParentTable_IsKeyboardFocusWithinChanged;
                    _selectionState = value;
                    if (ParentTable != null && _selectionState != RowSelectionState.Unselected)
                        ParentTable.IsKeyboardFocusWithinChanged += ParentTable_IsKeyboardFocusWithinChanged;
                    
                    VisualStateManager.GoToState(this, Enum.GetName(typeof(RowSelectionState), _selectionState), true);
                }
            }
        }

        /// <summary>
        /// Handles a user action expected to cause this row to become selected.
        /// </summary>
        /// <remarks>
        /// This is different from setting IsSelected directly in that this may cause the
        /// row to toggle.  For example, SelectionMode.Multiple. 
        /// </remarks>        
        internal bool DoSelect()
        {
            // Returns whether IsSelected actually changed; the BeforeSelected veto or an extended
            // selection can leave it as it was.
            var wasSelected = IsSelected;
            // Single mode always selects. Multiple mode toggles. In Extended mode Ctrl toggles,
            // Shift extends from the table's selection, and other modifiers clear the table and
            // select this row.
            if (ParentTable.SelectionMode == SelectionMode.Single)
            {
                IsSelected = true;
            }
            else if (ParentTable.SelectionMode == SelectionMode.Multiple)
            {
                IsSelected = !IsSelected;
            }
            else if (Keyboard.Modifiers == ModifierKeys.Control)
            {
                IsSelected = !IsSelected;
            }
            else if (Keyboard.Modifiers == ModifierKeys.Shift)
            {
                ParentTable.DoExtendedSelection(this);
            }
            else
            {
                ParentTable.ClearSelection();
                IsSelected = true;
            }
            return wasSelected != IsSelected;
        }

        internal RowSelectionState ComputeSelectionState()
        {
            // Precedence is row selection, then a selected cell within the row, then the table's
            // AllSelected. Each picks its Inactive variant only when the table is focus-aware and
            // keyboard focus is outside it. Example: a selected row in a focus-aware table whose
            // focus has moved elsewhere gives SelectedInactive.
            RowSelectionState state = RowSelectionState.Unselected;
            if (IsSelected)
            {
                state = !ParentTable.IsSelectionFocusAware || ParentTable.IsKeyboardFocusWithin ?
                    RowSelectionState.Selected :
                    RowSelectionState.SelectedInactive;
            }
            else if (IsCellSelectedWithin)
            {
                state = !ParentTable.IsSelectionFocusAware || ParentTable.IsKeyboardFocusWithin ? 
                    RowSelectionState.CellSelectedWithin :
                    RowSelectionState.CellSelectedWithinInactive;
            }
            else if (ParentTable != null && ParentTable.AllSelected)
            {
                state = !ParentTable.IsSelectionFocusAware || ParentTable.IsKeyboardFocusWithin ? 
                    RowSelectionState.AllColumnsSelected :
                    RowSelectionState.AllColumnsSelectedInactive;
            }
            return state;
        }
		#endregion

		#region State Management
		void AdvRowControl_IsEnabledChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            VisualStateManager.GoToState(this, IsEnabled ? "Normal" : "Disabled", true);
        }

        private void ParentTable_IsKeyboardFocusWithinChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            // Registered only while SelectionState is not Unselected, so it recomputes just the
            // rows whose active or inactive look depends on table focus.
            SelectionState = ComputeSelectionState();
        }
		#endregion

		#region Visual Bindings of Parent Tables

		private void GoToAlternateState()
        {
            if (!_IsTemplateApplied)
                return;

            // Each grid-line property is bound one way to the table's property of the same name
            // only if IsUnsetValue reports it unset, so a value the row already has is kept.
            // Disconnect clears these so the next Connect binds to the new table.
            if (ShowHorizontalGridLinesProperty.IsUnsetValue(this, true))
            {
                this.Bind(ShowHorizontalGridLinesProperty, ParentTable, "ShowHorizontalGridLines", BindingMode.OneWay);
            }

            if (HorizontalGridLineHeightProperty.IsUnsetValue(this, true))
            {
                this.Bind(HorizontalGridLineHeightProperty, ParentTable, "HorizontalGridLineHeight", BindingMode.OneWay);
            }

            if (HorizontalGridLineBrushProperty.IsUnsetValue(this, true))
            {
                this.Bind(HorizontalGridLineBrushProperty, ParentTable, "HorizontalGridLineBrush", BindingMode.OneWay);
            }
        } 
        #endregion

    }
}
