namespace DevComponents.WPF.Controls
{
    using System;
    using System.Collections;
    using System.Collections.Generic;
    using System.Collections.ObjectModel;
    using System.Collections.Specialized;
    using System.Linq;
    using System.Windows;
    using System.Windows.Controls;
    using System.Windows.Controls.Primitives;
    using System.Windows.Data;
    using System.Windows.Documents;
    using System.Windows.Input;
    using System.Windows.Media;
    using System.Windows.Threading;
    using System.ComponentModel;

    /// <summary>
    /// Base class for tabular controls.
    /// </summary>
    [DesignTimeVisible( false )]
    public abstract class AdvTabularControl : Control, IItemsControl, IColumnsOwner
    {
        #region Public Routed Event Handlers

        /// <summary>
        /// An event representing the SortByColumnRequested routed event.
        /// </summary>
        public static readonly RoutedEvent SortByColumnRequestedEvent = EventManager.RegisterRoutedEvent( "SortByColumnRequested", RoutingStrategy.Bubble, typeof( SortByColumnRequestedEventHandler ), typeof( AdvTabularControl ) );
        /// <summary>
        /// An event representing the SelectionChanged routed event.
        /// </summary>
        public static readonly RoutedEvent SelectionChangedEvent = EventManager.RegisterRoutedEvent( "SelectionChanged", RoutingStrategy.Bubble, typeof( RoutedEventHandler ), typeof( AdvTabularControl ) );
        /// <summary>
        /// An event representing the ItemsChanged routed event.
        /// </summary>
        public static readonly RoutedEvent ItemsChangedEvent = EventManager.RegisterRoutedEvent( "ItemsChanged", RoutingStrategy.Bubble, typeof( ItemsChangedRoutedEventHandler ), typeof( AdvTabularControl ) );
        /// <summary>
        /// Occurs when a sort on a column is requested.
        /// </summary>
        public event SortByColumnRequestedEventHandler SortByColumnRequested
        {
            add { AddHandler( SortByColumnRequestedEvent, value ); }
            remove { RemoveHandler( SortByColumnRequestedEvent, value ); }
        }
        /// <summary>
        /// Occurs when the selection has changed.
        /// </summary>
        public event RoutedEventHandler SelectionChanged
        {
            add { AddHandler( SelectionChangedEvent, value ); }
            remove { RemoveHandler( SelectionChangedEvent, value ); }
        }
        /// <summary>
        /// Occurs when the items collection has changed.
        /// </summary>
        public event ItemsChangedRoutedEventHandler ItemsChanged
        {
            add { AddHandler( ItemsChangedEvent, value ); }
            remove { RemoveHandler( ItemsChangedEvent, value ); }
        }

        event DependencyPropertyChangedEventHandler IColumnsOwner.IsKeyboardFocusWithinChanged
        {
            add { base.IsKeyboardFocusWithinChanged += value; }
            remove { base.IsKeyboardFocusWithinChanged -= value; }
        }

        #endregion

        #region Public Fields

        private static readonly DependencyPropertyKey ActiveItemPropertyKey = DependencyProperty.RegisterReadOnly(
            "ActiveItem", typeof( object ), typeof( AdvTabularControl ), new UIPropertyMetadata( null ) );
        /// <summary>
        /// The DependencyPropert for the ActiveItem property.
        /// </summary>
        public static readonly DependencyProperty ActiveItemProperty = ActiveItemPropertyKey.DependencyProperty;

        /// <summary>
        /// The DependencyProperty for the AlternationCount property.
        /// </summary>
        public static readonly DependencyProperty AlternationCountProperty = DependencyProperty.Register(
            "AlternationCount", typeof( int ), typeof( AdvTabularControl ), new UIPropertyMetadata( 0, ( obj, e ) => 
                ( ( TabularControlItemContainerManager )( ( AdvTabularControl )obj ).ItemContainerManager ).UpdateLayout( 0d ) ) );

        /// <summary>
        /// The DependencyProperty for the ColumnDefinitions property.
        /// </summary>
        public static readonly DependencyProperty ColumnDefinitionsProperty = DependencyProperty.Register(
            "ColumnDefinitions", typeof( ColumnDefinitionCollection ), typeof( AdvTabularControl ), new PropertyMetadata( ( obj, e ) => 
                ( ( AdvTabularControl )obj ).OnColumnDefinitionsChanged( ( ColumnDefinitionCollection )e.OldValue, ( ColumnDefinitionCollection )e.NewValue ) ) );

        private static readonly DependencyPropertyKey HasItemsPropertyKey = DependencyProperty.RegisterReadOnly(
            "HasItems", typeof( bool ), typeof( AdvTabularControl ), new UIPropertyMetadata( false, ( obj, e ) => 
                               ( ( AdvTabularControl )obj ).HandleHasItemsChanged() ) );
        /// <summary>
        /// The DependencyProperty for the HasItems property.
        /// </summary>
        public static readonly DependencyProperty HasItemsProperty = HasItemsPropertyKey.DependencyProperty;

        /// <summary>
        /// The DependencyProperty for the HighlightSelectedCellColumnHeader property.
        /// </summary>
        public static readonly DependencyProperty HighlightSelectedCellColumnHeaderProperty = DependencyProperty.Register(
            "HighlightSelectedCellColumnHeader", typeof( bool ), typeof( AdvTabularControl ), new UIPropertyMetadata( true ) );
        /// <summary>
        /// The DependencyProperty for the HorizontalGridLineBrush property.
        /// </summary>
        public static readonly DependencyProperty HorizontalGridLineBrushProperty = DependencyProperty.Register(
            "HorizontalGridLineBrush", typeof( Brush ), typeof( AdvTabularControl ) );
        /// <summary>
        /// The DependencyProperty for the HorizontalGridLineHeight property.
        /// </summary>
        public static readonly DependencyProperty HorizontalGridLineHeightProperty = DependencyProperty.Register(
            "HorizontalGridLineHeight", typeof( double ), typeof( AdvTabularControl ), new PropertyMetadata( 1d ) );
        /// <summary>
        /// The DependencyProperty for the HotTrack property.
        /// </summary>
        public static readonly DependencyProperty HotTrackProperty = DependencyProperty.Register(
            "HotTrack", typeof( bool ), typeof( AdvTabularControl ), new UIPropertyMetadata( true ) );
        /// <summary>
        /// The DependencyProperty for the IsDragDropEnabled property.
        /// </summary>
        public static readonly DependencyProperty IsDragDropEnabledProperty = DependencyProperty.Register(
            "IsDragDropEnabled", typeof( bool ), typeof( AdvTabularControl ), new UIPropertyMetadata( false, ( obj, e ) => 
                               { var newValue = ( bool ) e.NewValue;
                                      // Turning the setting on makes the control both a drag
                                      // source and a drop target at once.
                                      var element = ( UIElement ) obj;
                                       element.AllowDrop = newValue;
                                       DragDrop.SetIsDragSource( element, newValue );
                                       DragDrop.SetIsDropTarget( element, newValue );
                               } ) );
        /// <summary>
        /// The DependencyProperty for the IsSelectionFocusAware property.
        /// </summary>
        public static readonly DependencyProperty IsSelectionFocusAwareProperty = DependencyProperty.Register(
            "IsSelectionFocusAware", typeof( bool ), typeof( AdvTabularControl ), new PropertyMetadata( true ) );
        /// <summary>
        /// The DependencyProperty for the ItemsSource property.
        /// </summary>
        public static readonly DependencyProperty ItemsSourceProperty = DependencyProperty.Register(
            "ItemsSource", typeof( IEnumerable ), typeof( AdvTabularControl ), new UIPropertyMetadata( null, ( d, e ) => 
                ( ( AdvTabularControl )d ).HandleItemsSourceChanged( ( IEnumerable )e.OldValue, ( IEnumerable )e.NewValue ) ) );
        /// <summary>
        /// The DependencyProperty for the ItemContainerStyle property.
        /// </summary>
        public static readonly DependencyProperty ItemContainerStyleProperty = DependencyProperty.Register(
            "ItemContainerStyle", typeof( Style ), typeof( AdvTabularControl ), new UIPropertyMetadata() );
        /// <summary>
        /// The DependencyProperty for the ItemContainerStyleSelector property.
        /// </summary>
        public static readonly DependencyProperty ItemContainerStyleSelectorProperty = DependencyProperty.Register(
            "ItemContainerStyleSelector", typeof( StyleSelector ), typeof( AdvTabularControl ), new UIPropertyMetadata() );

        /// <summary>
        /// The DependencyProperty for the ScrollMode property.
        /// </summary>
        public static readonly DependencyProperty ScrollModeProperty = DependencyProperty.Register(
            "ScrollMode", typeof( ScrollMode ), typeof( AdvTabularControl ), new UIPropertyMetadata( ScrollMode.Normal ) );
        /// <summary>
        /// The DependencyProperty for the SelectedCell property.
        /// </summary>
        public static readonly DependencyProperty SelectedCellProperty = DependencyProperty.Register(
            "SelectedCell", typeof( AdvCellSelectionData ), typeof( AdvTabularControl ), new UIPropertyMetadata( null,
                           ( obj, e ) => ( ( AdvTabularControl ) obj ).OnSelectedCellDataChanged( ( AdvCellSelectionData ) e.OldValue, ( AdvCellSelectionData ) e.NewValue ) ) );
        private static readonly DependencyPropertyKey SelectedCellsPropertyKey = DependencyProperty.RegisterReadOnly(
            "SelectedCells", typeof( AdvCellSelectionDataCollection ), typeof( AdvTabularControl ), new UIPropertyMetadata( null ) );
        /// <summary>
        /// The DependencyProperty for the SelectedCells property.
        /// </summary>
        public static readonly DependencyProperty SelectedCellsProperty = SelectedCellsPropertyKey.DependencyProperty;
        /// <summary>
        /// The DependencyProperty for the SelectedItem property.
        /// </summary>
        public static readonly DependencyProperty SelectedItemProperty = DependencyProperty.Register(
            "SelectedItem", typeof( object ), typeof( AdvTabularControl ), new UIPropertyMetadata( null, ( obj, e ) => 
                ( ( AdvTabularControl ) obj ).OnSelectedItemChanged( e.OldValue, e.NewValue ) ) );
        private static readonly DependencyPropertyKey SelectedItemsPropertyKey = DependencyProperty.RegisterReadOnly(
            "SelectedItems", typeof( IList ), typeof( AdvTabularControl ), new UIPropertyMetadata( null ) );
        /// <summary>
        /// The DependencyProperty for the SelectedItems property.
        /// </summary>
        public static readonly DependencyProperty SelectedItemsProperty = SelectedItemsPropertyKey.DependencyProperty;
        /// <summary>
        /// The DependencyProperty for the SelectionMode property.
        /// </summary>
        public static readonly DependencyProperty SelectionModeProperty = DependencyProperty.Register(
            "SelectionMode", typeof( SelectionMode ), typeof( AdvTabularControl ), new UIPropertyMetadata( SelectionMode.Single,
                             (obj, e) => { ( ( AdvTabularControl ) obj ).OnSelectionModeChanged( ( SelectionMode ) e.OldValue, ( SelectionMode ) e.NewValue ); } ) );
           
        /// <summary>
        /// The DependencyProperty for the ShowHorizontalGridLines property.
        /// </summary>
        public static readonly DependencyProperty ShowHorizontalGridLinesProperty = DependencyProperty.Register(
            "ShowHorizontalGridLines", typeof( bool ), typeof( AdvTabularControl ), new UIPropertyMetadata( false,
                ( obj, e ) => ( ( AdvTabularControl ) obj ).BindHorizontalGridLineBrush() ) );

        /// <summary>
        /// The DependencyProperty for the VirtualizingMode property.
        /// </summary>
        public static readonly DependencyProperty VirtualizingModeProperty = DependencyProperty.Register(
            "VirtualizingMode", typeof( VirtualizingMode ), typeof( AdvTabularControl ), new UIPropertyMetadata( VirtualizingMode.None, ( obj, e ) =>
                {
                    AdvTabularControl ctrl = ( AdvTabularControl ) obj;
                    // Recycling needs item-based scrolling, so CanContentScroll is turned on. This
                    // happens only if the ScrollViewer already exists when the mode changes.
                    if ( ( VirtualizingMode ) e.NewValue == VirtualizingMode.Recycling &&
                        ctrl.ScrollViewer != null && !ctrl.ScrollViewer.CanContentScroll )
                    {
                        ctrl.ScrollViewer.CanContentScroll = true;
                    }
                } ) );

        /// <summary>
        /// The DependencyProperty for the VisualStyle property.
        /// </summary>
        public static readonly DependencyProperty VisualStyleProperty = DependencyProperty.Register(
            "VisualStyle", typeof( VisualStyle ), typeof( AdvTabularControl ), new PropertyMetadata( VisualStyle.Default, ( d, e ) => VisualStyleManager.SetVisualStyle( d, ( VisualStyle ) e.NewValue ) ) );
        
        #endregion



        /// <summary>
        /// Initializes a new instance of the <see cref="AdvTabularControl"/> class.
        /// </summary>
        public AdvTabularControl()
        {
            // The handlers are registered with handledEventsToo set to true, so the selection
            // stays in sync even when a row, cell or column handles its own event.
            AddHandler( AdvRowControl.SelectedEvent, new RoutedEventHandler( HandleRowSelected ), true );
            AddHandler( AdvRowControl.UnselectedEvent, new RoutedEventHandler( HandleRowUnselected ), true );
            AddHandler( AdvCellControl.SelectedEvent, new RoutedEventHandler( HandleCellSelected ), true );
            AddHandler( AdvCellControl.UnselectedEvent, new RoutedEventHandler( HandleCellUnselected ), true );
            AddHandler( ColumnPresenter.SelectedEvent, new RoutedEventHandler( HandleColumnSelected ), true );
            AddHandler( ColumnPresenter.UnselectedEvent, new RoutedEventHandler( HandleColumnUnselected ), true );
            VisualStyleManager.VisualStyleChanged.AddHandler( new WeakEventHandler<EventArgs>( OnVisualStyleChanged ) );
        }


        #region Properties

        /// <summary>
        /// Gets the manager which creates and tracks the item containers.
        /// </summary>
        [Browsable( false )]
        public abstract ItemContainerManager ItemContainerManager { get; }
        /// <summary>
        /// Gets a value indicating whether cells can be selected.
        /// </summary>
        protected internal abstract bool CellSelectInternal { get; }
        /// <summary>
        /// Gets a value indicating whether all columns are selected.
        /// </summary>
        public bool AllSelected
        {
            get
            {
                if ( ColumnDefinitions != null )
                {
                    // An empty ColumnDefinitions counts as all selected. A null ColumnDefinitions
                    // counts as not all selected.
                    return !ColumnDefinitions.Where( c => !c.IsSelected ).HasItems();
                }
                return false;
            }
        }
        /// <summary>
        /// Returns the number of element along the logical axis in an item presenter.
        /// </summary>
        public virtual int LogicalExtent
        {
            get
            {
                // With content scrolling, the extent height is counted in items, not pixels, and
                // the cast truncates any fractional part.
                if ( ScrollViewer != null && ScrollViewer.CanContentScroll )
                {
                    return ( int ) ScrollViewer.ExtentHeight;
                }
                return Items.Count;
            }
        }
        /// <summary>
        /// Gets the selected columns for this control.
        /// </summary>
        [Browsable( false )]
        public IEnumerable<ColumnDefinition> SelectedColumns
        {
            get
            {
                if ( ColumnDefinitions != null )
                    return ColumnDefinitions.Where( c => c.IsSelected );
                return Enumerable.Empty<ColumnDefinition>();
            }
        }
        /// <summary>
        /// Gets the ScrollViewer which handles scrolling for this control.
        /// </summary>
        [Browsable( false )]
        public ScrollViewer ScrollViewer { get; private set; }
        /// <summary>
        /// Gets the presenter of the column headers.
        /// </summary>
        [Browsable( false )]
        public ColumnsPresenter ColumnsPresenter { get; private set; }
        /// <summary>
        /// Gets or sets the panel in which the control items are arranged.
        /// </summary>
        [Browsable( false )]
        public Panel ItemsHost
        {
            get;
            internal set;
        }
        /// <summary>
        /// Gets the items collection for the user control.
        /// </summary>
        public ItemsCollection Items
        {
            get
            {
                if ( _rows == null )
                {
                    _rows = new ItemsCollection( this );
                    ( ( INotifyCollectionChanged ) _rows ).CollectionChanged += this.HandleItemsCollectionChanged;
                }
                return _rows;
            }
        }
        /// <summary>
        /// Gets or sets whether cell virtualization is suppressed.
        /// </summary>
        public bool SuppressCellVirtualization
        {
            get { return _suppressCellVirtualization; }
            set { _suppressCellVirtualization = value; }
        }
        #endregion

        #region Dependency Property Wrappers

        /// <summary>
        /// Gets or sets the item of the row which has keyboard focus.
        /// </summary>
        public object ActiveItem
        {
            get { return GetValue( ActiveItemProperty ); }
            set { SetValue( ActiveItemPropertyKey, value ); }
        }
        /// <summary>
        /// Gets or sets the alternation count.
        /// </summary>
        [Browsable( true ), Category( "View" ), Description( "Determines repeating count for setting AlternationIndex on nodes." )]
        public int AlternationCount
        {
            get { return ( int ) GetValue( AlternationCountProperty ); }
            set { SetValue( AlternationCountProperty, value ); }
        }
        /// <summary>
        /// Gets or sets the column definitions.
        /// </summary>
        [Browsable( true ), Category( "View" ), Description( "Get or Set the column definitions which define whether and how columns are presented." )]
        public ColumnDefinitionCollection ColumnDefinitions
        {
            get { return ( ColumnDefinitionCollection ) GetValue( ColumnDefinitionsProperty ); }
            set { SetValue( ColumnDefinitionsProperty, value ); }
        }
        /// <summary>
        /// Gets a value indicating whether the control has items.
        /// </summary>
        [Browsable( false )]
        public bool HasItems
        {
            get { return ( bool ) GetValue( HasItemsProperty ); }
            private set { SetValue( HasItemsPropertyKey, value ); }
        }
        /// <summary>
        /// Gets or sets whether the column headers of selected cells are highlighted.
        /// </summary>
        [Browsable( true ), Category( "View" ), Description( "Determines whether the column headers of selected cells are highlighted." )]
        public bool HighlightSelectedCellColumnHeader
        {
            get { return ( bool ) GetValue( HighlightSelectedCellColumnHeaderProperty ); }
            set { SetCurrentValue( HighlightSelectedCellColumnHeaderProperty, value ); }
        }
        /// <summary>
        /// Gets or sets the brush used for the horizontal grid lines.
        /// </summary>
        [Browsable( true ), Category( "View" ), Description( "The brush used for horizontal grid line." )]
        public Brush HorizontalGridLineBrush
        {
            get { return ( Brush ) GetValue( HorizontalGridLineBrushProperty ); }
            set { SetValue( HorizontalGridLineBrushProperty, value ); }
        }
        /// <summary>
        /// Gets or sets the height of the horizontal grid lines.
        /// </summary>
        [Browsable( true ), Category( "View" ), Description( "The height of the horizontal grid line." )]
        public double HorizontalGridLineHeight
        {
            get { return ( double ) GetValue( HorizontalGridLineHeightProperty ); }
            set { SetValue( HorizontalGridLineHeightProperty, value ); }
        }
        /// <summary>
        /// Gets or sets whether the row under the mouse is highlighted.
        /// </summary>
        [Browsable( true ), Category( "Behavior" ), Description( "Determines whether the Row with mouse over is highlighted." )]
        public bool HotTrack
        {
            get { return ( bool ) GetValue( HotTrackProperty ); }
            set { SetValue( HotTrackProperty, value ); }
        }
        /// <summary>
        /// Gets or sets whether drag and drop is enabled.
        /// </summary>
        public bool IsDragDropEnabled
        {
            get { return ( bool ) GetValue( IsDragDropEnabledProperty ); }
            set { SetCurrentValue( IsDragDropEnabledProperty, value ); }
        }
        /// <summary>
        /// Gets or sets whether the selection is grayed when the control does not have focus.
        /// </summary>
        [Browsable( true ), Category( "Behavior" ), Description( "Determines whether highlighted item is grayed when the AdvTree control does not have input focus." )]
        public bool IsSelectionFocusAware
        {
            get { return ( bool ) GetValue( IsSelectionFocusAwareProperty ); }
            set { SetValue( IsSelectionFocusAwareProperty, value ); }
        }
        /// <summary>
        /// Gets or sets the source of the items.
        /// </summary>
        [Browsable( true ), Category( "Behavior" ), Description( "The source for the items which populate the Items collection." )]
        public IEnumerable ItemsSource
        {
            get { return ( IEnumerable ) GetValue( ItemsSourceProperty ); }
            set { SetCurrentValue( ItemsSourceProperty, value ); }
        }
        /// <summary>
        /// Gets or sets the style for the item containers.
        /// </summary>
        [Browsable( true ), Category( "View" ), Description( "The Style for item containers." )]
        public Style ItemContainerStyle
        {
            get { return ( Style ) GetValue( ItemContainerStyleProperty ); }
            set { SetCurrentValue( ItemContainerStyleProperty, value ); }
        }
        /// <summary>
        /// Gets or sets the style selector for the item containers.
        /// </summary>
        [Browsable( false )]
        public StyleSelector ItemContainerStyleSelector
        {
            get { return ( StyleSelector ) GetValue( ItemContainerStyleSelectorProperty ); }
            set { SetCurrentValue( ItemContainerStyleSelectorProperty, value ); }
        }
        /// <summary>
        /// Gets or sets the scroll mode.
        /// </summary>
        public ScrollMode ScrollMode
        {
            get { return ( ScrollMode ) GetValue( ScrollModeProperty ); }
            set { SetCurrentValue( ScrollModeProperty, value ); }
        }
        /// <summary>
        /// Gets or sets the selected cell.
        /// </summary>
        [Browsable( false )]
        public AdvCellSelectionData SelectedCell
        {
            get { return ( AdvCellSelectionData ) GetValue( SelectedCellProperty ); }
            set { SetValue( SelectedCellProperty, value ); }
        }
        /// <summary>
        /// Gets the selected cells.
        /// </summary>
        [Browsable( false )]
        public AdvCellSelectionDataCollection SelectedCells
        {
            get { return InitializeSelectedCells(); }
        }
        /// <summary>
        /// Gets or sets the selected item.
        /// </summary>
        [Browsable( false )]
        public object SelectedItem
        {
            get { return GetValue( SelectedItemProperty ); }
            set { SetValue( SelectedItemProperty, value ); }
        }
        /// <summary>
        /// Gets the selected items.
        /// </summary>
        [Browsable( false )]
        public IList SelectedItems
        {
            get { return InitializeSelectedItems(); }
        }
        /// <summary>
        /// Gets or sets the selection mode.
        /// </summary>
        [Browsable( true ), Category( "Behavior" ), Description( "Determines whether multiple items can be selected." )]
        public SelectionMode SelectionMode
        {
            get { return ( SelectionMode ) GetValue( SelectionModeProperty ); }
            set { SetValue( SelectionModeProperty, value ); }
        }
        /// <summary>
        /// Gets or sets whether horizontal grid lines are shown.
        /// </summary>
        [Browsable( true ), Category( "View" ), Description( "Determines whether horizontal grid lines are shown." )]
        public bool ShowHorizontalGridLines
        {
            get { return ( bool ) GetValue( ShowHorizontalGridLinesProperty ); }
            set { SetValue( ShowHorizontalGridLinesProperty, value ); }
        }
        /// <summary>
        /// Gets or sets the virtualizing mode.
        /// </summary>
        [Browsable( true ), Category( "Performance" ), Description( "Determines whether virtualization is enabled." )]
        public VirtualizingMode VirtualizingMode
        {
            get { return ( VirtualizingMode ) GetValue( VirtualizingModeProperty ); }
            set { SetValue( VirtualizingModeProperty, value ); }
        }
        /// <summary>
        /// Gets or sets the visual style.
        /// </summary>
        [Browsable( true ), Category( "View" ), Description( "Sets one of the built-in visual styles." )]
        public VisualStyle VisualStyle
        {
            get { return ( VisualStyle ) GetValue( VisualStyleProperty ); }
            set { SetValue( VisualStyleProperty, value ); }
        }

        #endregion

        #region Protected Properties

        /// <summary>
        /// Gets the containers which represent the existing items.
        /// </summary>
        protected internal virtual IEnumerable<AdvRowControl> ExistingRows
        {
            get
            {
                if ( Items.HasItems && ItemContainerManager != null )
                {
                    return ItemContainerManager.RealizedContainers.Cast<AdvRowControl>();
                }
                return Enumerable.Empty<AdvRowControl>();
            }
        }

        #endregion

        #region Overrides

        /// <summary>
        /// Applies the control template.
        /// </summary>
        public override void OnApplyTemplate()
        {
            base.OnApplyTemplate();
            _IsTemplateApplied = true;
            // ItemsHost may already have been assigned through its internal setter. A template
            // part is used only when it has not been.
            if ( ItemsHost == null )
                ItemsHost = GetTemplateChild( "ItemsHost" ) as AdvTabularControlPanel;
            ScrollViewer = GetTemplateChild( "ScrollViewer" ) as ScrollViewer;
            // If the template has no part named ScrollViewer, the first ScrollViewer found among
            // the descendants is used instead.
            if ( ScrollViewer == null )
                ScrollViewer = this.GetFirstDescendent<ScrollViewer>( null );
            EnsureColumnsPresenter();
            // A source that started loading before the template was applied enters its visual
            // state here.
            if ( IsDataInitializing )
                VisualStateManager.GoToState( this, "DataInitializing", true );
            UpdateVisualStyle();
        }

        /// <summary>
        /// Updates the active item when keyboard focus moves into a row.
        /// </summary>
        /// <param name="e">The event arguments.</param>
        protected override void OnPreviewGotKeyboardFocus( KeyboardFocusChangedEventArgs e )
        {
            AdvRowControl row = e.OriginalSource as AdvRowControl;
            if ( row == null )
                row = ( ( UIElement ) e.OriginalSource ).GetVisualParent<AdvRowControl>( null, true );
            ActiveItem = row != null ? row.Item : null;
            base.OnPreviewGotKeyboardFocus( e );
        }

        #endregion

        #region IItemsControl Members
        /// <summary>
        /// Determines whether the specified item is its own container.
        /// </summary>
        /// <param name="item">The item.</param>
        protected virtual bool IsItemItsOwnContainerOverride( object item )
        {
            return item is AdvRowControl;
        }
        /// <summary>
        /// Creates a new container for an item.
        /// </summary>
        protected virtual AdvRowControl GetContainerForItemOverride()
        {
            return new AdvRowControl();
        }
        /// <summary>
        /// Clears the container of its item.
        /// </summary>
        /// <param name="container">The container.</param>
        /// <param name="item">The item.</param>
        protected virtual void ClearContainerForItemOverride( AdvRowControl container, object item )
        {
            container.Disconnect( false );
        }
        /// <summary>
        /// Prepares the container for an item.
        /// </summary>
        /// <param name="container">The container.</param>
        /// <param name="item">The item.</param>
        protected virtual void PrepareContainerForItemOverride( AdvRowControl container, object item )
        {
            container.Connect( this, item );
        }
        /// <summary>
        /// Determines whether the specified item is the container.
        /// </summary>
        /// <param name="item">The item.</param>
        public bool IsItemItsOwnContainer( object item )
        {
            bool result = IsItemItsOwnContainerOverride( item );
            if ( result )
            {
                // An item that acts as its own container is detached from this control's logical
                // tree, so the container manager can host it.
                DependencyObject d = item as DependencyObject;
                if ( d != null && LogicalTreeHelper.GetParent( d ) == this )
                    RemoveLogicalChild( d );
            }
            return result;
        }
        /// <summary>
        /// Gets the container used to display the specified item.
        /// </summary>
        /// <param name="item">The item.</param>
        public FrameworkElement GetContainerForItem( object item )
        {
            if ( item is FrameworkElement )
            {
                // It's already an element, remove it from the logical tree.
                RemoveLogicalChild( item );
                AdvTreeNode container = item as AdvTreeNode;
                if ( container != null )
                    return container;
            }
            return GetContainerForItemOverride();
        }
        /// <summary>
        /// Clears the container of its values.
        /// </summary>
        /// <param name="container">The container.</param>
        public void ClearContainer( FrameworkElement container )
        {
            AdvRowControl row = ( AdvRowControl ) container;
            ClearContainerForItemOverride( row, row.Item );
        }
        /// <summary>
        /// Prepares the specified item.
        /// </summary>
        /// <param name="container">The container.</param>
        /// <param name="item">The item.</param>
        public void PrepareContainer( FrameworkElement container, object item )
        {
            PrepareContainerForItemOverride( ( AdvRowControl ) container, item );
        }
        #endregion

        #region Public Methods

        /// <summary>
        /// Retrieves the zero-based position of item within the item collection of an instance of an ItemsHost. 
        /// </summary>
        /// <param name="item">The object for which to get the index.</param>
        /// <returns>The zero-based index position of item within the item collection of an instance of an ItemsHost. A value of -1 indicates that the item is not present in the collection.</returns>
        public virtual int IndexFromItem( object item )
        {
            return ItemContainerManager.IndexFromItem( item );
        }
        /// <summary>
        /// Returns the zero-based position of the specified container within the item collection of an instance of an ItemsHost.
        /// </summary>
        /// <param name="row">The container to return the position of.</param>
        public virtual int IndexFromContainer( AdvRowControl row )
        {
            return ItemContainerManager.IndexFromContainer( row );
        }
        /// <summary>
        /// Gets the container at an appropriate index
        /// </summary>
        /// <param name="index">The item to return the container for.</param>
        /// <param name="create">Should create the container if it doesn't exist already.</param>
        public virtual AdvRowControl ContainerFromIndex( int index, bool create = false )
        {
            return ItemContainerManager.ContainerFromIndex( index, create ) as AdvRowControl;
        }
        /// <summary>
        /// Gets the container at an appropriate index.
        /// </summary>
        /// <param name="item">The item to return the container for.</param>
        /// <param name="create">Should create the container if it doesn't exist already.</param>
        public virtual AdvRowControl ContainerFromItem( object item, bool create = false )
        {
            return ItemContainerManager.ContainerFromItem( item, create ) as AdvRowControl;
        }
        /// <summary>
        /// Brings the item to view.
        /// </summary>
        /// <param name="index">The item position from where to scroll.</param>
        /// <returns>Position on the scrollbar for the item.</returns>
        public double BringIntoView( int index )
        {
            
            AdvTabularControlPanel panel = ItemsHost as AdvTabularControlPanel;
            if ( panel != null )
                return panel.BringIntoView( index );
            return 0;
        }

        /// <summary>
        /// Brings the item to view.
        /// </summary>
        /// <param name="item">The item from where to scroll.</param>
        /// <returns>Position on the scrollbar for the item.</returns>
        public double BringIntoView( object item )
        {
            return BringIntoView( IndexFromItem( item ) );
        }

        /// <summary>
        /// Brings the item to view.
        /// </summary>
        /// <param name="container">The item from where to scroll.</param>
        /// <returns>Position on the scrollbar for the item.</returns>
        public double BringIntoView( AdvRowControl container )
        {
            return BringIntoView( IndexFromContainer( container ) );
        }

        /// <summary>
        /// Brings the column  to view.
        /// </summary>
        /// <param name="column">The item from where to scroll.</param>
        /// <returns>Position on the scrollbar for the item.</returns>
        public double BringIntoView( ColumnDefinition column )
        {

            AdvTabularControlPanel panel = ItemsHost as AdvTabularControlPanel;
            if ( panel != null )
                return panel.BringIntoView( column );
            return 0;
        }

        /// <summary>
        /// Pins an item to the top of the control.
        /// </summary>
        /// <param name="item">The item to pin.</param>
        /// <param name="pin">The pin setting.</param>
        public void PinItem( object item, RowPin pin )
        {
            // The pin is applied only once the panel exists. Before that, the call re-queues
            // itself at ContextIdle, and it keeps re-queuing until ItemsHost is set.
            if ( ItemsHost != null )
            {
                // The container is created if needed, so pinning works for a row that is currently
                // virtualized.
                var container = ItemContainerManager.ContainerFromItem( item, true ) as AdvRowControl;
                if ( container != null )
                    container.Pin = pin;
                return;
            }

            Dispatcher.BeginInvoke( new Action<object, RowPin>( PinItem ), DispatcherPriority.ContextIdle, item, pin );
        }

        /// <summary>
        /// Sorts the control by the specified column.
        /// </summary>
        /// <param name="column">The column used for sorting.</param>
        /// <param name="direction">The sort direction.</param>
        public virtual void SortByColumn( ColumnDefinition column, ListSortDirection direction )
        {
            if ( ColumnDefinitions == null )
                throw new InvalidOperationException( "Cannot sort by column because ColumnDefinitions is null" );

            // Columns marked Unsortable ignore the request and raise no event.
            if ( column.ColumnSort == ColumnSort.Unsortable )
                return;

            // Let event handlers perform the actual sorting
            if ( RaiseSortByColumnRequested( column, column.GetBindingPath(), direction ) )
                return;

            // Update the underlying ColumnSort property
            if ( direction == ListSortDirection.Ascending )
                column.ColumnSort = ColumnSort.Ascending;
            else
                column.ColumnSort = ColumnSort.Descending;
            // This column becomes the primary sort key. Other columns' priority levels are not
            // changed here.
            column.SortPriorityLevel = 1;
        }

        /// <summary>
        /// Clears all selections in the control.
        /// </summary>
        public void ClearSelection()
        {
            ClearSelectionInternal( true, true, true );
        }
        /// <summary>
        /// Selects all columns.
        /// </summary>
        public void SelectAll()
        {
            // ColumnDefinitions must not be null here, because the loop reads it directly. Columns
            // that cannot be selected are skipped, and SelectionChanged is raised only when at
            // least one column actually changed.
            bool changed = false;
            // The flag stops HandleColumnSelected from clearing rows and cells and raising the
            // event once per column.
            _isChangingSelection = true;
            foreach ( ColumnDefinition col in ColumnDefinitions )
            {
                if ( col.IsSelectable && !col.IsSelected )
                {
                    col.IsSelected = true;
                    changed = true;
                }
            }
            _isChangingSelection = false;
            if ( changed )
                OnSelectionChanged();
        }
        #endregion

        internal bool IsDataInitializing
        {
            get { return _isInitializing; }
            private set { _isInitializing = value; }
        }

        #region Protected Methods

        /// <summary>
        /// Updates the visual style.
        /// </summary>
        protected virtual void UpdateVisualStyle()
        { }
        /// <summary>
        /// Checks if a cell can be appended to the current selection.
        /// </summary>
        /// <param name="selectedCell">Cell to check.</param>
        protected virtual bool CanAddtoCurrentSelection( AdvCellControl selectedCell )
        {
            if ( !selectedCell.IsSelectable )
                return false;
            return true;
        }
        /// <summary>
        /// Checks if a row can be appended to the current selection.
        /// </summary>
        /// <param name="selectedRow">Row to check.</param>
        protected virtual bool CanAddtoCurrentSelection( AdvRowControl selectedRow )
        {
            return true;
        }
        /// <summary>
        /// Applies an extended selection by selecting multiple rows.
        /// </summary>
        /// <param name="selectedRow">The selected row.</param>
        protected internal virtual void DoExtendedSelection( AdvRowControl selectedRow )
        {
            // Range-select [previously selected item] -> [current item]
            _isChangingSelection = true;
            int newIndex = IndexFromContainer( selectedRow );
            if ( SelectedItem == null )
                SelectedItem = selectedRow.Item;
            int oldIndex = IndexFromItem( SelectedItem );
            List<object> selectedItems = new List<object>();
            // Rows between the two ends that have no container are read through ItemFromIndex, so
            // rows that are virtualized away still enter SelectedItems. They are marked selected
            // once a container is prepared for them.
            if ( newIndex < oldIndex )
            {
                // Selection is being extended upwards
                selectedItems.Add( selectedRow.Item );
                // Only the rows strictly between the ends are marked here. The two end items get
                // their containers marked when OnExtendedSelectionDone adds them to SelectedItems
                // and the collection handler runs.
                for ( int i = newIndex + 1; i < oldIndex; i++ )
                {
                    AdvRowControl row = ContainerFromIndex( i, false );
                    if ( row != null )
                    {
                        row.IsSelected = true;
                        selectedItems.Add( row.Item );
                    }
                    else
                    {
                        selectedItems.Add( ItemContainerManager.ItemFromIndex( i ) );
                    }
                }
                selectedItems.Add( SelectedItem );
            }
            else if ( newIndex > oldIndex )
            {
                // Selection is being extended downwards
                selectedItems.Add( SelectedItem );
                for ( int i = oldIndex + 1; i < newIndex; i++ )
                {
                    AdvRowControl row = ContainerFromIndex( i, false );
                    if ( row != null )
                    {
                        row.IsSelected = true;
                        selectedItems.Add( row.Item );
                    }
                    else
                    {
                        selectedItems.Add( ItemContainerManager.ItemFromIndex( i ) );
                    }
                }
                selectedItems.Add( selectedRow.Item );
            }
            else
            {
                // Selection is being replaced with new item
                selectedItems.Add( selectedRow.Item );
            }
            // The flag is still set at this point, so the collection handler syncs the containers
            // but does not raise SelectionChanged. OnExtendedSelectionDone raises that event once
            // for the whole range.
            OnExtendedSelectionDone( selectedItems );
            _isChangingSelection = false;
        }
        /// <summary>
        /// Applies an extended selection by selecting multiple cells.
        /// </summary>
        /// <param name="extendTo">The cell that is to be part of the selection.</param>
        protected internal virtual void DoExtendedSelection( AdvCellControl extendTo )
        {
            // Range-select [previously selected item] -> [current item]
            _isChangingSelection = true;
            AdvCellSelectionDataCollection newSelections = new AdvCellSelectionDataCollection();
            AdvCellSelectionDataCollection selection = SelectedCells;
            var currentData = new AdvCellSelectionData( extendTo );
            // The anchor is set while the flag is raised, so OnSelectedCellDataChanged ignores the
            // change and does not touch any container.
            if ( SelectedCell == null )
                SelectedCell = currentData;
            // When nothing was selected before, the loop is skipped and only the clicked cell is
            // selected.
            if ( selection.Count > 0 )
            {
                int oldRow = IndexFromItem( SelectedCell.RowItem );
                int oldCol = SelectedCell.Definition.IndexInParent;
                int newRow = IndexFromContainer( extendTo.ParentRow );
                int newCol = extendTo.CellDefinition.IndexInParent;
                int index = oldRow;
                while ( true )
                {
                    // Containers are created on demand with create set to true, so every row in
                    // the range yields real cells, even rows that are scrolled out of view. A null
                    // container stops the walk early.
                    var row = ContainerFromIndex( index, true );
                    if ( row == null ) break;
                    foreach ( var cell in row.Cells )
                    {
                        int c = cell.IndexInRow;
                        if ( IsInCellRange( c, oldCol, newCol ) && CanAddtoCurrentSelection( cell ) )
                        {
                            cell.IsSelected = true;
                            newSelections.Add( new AdvCellSelectionData( cell ) );
                        }
                    }

                    // The walk runs from the anchor row toward the clicked row in either direction
                    // and stops once it has passed the clicked row. When the two rows are equal,
                    // the else branch leaves after a single pass.
                    if ( oldRow < newRow )
                    {
                        index += 1;
                        if ( index > newRow )
                            break;
                    }
                    else
                    {
                        index -= 1;
                        if ( index < newRow )
                            break;
                    }
                }
            }
            // The clicked cell is always added, even if CanAddtoCurrentSelection rejected it
            // inside the loop. A data entry equal to one already added is skipped by the Contains
            // check in OnExtendedSelectionDone.
            newSelections.Add( currentData );
            OnExtendedSelectionDone( newSelections );
            _isChangingSelection = false;
        }
        /// <summary>
        /// Raises the SelectionChanged event.
        /// </summary>
        protected virtual void OnSelectionChanged()
        {
            RoutedEventArgs args = new RoutedEventArgs( SelectionChangedEvent, this );
            RaiseEvent( args );
        }
        /// <summary>
        /// Raises the ItemsChanged event.
        /// </summary>
        /// <param name="args">The arguments for the event.</param>
        protected virtual void OnItemsChanged( ItemsChangedRoutedEventArgs args )
        {
            RaiseEvent( args );
        }
        /// <summary>
        /// Called when the selected item property changes.
        /// </summary>
        /// <param name="oldSelectedItem">The old selected item.</param>
        /// <param name="newSelectedItem">The new selected item.</param>
        /// <param name="selectedRow">The container for the selected item.</param>
        protected virtual void OnSelectedItemChanged( object oldSelectedItem, object newSelectedItem, AdvRowControl selectedRow )
        { }

        /// <summary>
        /// Called when the selected cell data property changes.
        /// </summary>
        /// <param name="oldSelectedCellData">The old selected cell data.</param>
        /// <param name="newSelectedCellData">The new selected cell data.</param>
        /// <param name="selectedCell">The container for the selected cell data.</param>
        protected virtual void OnSelectedCellChanged( AdvCellSelectionData oldSelectedCellData, AdvCellSelectionData newSelectedCellData, AdvCellControl selectedCell )
        { }

        /// <summary>
        /// Verifies the selection state.
        /// </summary>
        protected virtual void VerifySelection()
        {
            // In Single mode only SelectedItem and SelectedCell are checked. The collections are
            // not pruned.
            if ( SelectionMode != SelectionMode.Single )
            {
                // The reverse loops let RemoveAt run safely while iterating. Each removal also
                // triggers the selection collection handlers.
                for ( int i = SelectedItems.Count - 1; i >= 0; i-- )
                {
                    if ( !Items.Contains( SelectedItems[i] ) )
                    {
                        if ( SelectedItem == SelectedItems[i] )
                            SelectedItem = null;
                        SelectedItems.RemoveAt( i );
                    }
                }
                for ( int i = SelectedCells.Count - 1; i >= 0; i-- )
                {
                    if ( !Items.Contains( SelectedCells[i].RowItem ) )
                    {
                        if ( SelectedCell == SelectedCells[i] )
                            SelectedCell = null;
                        SelectedCells.RemoveAt( i );
                    }
                }
            }
            // This clears a single selection whose item is no longer in Items, for example after a
            // removal or a reset.
            if ( SelectedItem != null && !Items.Contains( SelectedItem ) )
                SelectedItem = null;
            if ( SelectedCell != null && !Items.Contains( SelectedCell.RowItem ) )
                SelectedCell = null;
        }
        #endregion

        #region Private Members

        internal event DependencyPropertyChangedEventHandler ColumnDefinitionsChanged;
        private ItemsCollection _rows;
        private bool _suppressCellVirtualization;
        private bool _isInitializing;
        /// <summary>
        /// Flag indicating if the template was applied. 
        /// </summary>
        protected bool _IsTemplateApplied;
        private bool _isChangingSelection;

        private void HandleHasItemsChanged()
        {
            VisualStateManager.GoToState( this, HasItems ? "HasItems" : "NoItems", false );
        }

        /// <summary>
        /// Prepares the column definition.
        /// </summary>
        /// <param name="oldCollection"></param>
        /// <param name="newCollection"></param>
        protected virtual void PrepareColumnDefinitions( ColumnDefinitionCollection oldCollection, ColumnDefinitionCollection newCollection )
        {
            // The old collection stops inheriting from this control. Its DataContext is cleared in
            // case it was bound here.
            if ( oldCollection != null )
            {
                RemoveLogicalChild( oldCollection );
                oldCollection.ClearValue( DataContextProperty );
            }

            if ( newCollection != null )
            {
                AddLogicalChild( newCollection );
                // DataContext is bound only when the collection has no value of its own, so an
                // explicitly set context wins.
                if ( DependencyExtensions.IsUnsetValue( DataContextProperty, newCollection, true ) )
                    newCollection.Bind( DataContextProperty, this, DataContextProperty, BindingMode.OneWay );
                newCollection.SelectionPolicy = this.SelectionMode;

                // BorderBrush flows to the columns only when this control has a value and the
                // collection has none.
                if ( !DependencyExtensions.IsUnsetValue( BorderBrushProperty, this, true ) && DependencyExtensions.IsUnsetValue( ColumnDefinitionCollection.BorderBrushProperty, newCollection, true ) )
                    newCollection.Bind( ColumnDefinitionCollection.BorderBrushProperty, this, Control.BorderBrushProperty, BindingMode.OneWay );
                // The rows are re-sorted to match the new columns' sort descriptions. A null
                // collection removes all sorting.
                this.Items.RefreshSorts( newCollection.SortDescriptions );
                EnsureColumnsPresenter();
            }
            else
            {
                this.Items.RefreshSorts( null );
            }
        }
        internal bool IsRowVisible( AdvRowControl a )
        {
            // The row's top-left corner is mapped into ScrollViewer coordinates to test whether
            // the row is visible.
            var p = a.TranslatePoint( new Point( 0, 0 ), this.ScrollViewer );
            return this.IsPointWithin( p );
        }
        private void OnVisualStyleChanged( object sender, EventArgs e )
        {
            UpdateVisualStyle();
        }

        internal bool RaiseSortByColumnRequested( ColumnDefinition column, string path, ListSortDirection direction)
        {
            var arg = new SortByColumnRequestedEventArgs( SortByColumnRequestedEvent, column, path, direction, this );
            RaiseEvent( arg );
            // The return value is true when any handler marked the request handled.
            return arg.Handled;
        }
        #endregion

        #region Navigation

        /// <summary>
        /// Gets the row from the current selection.
        /// </summary>
        /// <param name="currentRow"></param>
        /// <param name="direction"></param>
        /// <param name="navigationMode"></param>
        protected internal virtual AdvRowControl GetNextRowForKeyboardNavigation( AdvRowControl currentRow, NavigationDirection direction, KeyboardNavigationMode navigationMode )
        {
            var index = IndexFromContainer( currentRow );
            if ( direction == NavigationDirection.Down )
                index = index + 1;
            else
                index = index - 1;

            // With content scrolling on, this is the logical item count from the ScrollViewer.
            // Otherwise it is Items.Count.
            var totalItems = LogicalExtent;
            if ( index < 0 || index >= totalItems )
            {
                // Boundary Checks
                if ( navigationMode == KeyboardNavigationMode.Cycle || navigationMode == KeyboardNavigationMode.Contained )
                {
                    // Index at the boundary, and needs or cycle or contained mode so go to end
                    if ( direction == NavigationDirection.Down )
                        index = 0; // Go to the first element
                    else
                        index = this.LogicalExtent - 1;
                }
                else if ( navigationMode != KeyboardNavigationMode.Once )
                {
                    // Boundary should move to next control using normal tab order
                    ( ( UIElement ) this.GetVisualRoot() ).MoveFocus( new TraversalRequest( FocusNavigationDirection.Next ) );
                    // Any other mode except Once passes focus to the next element in tab order. A
                    // null return tells the caller that there is no next row in this control.
                    return null;
                }
                else
                {
                    // Stay on the current row
                    return currentRow;
                }
            }

            // The method waits only when the current row is on screen and BringIntoView reports a
            // nonzero scroll position. The ContextIdle wait lets layout realize the target row
            // before its container is fetched.
            if ( IsRowVisible( currentRow ) && BringIntoView( index ) != 0 )
            {

                DispatcherHelper.WaitForPriority( DispatcherPriority.ContextIdle );
            }
            // The container is created if it is missing, so a non-null row is returned even when
            // the row is still virtualized.
            return ContainerFromIndex( index, true );
        }

        internal bool IsCellSelected( AdvCellControl a )
        {
            if ( !CellSelectInternal )
                return false;

            if ( SelectionMode == SelectionMode.Single )
            {
                if ( SelectedCell == null )
                    return false;
                return SelectedCell.IsEqual( a );
            }
            // The collection is read through GetValue and not through SelectedCells. That way a
            // mere check never creates and attaches the collection lazily.
            var cells = ( AdvCellSelectionDataCollection ) GetValue( SelectedCellsProperty );
            return cells != null && cells.Contains( a );
        }

        internal bool IsRowSelected( AdvRowControl a )
        {
            if ( SelectionMode == SelectionMode.Single )
            {
                var selectedItem = this.SelectedItem;
                return selectedItem != null && a.Item == selectedItem;
            }
            // SelectedItems is always an ObservableCollection created by InitializeSelectedItems,
            // so this cast holds. Items are compared by reference.
            var list = ( ObservableCollection<object> ) GetValue( SelectedItemsProperty );
            if ( list != null && list.Count > 0 )
            {
                foreach ( object item in list )
                {
                    if ( a.Item == item )
                        return true;
                }
            }
            return false;
        }
        /// <summary>
        /// Indicates if a cell column index is within a specified range.
        /// </summary>
        /// <param name="index">Index to test</param>
        /// <param name="start">Range starting index.</param>
        /// <param name="end">Range ending index.</param>
        /// <returns></returns>
        private static bool IsInCellRange( int index, int start, int end )
        {
            // Both ends are inclusive and may come in either order. For example, start 3 and end 1
            // accept indexes 1, 2 and 3.
            if ( start < end )
            {
                return index >= start && index <= end;
            }
            return index >= end && index <= start;
        }
        #endregion

        #region Selection Management

        #region Common selection management

        private void ClearSelectionInternal( bool clearRows, bool clearCells, bool clearColumns )
        {
            if ( clearRows )
            {
                this.SelectedItem = null;

                // GetValue is used instead of SelectedItems so that clearing does not create an
                // empty collection. The same applies to the cells below.
                var rows = GetValue( SelectedItemsProperty ) as IList;
                if ( rows != null )
                {
                    rows.Clear();
                }
            }

            if ( clearCells )
            {
                this.SelectedCell = null;

                var cells = GetValue( SelectedCellsProperty ) as IList;
                if ( cells != null )
                {
                    cells.Clear();
                }
            }

            if ( clearColumns )
            {
                foreach ( var column in this.SelectedColumns )
                {
                    column.IsSelected = false;
                }
            }
        }

        #endregion
        
        #region ItemsSource

        /// <summary>
        /// Handles the items source property changing.
        /// </summary>
        /// <param name="oldList">The old list.</param>
        /// <param name="newList">The new list.</param>
        protected virtual void HandleItemsSourceChanged( IEnumerable oldList, IEnumerable newList )
        {
            // The selection is cleared before the new source is loaded, so VerifySelection never
            // has to match old items against the new list.
            this.ClearSelection();

            this.Items.RefreshSource( newList );

            var virtualDataSource = newList as VirtualizingCollection;
            // A source that is still loading puts the control into the DataInitializing visual
            // state. That state is left through DataSource_PropertyChanged once IsInitializing is
            // reported changed.
            if ( virtualDataSource != null && virtualDataSource.IsInitializing )
            {
                virtualDataSource.PropertyChanged += DataSource_PropertyChanged;

                IsDataInitializing = true;
                // Before the template is applied, the state cannot be entered yet. OnApplyTemplate
                // enters it later by checking IsDataInitializing.
                if ( _IsTemplateApplied )
                    VisualStateManager.GoToState( this, "DataInitializing", true );
            }

            // Treat changing data source as a total refresh
            NotifyCollectionChangedEventArgs args = new NotifyCollectionChangedEventArgs( NotifyCollectionChangedAction.Reset );
            HandleItemsCollectionChanged( null, args );

            if ( ColumnDefinitions != null )
            {
                // When no column has a fixed size, the horizontal scroll is refreshed at
                // ContextIdle, after the new rows have had a chance to be measured.
                var hasFixedSize = ColumnDefinitions.Items.Where( c => c.IsSizeFixed ).HasItems();
                if ( !hasFixedSize )
                {
                    var panel = ItemsHost as AdvTabularControlPanel;
                    if ( panel != null )
                        Dispatcher.BeginInvoke( new Action<bool>( panel.RefreshHorizontalScroll ), DispatcherPriority.ContextIdle, true );
                }
            }
        }

        private void DataSource_PropertyChanged( object sender, PropertyChangedEventArgs args )
        {
            // This handler acts only once. It detaches itself on the first IsInitializing
            // notification, whatever value that notification carries.
            if ( args.PropertyName == "IsInitializing" )
            {
                IsDataInitializing = false;
                VirtualizingCollection virtualDataSource = ( VirtualizingCollection ) sender;
                virtualDataSource.PropertyChanged -= DataSource_PropertyChanged;
                VisualStateManager.GoToState( this, "DataInitialized", true );
            }
        }

        private void HandleItemsCollectionChanged( object sender, NotifyCollectionChangedEventArgs e )
        {
            // Only elements added by an internal update are made logical children of the control.
            // Items that come from ItemsSource are left alone.
            if ( Items.IsInternalUpdate && e.Action == NotifyCollectionChangedAction.Add )
            {
                foreach ( var containerity in e.NewItems.OfType<FrameworkElement>() )
                {
                    AddLogicalChild( containerity );
                }
            }
            this.HasItems = this.Items.HasItems;
            // ItemsChanged is posted at Send priority, so it runs before any queued work of lower
            // priority. VerifySelection is posted at ApplicationIdle, so it runs after layout has
            // taken in the change.
            Dispatcher.BeginInvoke( new Action<ItemsChangedRoutedEventArgs>( OnItemsChanged ), DispatcherPriority.Send, new ItemsChangedRoutedEventArgs( ItemsChangedEvent, e, this ) );
            Dispatcher.BeginInvoke( new Action( VerifySelection ), DispatcherPriority.ApplicationIdle );
        }
        
        #endregion

        #region SelectedItem


        /// <summary>
        /// This turns SelectedItems into exactly the given list. It removes only what dropped out
        /// and adds only what is new, so items kept in both lists raise no collection change.
        /// </summary>
        private void OnExtendedSelectionDone( IList selectedItems )
        {
            IList currentSelection = SelectedItems;

            // Remove old selected items
            for ( int i = currentSelection.Count - 1; i >= 0; i-- )
            {
                if ( !selectedItems.Contains( currentSelection[i] ) )
                    currentSelection.RemoveAt( i );
            }

            // Add new selected items
            foreach ( object selectedItem in selectedItems )
            {
                if ( !currentSelection.Contains( selectedItem ) )
                    currentSelection.Add( selectedItem );
            }

            // Handle events
            OnSelectionChanged();
        }
        private void OnExtendedSelectionDone( AdvCellSelectionDataCollection selections )
        {
            // This sets the flag unconditionally and clears it at the end. The caller's flag is
            // not preserved, so after this call the flag is false whatever it was before.
            _isChangingSelection = true;
            AdvCellSelectionDataCollection currentSelection = SelectedCells;

            // Remove old selected items
            for ( int i = currentSelection.Count - 1; i >= 0; i-- )
            {
                if ( !selections.Contains( currentSelection[i] ) )
                    currentSelection.RemoveAt( i );
            }

            // Add new selected items
            foreach ( var selection in selections )
            {
                if ( !currentSelection.Contains( selection ) )
                    currentSelection.Add( selection );
            }

            // Handle events
            OnSelectionChanged();
            _isChangingSelection = false;
        }

        
        private void OnSelectedItemChanged( object oldSelectedItem, object newSelectedItem )
        {
            // The caller's flag is saved so that only the outermost selection change resets it and
            // raises SelectionChanged once. Nested changes made from here leave the raising to
            // that outer call.
            bool originalIsChanging = _isChangingSelection;
            // Setting IsSelected on containers below raises the row Selected and Unselected
            // events. While this flag is set, HandleRowSelected and HandleRowUnselected return
            // early, so they cannot write back into SelectedItem or SelectedItems and start a
            // loop.
            _isChangingSelection = true;

            AdvRowControl newContainer = null;
            if ( oldSelectedItem != null )
            {
                var oldContainer = ItemContainerManager.ContainerFromItem( oldSelectedItem, false ) as AdvRowControl;
                if ( oldContainer != null )
                {
                    oldContainer.IsSelected = false;
                }
            }
            if ( newSelectedItem != null )
            {
                newContainer = ContainerFromItem( newSelectedItem, false );
                if ( newContainer != null && !newContainer.IsSelected )
                {
                    newContainer.IsSelected = true;
                }
            }

            OnSelectedItemChanged( oldSelectedItem, newSelectedItem, newContainer );
            if ( !originalIsChanging )
            {
                _isChangingSelection = false;   
                OnSelectionChanged();
            }
        }

        #endregion
        
        #region SelectedItems

        /// <summary>
        /// The collection is created lazily on first access, and the change handler is attached
        /// exactly once at creation.
        /// </summary>
        private ObservableCollection<object> InitializeSelectedItems()
        {
            ObservableCollection<object> list = ( ObservableCollection<object> ) GetValue( SelectedItemsProperty );
            if ( list == null )
            {
                list = new ObservableCollection<object>();
                list.CollectionChanged += HandleSelectedItemsCollectionChanged;
                SetValue( SelectedItemsPropertyKey, list );
            }

            return list;
        }

        private void HandleSelectedItemsCollectionChanged( object sender, NotifyCollectionChangedEventArgs e )
        {
            // The same reentrancy pattern as OnSelectedItemChanged. SelectionChanged is raised
            // only when this handler is the outermost selection change, so a batch made by
            // OnExtendedSelectionDone raises it once rather than once per added item.
            bool originalIsChanging = _isChangingSelection;
            _isChangingSelection = true;

            if ( e.Action == NotifyCollectionChangedAction.Add )
            {
                foreach ( object item in e.NewItems )
                {
                    AdvRowControl container = ( AdvRowControl ) ItemContainerManager.ContainerFromItem( item, false );
                    if ( container != null )
                        container.IsSelected = true;
                }
            }
            else if ( e.Action == NotifyCollectionChangedAction.Remove )
            {
                foreach ( object item in e.OldItems )
                {
                    AdvRowControl container = ( AdvRowControl ) ItemContainerManager.ContainerFromItem( item, false );
                    if ( container != null )
                        container.IsSelected = false;
                }
            }
            else if ( e.Action == NotifyCollectionChangedAction.Reset )
            {
                IList selectedItems = SelectedItems;

                // Deselect old
                foreach ( AdvRowControl container in ExistingRows )
                {
                    if ( container.IsSelected && !selectedItems.Contains( container.Item ) )
                    {
                        container.IsSelected = false;
                    }
                }

                // Select new
                foreach ( object item in selectedItems )
                {
                    AdvRowControl container = ItemContainerManager.ContainerFromItem( item, false ) as AdvRowControl;
                    if ( container != null && !container.IsSelected )
                        container.IsSelected = true;
                }
            }

            // SelectedItem falls back to the first entry whenever items exist but no primary item
            // is set.
            if ( SelectedItem == null && SelectedItems.Count > 0 )
                SelectedItem = SelectedItems[0];
            if ( !originalIsChanging )
            {
                _isChangingSelection = false;
                OnSelectionChanged();
            }
        }

        #endregion
        
        #region SelectedCellData

        private void OnSelectedCellDataChanged( AdvCellSelectionData oldSelectedCellData, AdvCellSelectionData newSelectedCellData )
        {
            // Any SelectedCell change made while a selection update is already running is ignored
            // here. The code that made it, such as the cell DoExtendedSelection, marks the
            // containers itself. This also keeps HandleCellSelected from resetting SelectedCell
            // when a container is marked.
            if ( _isChangingSelection )
            { 
                return;
            }
            bool originalIsChanging = _isChangingSelection;
            _isChangingSelection = true;
            AdvCellControl newContainer = null;
            if ( oldSelectedCellData != null )
            {
                AdvCellControl oldContainer = GetContainerFromAdvTreeNode( oldSelectedCellData );
                if ( oldContainer != null )
                {
                    oldContainer.IsSelected = false;
                }
            }

            if ( newSelectedCellData != null )
            {
                newContainer = GetContainerFromAdvTreeNode( newSelectedCellData );
                if ( newContainer != null && !newContainer.IsSelected )
                {
                    newContainer.IsSelected = true;
                }
            }

            OnSelectedCellChanged( oldSelectedCellData, newSelectedCellData, newContainer );
            if ( !originalIsChanging )
            {
                _isChangingSelection = false;   
                OnSelectionChanged();
            }
        }

        private AdvCellControl GetContainerFromAdvTreeNode( AdvCellSelectionData node )
        {
            AdvRowControl row = ItemContainerManager.ContainerFromItem( node.RowItem, false ) as AdvRowControl;
            if ( row != null )
                return row.GetCell( node.Definition );
            return null;
        }

        #endregion
        
        #region SelectedCells

        /// <summary>
        /// This is created lazily in the same way as SelectedItems, with the handler attached once.
        /// </summary>
        private AdvCellSelectionDataCollection InitializeSelectedCells()
        {
            AdvCellSelectionDataCollection list = ( AdvCellSelectionDataCollection ) GetValue( SelectedCellsProperty );
            if ( list == null )
            {
                list = new AdvCellSelectionDataCollection();
                list.CollectionChanged += HandleSelectedCellsCollectionChanged;
                SetValue( SelectedCellsPropertyKey, list );
            }

            return list;
        }

        private void HandleSelectedCellsCollectionChanged( object sender, NotifyCollectionChangedEventArgs e )
        {
            // The same reentrancy pattern as the items handler. Setting IsSelected on cells below
            // must not reach HandleCellSelected or HandleCellUnselected, or the SelectedCells
            // collection would be edited while it is being synced.
            bool originalIsChanging = _isChangingSelection;
            _isChangingSelection = true;

            if ( e.Action == NotifyCollectionChangedAction.Add )
            {
                foreach ( AdvCellSelectionData node in e.NewItems )
                {
                    AdvCellControl container = GetContainerFromAdvTreeNode( node );
                    if ( container != null )
                        container.IsSelected = true;
                }
            }
            else if ( e.Action == NotifyCollectionChangedAction.Remove )
            {
                foreach ( AdvCellSelectionData node in e.OldItems )
                {
                    AdvCellControl container = GetContainerFromAdvTreeNode( node );
                    if ( container != null )
                        container.IsSelected = false;
                }
            }
            else if ( e.Action == NotifyCollectionChangedAction.Reset )
            {
                AdvCellSelectionDataCollection selectedNodes = SelectedCells;

                // Deselect old
                foreach ( AdvRowControl row in ExistingRows )
                {
                    foreach ( AdvCellControl cell in row.Cells )
                    {
                        // Contains is given the cell control here, so the collection is expected
                        // to match a cell against its stored data.
                        if ( cell.IsSelected && !selectedNodes.Contains( cell ) )
                        {
                            cell.IsSelected = false;
                        }
                    }
                }

                // Select new
                foreach ( AdvCellSelectionData node in selectedNodes )
                {
                    AdvCellControl container = GetContainerFromAdvTreeNode( node );
                    if ( container != null && !container.IsSelected )
                        container.IsSelected = true;
                }
            }

            // SelectedCell likewise falls back to the first entry whenever cells exist but no
            // primary cell is set.
            if ( SelectedCells.Count > 0 && SelectedCell == null )
                SelectedCell = SelectedCells[0];
            if ( !originalIsChanging )
            {
                _isChangingSelection = false;   
                OnSelectionChanged();
            }
        }

        #endregion

        #endregion

        #region "Property change handlers"

        private void OnSelectionModeChanged( SelectionMode oldSelectionMode, SelectionMode newSelectionMode )
        {
            // Columns follow the same selection policy as rows and cells.
            if ( ColumnDefinitions != null )
                ColumnDefinitions.SelectionPolicy = newSelectionMode;

            // Set selection based on new mode
            if ( newSelectionMode == SelectionMode.Single )
            {
                ClearSelection();
            }
            else
            {
                // Switching to a multi mode moves the current item into SelectedItems.
                // SelectedItem is then cleared on purpose, after the add, so the collection
                // handler's fallback to the first item does not trigger.
                if ( SelectedItem != null )
                {
                    SelectedItems.Add( SelectedItem );
                    SelectedItem = null;
                }
            }
        }
        private void OnColumnDefinitionsChanged( ColumnDefinitionCollection oldValue, ColumnDefinitionCollection newValue )
        {
            // The columns are prepared before ColumnDefinitionsChanged is raised, so listeners see
            // the collection already attached.
            PrepareColumnDefinitions( oldValue, newValue );
            var handler = ColumnDefinitionsChanged;
            if ( handler != null )
                handler( this, new DependencyPropertyChangedEventArgs( ColumnDefinitionsProperty, oldValue, newValue ) );
        }
        #endregion

        #region Selection Support

        // Called when a row is selected.
        private void HandleRowSelected( object sender, RoutedEventArgs e )
        {
            if ( _isChangingSelection )
                return;
            AdvRowControl container = ( AdvRowControl ) e.OriginalSource;
            if ( container.ParentTable != this )
                return;

            // Row, cell and column selections exclude each other. Selecting a row drops every cell
            // and column selection first.
            ClearSelectionInternal( false, true, true );
            // In Multiple mode, SelectedItem is set only when nothing is selected yet, so the
            // first row picked stays the primary item while more rows are added.
            if ( SelectedItem == null || SelectionMode == SelectionMode.Single || SelectionMode == SelectionMode.Extended )
            {
                if ( SelectedItem != container.Item )
                    SelectedItem = container.Item;
            }

            if ( SelectionMode == SelectionMode.Extended )
            {
                // Extended mode treats a plain row selection as a fresh start, leaving only this
                // row in SelectedItems. Ranges are built by DoExtendedSelection instead.
                var list = SelectedItems;
                list.Clear();
                list.Add( container.Item );
            }
            else if ( SelectionMode == SelectionMode.Multiple )
            {
                IList selectedItems = SelectedItems;

                // A row that CanAddtoCurrentSelection rejects replaces the current selection
                // instead of joining it. The base version accepts every row.
                if ( selectedItems.Count > 0 && !CanAddtoCurrentSelection( container ) )
                    selectedItems.Clear();

                selectedItems.Add( container.Item );
            }
        }

        // Called when a row is unselected.
        private void HandleRowUnselected( object sender, RoutedEventArgs e )
        {
            if ( _isChangingSelection )
                return;
            AdvRowControl container = ( AdvRowControl ) e.OriginalSource;
            if ( container.ParentTable != this )
                return;

            if ( SelectionMode == SelectionMode.Single )
            {
                if ( SelectedItem == container.Item )
                {
                    SelectedItem = null;
                }
            }
            else
            {
                IList selectedItems = SelectedItems;
                if ( selectedItems.Contains( container.Item ) )
                {
                    selectedItems.Remove( container.Item );
                    // When the primary item is unselected, the first remaining item takes its
                    // place. If none remain, the primary item becomes null.
                    if ( SelectedItem == container.Item )
                    {
                        if ( selectedItems.Count > 0 )
                            SelectedItem = selectedItems[0];
                        else
                            SelectedItem = null;
                    }
                }
            }
        }

        // Called when cell clicked.
        private void HandleCellSelected( object sender, RoutedEventArgs e )
        {
            if ( _isChangingSelection )
                return;
            AdvCellControl container = ( AdvCellControl ) e.OriginalSource;
            if ( container.ParentRow.ParentTable != this )
                return;

            // Selecting a cell drops row and column selection, so only one kind of selection is
            // active at a time.
            ClearSelectionInternal( true, false, true );
            // Save current state
            var selectedData = new AdvCellSelectionData( container );

            // In Multiple mode, SelectedCell keeps the first cell picked. In Single and Extended
            // modes it follows the latest cell.
            if ( SelectedCell == null || SelectionMode == SelectionMode.Single || SelectionMode == SelectionMode.Extended )
            {
                if ( SelectedCell == null || !SelectedCell.IsEqual( container ) )
                    SelectedCell = selectedData;
            }

            if ( SelectionMode == SelectionMode.Extended )
            {
                var selections = SelectedCells;
                selections.Clear();
                selections.Add( selectedData );
            }
            else if ( SelectionMode == SelectionMode.Multiple )
            {
                AdvCellSelectionDataCollection selections = SelectedCells;

                // A cell that CanAddtoCurrentSelection rejects, such as a cell that cannot be
                // selected, clears the current multi-cell selection before it is added.
                if ( selections.Count > 0 && !CanAddtoCurrentSelection( container ) )
                    selections.Clear();

                selections.Add( selectedData );
            }
        }

        // Called when cell unselected.
        private void HandleCellUnselected( object sender, RoutedEventArgs e )
        {
            if ( _isChangingSelection )
                return;
            AdvCellControl container = ( AdvCellControl ) e.OriginalSource;
            if ( container.ParentRow.ParentTable != this )
                return;

            if ( SelectedCell != null && SelectedCell.IsEqual( container ) )
            {
                SelectedCell = null;
            }

            if ( SelectionMode != SelectionMode.Single )
            {
                AdvCellSelectionDataCollection selectedItems = SelectedCells;
                // Cells are matched with IsEqual against the stored data, not by container
                // reference. A recycled container may hold different data.
                var targetNode = selectedItems.Where( c => c.IsEqual( container ) ).FirstOrDefault();
                if ( targetNode != null )
                    selectedItems.Remove( targetNode );
            }
        }

        // Called when column is selected directly.
        private void HandleColumnSelected( object sender, RoutedEventArgs e )
        {
            if ( _isChangingSelection )
                return;
            // Selecting a column drops row and cell selection but keeps the other selected
            // columns.
            ClearSelectionInternal( true, true, false );
            OnSelectionChanged();
        }

        // Called when column is unselected.
        private void HandleColumnUnselected( object sender, RoutedEventArgs e )
        {
            if ( _isChangingSelection )
                return;
            OnSelectionChanged();
        }

        #endregion
        private void EnsureColumnsPresenter()
        {
            // The columns presenter is looked up once, after both the template and
            // ColumnDefinitions are available. This is called from both places because either one
            // can arrive last.
            if ( ColumnsPresenter == null && ColumnDefinitions != null )
            {
                ColumnsPresenter = GetTemplateChild( "ColumnsPresenter" ) as ColumnsPresenter;
                if ( ColumnsPresenter != null )
                {
                    ColumnsPresenter.Owner = this;
                    BindHorizontalGridLineBrush();
                }
            }
        }
        private void BindHorizontalGridLineBrush()
        {
            // The grid line brush follows the columns only while no value is set on this control.
            if ( DependencyExtensions.IsUnsetValue( HorizontalGridLineBrushProperty, this, true ) && ColumnDefinitions != null )
                this.Bind(HorizontalGridLineBrushProperty, ColumnDefinitions, ColumnDefinitionCollection.GridLineBrushProperty, BindingMode.OneWay );
        }
    }
}
