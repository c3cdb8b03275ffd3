/*
 * Extends the standard WPF tab control with styling properties, a menu that lists the tabs,
 * close-tab command handling and drag-and-drop reordering of tabs. When a style-related property
 * changes on the control, the control makes each generated SuperTabItem container re-run coercion
 * of its matching property. It does the same whenever container generation completes or items
 * change. When the selection changes, the control's content brushes are rebound to the selected
 * tab. Closing runs through the CloseTab command or the tab's ClosedEvent and moves the selection
 * to the next usable tab. A drag starts in BeginTabDrag and takes mouse capture; OnMouseMove
 * tracks the drop target, button-up performs the move, and OnLostMouseCapture clears all drag
 * state.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Data;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Documents;
using System.Reflection;
using System.ComponentModel;

namespace DevComponents.WpfEditors
{
    /// <summary>
    /// Tab control whose containers are SuperTabItem; the private fields below hold the tab-menu
    /// button, a re-entrancy flag for binding sync, and the state of any drag in progress.
    /// </summary>
    [DesignTimeVisible(false)]
    public class SuperTabControl : TabControl
    {
        #region Static Constructor
        static SuperTabControl()
        {
            // Points the default style key at this type, so the theme style keyed by
            // SuperTabControl is applied instead of the base TabControl style.
            DefaultStyleKeyProperty.OverrideMetadata(
                typeof(SuperTabControl),
                new FrameworkPropertyMetadata(typeof(SuperTabControl)));
            // A class handler fires for every instance, so each control hears
            // SuperTabItem.ClosedEvent routed up from tabs inside it; OnSuperTabClosedHandler then
            // filters out tabs that belong to other controls.
            EventManager.RegisterClassHandler(
                typeof(SuperTabControl), SuperTabItem.ClosedEvent, new RoutedEventHandler(OnSuperTabClosedHandler));
        }
        #endregion

        #region Public Properties

        /// <summary>
        /// Gets or sets the background of the SuperTabControl content area.
        /// </summary>
        public Brush ContentBackground
        {
            get
            {
                return (Brush)GetValue(ContentBackgroundProperty);
            }
            set
            {
                // SyncContentBindings clears any binding on this property and, when a selected
                // container exists, binds it to that tab's ContentBackground; a value set here is
                // replaced at that point.
                SetValue(ContentBackgroundProperty, value);
            }
        }

        /// <summary>
        /// Gets or sets the border brush of the SuperTabControl container.
        /// </summary>
        public Brush ContentBorderBrush
        {
            get
            {
                return (Brush)GetValue(ContentBorderBrushProperty);
            }
            set
            {
                SetValue(ContentBorderBrushProperty, value);
            }
        }
    
        /// <summary>
        /// Gets or sets the inner border brush of the SuperTabControl container (Office2007 tabs only).
        /// </summary>
        public Brush ContentInnerBorderBrush
        {
            get
            {
                return (Brush)GetValue(ContentInnerBorderBrushProperty);
            }
            set
            {
                SetValue(ContentInnerBorderBrushProperty, value);
            }
        }

        /// <summary>
        /// Gets or sets the border thickness of the SuperTabControl container.
        /// </summary>
        public Thickness ContentBorderThickness
        {
            get
            {
                return (Thickness)GetValue(ContentBorderThicknessProperty);
            }
            set
            {
                SetValue(ContentBorderThicknessProperty, value);
            }
        }

        /// <summary>
        /// Static property-changed callback that forwards old and new values to the overridable
        /// instance method; the `as` test skips any object that is not a SuperTabControl.
        /// </summary>
        private static void OnCloseButtonVisibilityPropertyChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            SuperTabControl superTabControl = d as SuperTabControl;
            if (superTabControl != null)
                superTabControl.OnCloseButtonVisibilityChanged((eTabCloseButtonVisibility)e.OldValue, (eTabCloseButtonVisibility)e.NewValue);
        }
        /// <summary>
        /// Occurs when close button visibility has changed.
        /// </summary>
        /// <param name="oldValue">Old value.</param>
        /// <param name="newValue">New value.</param>
        protected virtual void OnCloseButtonVisibilityChanged(eTabCloseButtonVisibility oldValue, eTabCloseButtonVisibility newValue)
        {
            // Re-runs coercion of EffectiveCloseButtonVisibility on each generated tab so every
            // tab recomputes its value with the new setting in place.
            CoerceCloseButtonVisibility();
        }

        /// <summary>
        /// Gets or sets whether close buttons are visible when mouse is over a tab. Setting this property duplicates the functionality of EffectiveCloseButtonVisibility
        /// attached property in SuperTabItem class.
        /// </summary>
        public eTabCloseButtonVisibility CloseButtonVisibility
        {
            get { return (eTabCloseButtonVisibility)GetValue(CloseButtonVisibilityProperty); }
            set { SetValue(CloseButtonVisibilityProperty, value); }
        }
        /// <summary>
        /// Walks indexes 0 to Items.Count - 1; ContainerFromIndex gives null for items whose
        /// container has not been generated, and those are skipped, so they only pick up the value
        /// when generation completes and OnGeneratorStatusChanged runs this again.
        /// </summary>
        private void CoerceCloseButtonVisibility()
        {
            for (int i = 0; i < Items.Count; i++)
            {
                SuperTabItem item = ItemContainerGenerator.ContainerFromIndex(i) as SuperTabItem;
                if (item != null)
                {
                    item.CoerceValue(SuperTabItem.EffectiveCloseButtonVisibilityProperty);
                }
            }
        }

        /// <summary>
        /// Gets or sets whether the user can reorder tabs at runtime through the UI. 
        /// </summary>
        public bool ReorderTabsEnabled
        {
            get { return (bool)GetValue(ReorderTabsEnabledProperty); }
            set { SetValue(ReorderTabsEnabledProperty, value); }
        }

        /// <summary>
        /// Gets or sets the layout mode for the tabs.
        /// </summary>
        public eSuperTabControlLayoutType TabLayoutType
        {
            get { return (eSuperTabControlLayoutType)GetValue(TabLayoutTypeProperty); }
            set { SetValue(TabLayoutTypeProperty, value); }
        }
        /// <summary>
        /// Forwards TabLayoutType changes to the instance method, which re-coerces TabLayoutType on
        /// every generated tab.
        /// </summary>
        private static void OnTabLayoutTypePropertyChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            SuperTabControl superTabControl = d as SuperTabControl;
            if (superTabControl != null)
                superTabControl.OnTabLayoutTypeChanged((eSuperTabControlLayoutType)e.OldValue, (eSuperTabControlLayoutType)e.NewValue);
        }

        /// <summary>
        /// Gets or sets the control box visibility.
        /// </summary>
        public Visibility ControlBoxTabMenuVisibility
        {
            get { return (Visibility)GetValue(ControlBoxTabMenuVisibilityProperty); }
            set { SetValue(ControlBoxTabMenuVisibilityProperty, value); }
        }

        /// <summary>
        /// Gets or sets the control box close tab visibility.
        /// </summary>
        public Visibility ControlBoxCloseTabVisibility
        {
            get { return (Visibility)GetValue(ControlBoxCloseTabVisibilityProperty); }
            set { SetValue(ControlBoxCloseTabVisibilityProperty, value); }
        }

        /// <summary>
        /// Gets or sets the content aligned in the left part of the tab header which is part of the tab header displayed only when Dock=Top.
        /// </summary>
        public object TabHeaderLeft
        {
            get { return GetValue(TabHeaderLeftProperty); }
            set { SetValue(TabHeaderLeftProperty, value); }
        }

        /// <summary>
        /// Gets or sets the content aligned in the right part of the tab header which is part of the tab header displayed only when Dock=Top.
        /// </summary>
        public object TabHeaderRight
        {
            get { return GetValue(TabHeaderRightProperty); }
            set { SetValue(TabHeaderRightProperty, value); }
        }

        /// <summary>
        /// Called when tab strip style has changed.
        /// </summary>
        /// <param name="oldValue">Old value.</param>
        /// <param name="newValue">New value.</param>
        protected virtual void OnTabStyleChanged(eTabStyle oldValue, eTabStyle newValue)
        {
            // Items are re-coerced first, then the control-box button style is switched to the
            // resource key that matches the new tab style.
            CoerceTabStripStyle();
            UpdateControlButtonStyle();
        }
        /// <summary>
        /// Static callback for TabStyle; as with the other callbacks, it only fires on an actual
        /// change, not for the default value.
        /// </summary>
        private static void OnTabStylePropertyChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            SuperTabControl superTabControl = d as SuperTabControl;
            if (superTabControl != null)
                superTabControl.OnTabStyleChanged((eTabStyle)e.OldValue, (eTabStyle)e.NewValue);
        }
        private void OnTabLayoutTypeChanged(eSuperTabControlLayoutType oldValue, eSuperTabControlLayoutType newValue)
        {
            CoerceTabLayoutType();
        }
        /// <summary>
        /// Same pattern as CoerceCloseButtonVisibility: only containers that already exist are
        /// refreshed.
        /// </summary>
        private void CoerceTabLayoutType()
        {
            for (int i = 0; i < Items.Count; i++)
            {
                SuperTabItem item = ItemContainerGenerator.ContainerFromIndex(i) as SuperTabItem;
                if (item != null)
                {
                    item.CoerceValue(SuperTabItem.TabLayoutTypeProperty);
                }
            }
        }

        /// <summary>
        /// Chooses between two ComponentResourceKeys: the two tab styles tested below share the
        /// first key, and every other eTabStyle value falls to the second.
        /// </summary>
        private void UpdateControlButtonStyle()
        {
            eTabStyle tabStyle = TabStyle;
            ComponentResourceKey key = null;
            if (tabStyle == eTabStyle.Office2007 || tabStyle == eTabStyle.OneNote2007)
                key = new ComponentResourceKey(typeof(SuperTabControl), "OneNote2007Button");
            else
                key = new ComponentResourceKey(typeof(SuperTabControl), "VS2008Button");
            // SetResourceReference stores a dynamic resource reference, so ControlButtonStyle
            // follows later changes to the resource; a direct assignment to ControlButtonStyle
            // replaces the reference until the next TabStyle change sets it again.
            SetResourceReference(ControlButtonStyleProperty, key);
        }

        /// <summary>
        /// Refreshes TabStripStyle on generated tabs only; tabs created later are covered by
        /// OnGeneratorStatusChanged.
        /// </summary>
        private void CoerceTabStripStyle()
        {
            for (int i = 0; i < Items.Count; i++)
            {
                SuperTabItem item = ItemContainerGenerator.ContainerFromIndex(i) as SuperTabItem;
                if (item != null)
                {
                    item.CoerceValue(SuperTabItem.TabStripStyleProperty);
                }
            }
        }

        /// <summary>
        /// Gets or sets the tab strip style.
        /// </summary>
        public eTabStyle TabStyle
        {
            get { return (eTabStyle)GetValue(TabStyleProperty); }
            set { SetValue(TabStyleProperty, value); }
        }

        /// <summary>
        /// Gets the style of the buttons displayed in the control-box.
        /// </summary>
        public Style ControlButtonStyle
        {
            get { return (Style)GetValue(ControlButtonStyleProperty); }
            set { SetValue(ControlButtonStyleProperty, value); }
        }
        #endregion
        
        #region Dependency properties

        /// <summary>
        /// Content brush properties default to null; while a tab is selected they are normally
        /// driven by bindings from SyncContentBindings.
        /// </summary>
        public static readonly DependencyProperty ContentBackgroundProperty =
            DependencyProperty.Register(
                nameof(ContentBackground),
                typeof(Brush),
                typeof(SuperTabControl),
                new UIPropertyMetadata(null));

        public static readonly DependencyProperty ContentBorderBrushProperty =
            DependencyProperty.Register(
                nameof(ContentBorderBrush),
                typeof(Brush),
                typeof(SuperTabControl),
                new UIPropertyMetadata(null));

        public static readonly DependencyProperty ContentInnerBorderBrushProperty =
            DependencyProperty.Register(
                nameof(ContentInnerBorderBrush),
                typeof(Brush),
                typeof(SuperTabControl),
                new UIPropertyMetadata(null));

        /// <summary>
        /// Defaults to a zero Thickness, meaning no border until a style or caller sets one.
        /// </summary>
        public static readonly DependencyProperty ContentBorderThicknessProperty =
            DependencyProperty.Register(
                nameof(ContentBorderThickness),
                typeof(Thickness),
                typeof(SuperTabControl),
                new UIPropertyMetadata(new Thickness()));
        
        /// <summary>
        /// Defaults to Hidden; its change callback pushes the new value out to every generated tab
        /// through coercion.
        /// </summary>
        public static readonly DependencyProperty CloseButtonVisibilityProperty =
            DependencyProperty.Register(
                nameof(CloseButtonVisibility),
                typeof(eTabCloseButtonVisibility),
                typeof(SuperTabControl),
                new UIPropertyMetadata(eTabCloseButtonVisibility.Hidden, OnCloseButtonVisibilityPropertyChanged));

        /// <summary>
        /// Defaults to true; BeginTabDrag refuses to start a drag while this is false.
        /// </summary>
        public static readonly DependencyProperty ReorderTabsEnabledProperty =
            DependencyProperty.Register(
                nameof(ReorderTabsEnabled),
                typeof(bool),
                typeof(SuperTabControl),
                new UIPropertyMetadata(true));

        public static readonly DependencyProperty TabLayoutTypeProperty =
            DependencyProperty.Register(
                nameof(TabLayoutType),
                typeof(eSuperTabControlLayoutType),
                typeof(SuperTabControl),
                new UIPropertyMetadata(eSuperTabControlLayoutType.SingleLine, OnTabLayoutTypePropertyChanged));

        public static readonly DependencyProperty ControlBoxTabMenuVisibilityProperty =
            DependencyProperty.Register(
                nameof(ControlBoxTabMenuVisibility),
                typeof(Visibility),
                typeof(SuperTabControl),
                new UIPropertyMetadata(Visibility.Collapsed));

        public static readonly DependencyProperty ControlBoxCloseTabVisibilityProperty =
            DependencyProperty.Register(
                nameof(ControlBoxCloseTabVisibility),
                typeof(Visibility),
                typeof(SuperTabControl),
                new UIPropertyMetadata(Visibility.Collapsed));

        public static readonly DependencyProperty TabHeaderLeftProperty =
            DependencyProperty.Register(
                nameof(TabHeaderLeft),
                typeof(object),
                typeof(SuperTabControl),
                new UIPropertyMetadata(null));

        public static readonly DependencyProperty TabHeaderRightProperty =
            DependencyProperty.Register(
                nameof(TabHeaderRight),
                typeof(object),
                typeof(SuperTabControl),
                new UIPropertyMetadata());
 
        /// <summary>
        /// The default is set in metadata, and the change callback does not fire for a default, so
        /// the constructor calls UpdateControlButtonStyle itself to pick the matching button style.
        /// </summary>
        public static readonly DependencyProperty TabStyleProperty =
            DependencyProperty.Register(
                nameof(TabStyle),
                typeof(eTabStyle),
                typeof(SuperTabControl),
                new UIPropertyMetadata(eTabStyle.Office2007, OnTabStylePropertyChanged));

        /// <summary>
        /// No default is given, so the value is null until the constructor attaches a resource
        /// reference.
        /// </summary>
        public static readonly DependencyProperty ControlButtonStyleProperty =
            DependencyProperty.Register(
                nameof(ControlButtonStyle),
                typeof(Style),
                typeof(SuperTabControl),
                new UIPropertyMetadata());
        #endregion

        #region Private implementation

        /// <summary>
        /// Template part named ButtonTabMenu; it is held so its handlers can be removed when the
        /// template is applied again.
        /// </summary>
        private Button _tabMenuButton = null;
        /// <summary>
        /// Set while SyncContentBindings runs; a nested call returns at once instead of rebinding.
        /// </summary>
        private bool _isSyncingContentBindings = false;
        /// <summary>
        /// Present only while the pointer is over a tab other than the dragged one; its target tab
        /// and IsBefore flag decide the drop position.
        /// </summary>
        private TabDropIndicatorAdorner _dropIndicatorAdorner = null; // drop indicator adorner
        /// <summary>
        /// True from a successful BeginTabDrag until OnLostMouseCapture; mouse move, button-up and
        /// Escape handling all check it.
        /// </summary>
        private bool _isDragging;
        private SuperTabItem _draggingItem = null; // the tab that is currently being dragged

        private TabDragAdorner _dragAdorner = null;// dragged cursor adorner
        #endregion

        #region Constructor

        public SuperTabControl()
        {
            // Attaches the button-style resource reference for the default TabStyle, because no
            // property-changed callback runs for a default value.
            UpdateControlButtonStyle();
        }

        /// <summary>
        /// Unhooks the previous menu button before looking up the new template part, so a
        /// re-templated control leaves no handlers on the old button and never subscribes twice; a
        /// template without the part simply leaves the menu off.
        /// </summary>
        public override void OnApplyTemplate()
        {
            if (_tabMenuButton != null)
            {
                _tabMenuButton.PreviewMouseLeftButtonDown -= TabMenuButtonPreviewMouseLeftButtonDown;
                _tabMenuButton.PreviewMouseRightButtonUp -= TabMenuButtonPreviewMouseRightButtonUp;
            }
            _tabMenuButton = GetTemplateChild("ButtonTabMenu") as Button;
            if (_tabMenuButton != null)
            {
                _tabMenuButton.PreviewMouseLeftButtonDown += TabMenuButtonPreviewMouseLeftButtonDown;
                _tabMenuButton.PreviewMouseRightButtonUp += TabMenuButtonPreviewMouseRightButtonUp;
            }
            base.OnApplyTemplate();
        }

        /// <summary>
        /// Marks the right-button release on the menu button handled, so it goes no further along
        /// its route; the menu is only opened by the left-button handler.
        /// </summary>
        private void TabMenuButtonPreviewMouseRightButtonUp(object sender, MouseButtonEventArgs e)
        {
            e.Handled = true;
        }

        /// <summary>
        /// Rebuilds the button's ContextMenu from scratch on each press: it detaches Click from the
        /// old entries, clears them, then adds one entry per generated tab that is Visible, and
        /// returns early when the button has no ContextMenu.
        /// </summary>
        private void TabMenuButtonPreviewMouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            ContextMenu menu = _tabMenuButton.ContextMenu;
            if (menu == null) return;

            if (menu != null)
            {
                foreach (MenuItem item in menu.Items)
                {
                    item.Click -= TabMenuItemClick;
                }
                menu.Items.Clear();

                for (int i = 0; i < Items.Count; i++)
                {
                    SuperTabItem tab = ItemContainerGenerator.ContainerFromIndex(i) as SuperTabItem;
                    if (tab != null && tab.Visibility == Visibility.Visible)
                    {
                        MenuItem menuItem = new MenuItem();
                        // String headers are shown as they are; any other header, such as a UI
                        // element, uses the tab's HeaderText instead.
                        if (tab.Header is string)
                            menuItem.Header = tab.Header;
                        else
                            menuItem.Header = tab.HeaderText;
                        menuItem.IsChecked = tab.IsSelected;
                        menuItem.Click += TabMenuItemClick;
                        // The Tag stores the index in Items, not the position in the menu, so
                        // skipped hidden tabs don't shift the selection. Example: with tab 1
                        // collapsed, the menu shows two entries tagged 0 and 2, and picking the
                        // second selects index 2.
                        menuItem.Tag = i;
                        menu.Items.Add(menuItem);
                    }
                }
                // Marking the press handled stops the button from processing it as an ordinary
                // click; the menu is then opened directly below the button.
                e.Handled = true;
                menu.PlacementTarget = _tabMenuButton;
                menu.Placement = PlacementMode.Bottom;
                menu.IsOpen = true;
            }
        }
        /// <summary>
        /// Reads the item index saved in the Tag by the menu builder and selects that tab; a
        /// negative index is ignored.
        /// </summary>
        private void TabMenuItemClick(object sender, RoutedEventArgs e)
        {
            ContextMenu menu = _tabMenuButton.ContextMenu;
            if (menu == null) return;
            MenuItem item = sender as MenuItem;
            int index = (int)item.Tag;
            if (index >= 0)
                this.SelectedIndex = index;
        }

        protected override void OnSelectionChanged(SelectionChangedEventArgs e)
        {
            base.OnSelectionChanged(e);
            // Runs after the base class has updated SelectedIndex, so the bindings follow the
            // newly selected tab.
            SyncContentBindings();
        }
        private void SyncContentBindings()
        {
            if (_isSyncingContentBindings)
                return;
            // The finally block resets the flag on every path, including the early return for a
            // generator that has not started and any exception thrown by the binding calls.
            try
            {
                _isSyncingContentBindings = true;

                SuperTabItem tab = null;
                if (SelectedIndex >= 0)
                {
                    // Before generation starts there is no container to bind to, so the sync is
                    // deferred until OnGeneratorStatusChangedForSync sees the containers
                    // generated.
                    if (ItemContainerGenerator.Status == GeneratorStatus.NotStarted)
                    {
                        // if generator is not started then we will sync the background color after we get in sync with containers
                        ItemContainerGenerator.StatusChanged += OnGeneratorStatusChangedForSync;
                        return;
                    }
                    // May still be null if the selected index has no generated container; in that
                    // case the bindings are only cleared.
                    tab = ItemContainerGenerator.ContainerFromIndex(SelectedIndex) as SuperTabItem;
                }

                // Clear binding first
                BindingOperations.ClearBinding(this, ContentBackgroundProperty);
                // Clearing happens whether or not a tab is found, so with no selection
                // (SelectedIndex -1) the brushes fall back to style or default values instead of
                // staying bound to the previously selected tab.
                BindingOperations.ClearBinding(this, ContentBorderBrushProperty);
                BindingOperations.ClearBinding(this, ContentInnerBorderBrushProperty);

                if (tab != null)
                {
                    // Set new bindings
                    Binding b = new Binding(nameof(SuperTabItem.ContentBackground));
                    // Each binding uses the tab itself as its source, so later brush changes on
                    // the selected tab flow straight to the control's content area.
                    b.Source = tab;
                    SetBinding(ContentBackgroundProperty, b);
                    
                    b = new Binding(nameof(SuperTabItem.ContentBorderBrush));
                    b.Source = tab;
                    SetBinding(ContentBorderBrushProperty, b);
                    
                    b = new Binding(nameof(SuperTabItem.ContentInnerBorderBrush));
                    b.Source = tab;
                    SetBinding(ContentInnerBorderBrushProperty, b);
                }
            }
            finally
            {
                _isSyncingContentBindings = false;
            }
        }
        /// <summary>
        /// Ignores intermediate statuses and keeps waiting; once containers are generated it
        /// unsubscribes first, then runs the deferred sync.
        /// </summary>
        private void OnGeneratorStatusChangedForSync(object sender, EventArgs e)
        {
            if (ItemContainerGenerator.Status == GeneratorStatus.ContainersGenerated)
            {
                ItemContainerGenerator.StatusChanged -= OnGeneratorStatusChangedForSync;
                SyncContentBindings();
            }
        }

        /// <summary>
        /// Items that are already SuperTabItem are used directly as containers; every other item,
        /// data object or otherwise, gets a new SuperTabItem wrapper from
        /// GetContainerForItemOverride.
        /// </summary>
        protected override bool IsItemItsOwnContainerOverride(object item)
        {
            return item is SuperTabItem;
        }

        protected override DependencyObject GetContainerForItemOverride()
        {
            return new SuperTabItem();
        }

        protected override void OnInitialized(EventArgs e)
        {
            // The close command binding is per instance and added before base.OnInitialized raises
            // Initialized, so the command works from the start and generator status changes are
            // tracked for the control's whole life.
            CommandBindings.Add(new CommandBinding(SuperTabItem.CloseTab, CloseTabExecuted, CloseTabCanExecute));
            ItemContainerGenerator.StatusChanged += OnGeneratorStatusChanged;
            base.OnInitialized(e);
        }

        protected override void OnItemsChanged(NotifyCollectionChangedEventArgs e)
        {
            // Tabs are refreshed right away only when containers already exist; otherwise
            // OnGeneratorStatusChanged does it once generation finishes. This runs before
            // base.OnItemsChanged processes the change.
            if (Items.Count > 0)
            {
                // If styles are not applied this will fail...
                if (ItemContainerGenerator.Status == GeneratorStatus.ContainersGenerated)
                {
                    CoerceTabStripStyle();
                    CoerceCloseButtonVisibility();
                    CoerceTabLayoutType();
                }
            }
            base.OnItemsChanged(e);
        }
        /// <summary>
        /// Fires on each generator status change; only the ContainersGenerated status pushes style,
        /// close-button visibility and layout type to every generated tab.
        /// </summary>
        private void OnGeneratorStatusChanged(object sender, EventArgs e)
        {
            if (ItemContainerGenerator.Status == GeneratorStatus.ContainersGenerated)
            {
                CoerceTabStripStyle();
                CoerceCloseButtonVisibility();
                CoerceTabLayoutType();
            }
        }

        /// <summary>
        /// Checks three cases in order: the command source is a tab; the original source is a
        /// TabCloseButton inside a tab's template; or the command targets the control itself, which
        /// closes the selected tab. The command is marked handled even when no case matched.
        /// </summary>
        private void CloseTabExecuted(object sender, ExecutedRoutedEventArgs e)
        {
            if (e.Source is SuperTabItem)
            {
                SuperTabItem item = e.Source as SuperTabItem;
                item.Close();
            }
            else if (e.OriginalSource is TabCloseButton)
            {
                TabCloseButton button = (TabCloseButton)e.OriginalSource;
                if (button.TemplatedParent is SuperTabItem)
                {
                    ((SuperTabItem)button.TemplatedParent).Close();
                }
            }
            else if (e.Source == this)
            {
                // CloseTabCanExecute enables this case only when SelectedIndex >= 0.
                SuperTabItem item = ItemContainerGenerator.ContainerFromIndex(SelectedIndex) as SuperTabItem;
                if (item != null)
                    item.Close();
            }
            e.Handled = true;
        }
        /// <summary>
        /// Enables the command for any SuperTabItem source, and for the control itself only while a
        /// tab is selected; anything else is disabled. Handled with ContinueRouting false keeps
        /// ancestors from overriding the answer.
        /// </summary>
        private void CloseTabCanExecute(object sender, CanExecuteRoutedEventArgs e)
        {
            SuperTabItem item = e.Source as SuperTabItem;
            if (item != null)
            {
                e.CanExecute = true;
            }
            else if (e.Source == this)
            {
                e.CanExecute = SelectedIndex >= 0;
            }
            else
            {
                e.CanExecute = false;
            }
            e.Handled = true;
            e.ContinueRouting = false;
        }
        /// <summary>
        /// Circular search that steps by direction from startIndex, wrapping past either end and
        /// testing at most Items.Count positions; it returns the first generated tab that is
        /// enabled and Visible, or null when there is none or direction is 0. Example: with 4
        /// items, start 3 and direction 1, it checks 0, 1, 2, then 3.
        /// </summary>
        private TabItem FindNextTab(int startIndex, int direction)
        {
            if (direction != 0)
            {
                int index = startIndex;
                for (int i = 0; i < Items.Count; i++)
                {
                    index += direction;
                    if (index >= Items.Count)
                    {
                        index = 0;
                    }
                    else if (index < 0)
                    {
                        index = (Items.Count - 1);
                    }

                    TabItem tab = ItemContainerGenerator.ContainerFromIndex(index) as TabItem;
                    if (tab != null && tab.IsEnabled && tab.Visibility == Visibility.Visible)
                    {
                        return tab;
                    }
                }
            }
            return null;
        }

        /// <summary>
        /// Closed events routed up from SuperTabItems that this control did not generate
        /// (IndexFromContainer &lt; 0), such as tabs of a nested tab control, are ignored; a source
        /// that is not a SuperTabItem passes null on, which OnSuperTabClosed ignores.
        /// </summary>
        private static void OnSuperTabClosedHandler(object sender, RoutedEventArgs e)
        {
            SuperTabControl control = sender as SuperTabControl;
            SuperTabItem item = e.Source as SuperTabItem;
            if (item != null && control.ItemContainerGenerator.IndexFromContainer(item) < 0)
                return;
            control.OnSuperTabClosed(item);
        }
        /// <summary>
        /// Called by SuperTabItem when it is closed
        /// </summary>
        /// <param name="item">Item being closed.</param>
        public void OnSuperTabClosed(SuperTabItem item)
        {
            // Only closing the selected tab moves the selection. The search starts at
            // SelectedIndex, so with three tabs and tab 1 closing, it checks 2, then 0, then 1.
            if (item == null || !item.IsSelected)
                return;
            TabItem next = FindNextTab(SelectedIndex, 1);
            // Sets SelectedItem to the data item behind the container, which works both for bound
            // ItemsSource data and for tabs added directly; null clears the selection when no
            // usable tab is found.
            SelectedItem = next != null ? ItemContainerGenerator.ItemFromContainer(next) : null;
        }
        #endregion

        #region TabItemsControl implementation - Drag and Drop

        protected override void OnMouseLeftButtonUp(MouseButtonEventArgs e)
        {
            // reorder tabs
            if (_isDragging)
            {
                // A drop only happens if a drop indicator exists, meaning the pointer was last
                // over another tab; the target index comes from the indicator's tab, adjusted for
                // the removal of the source and for before/after placement.
                if (_dropIndicatorAdorner != null)
                {
                    SuperTabItem transferredItem = _draggingItem;
                    ItemCollection itemsCollection = Items;
                    int destInd = 0;
                    if (ItemsSource != null)
                    {
                        // dragging sequence contains items from ItemsSource that in the Items property exist as containers
                        destInd =
                            ItemContainerGenerator.IndexFromContainer(_dropIndicatorAdorner.SuperTabItem);
                        int srcInd = ItemContainerGenerator.IndexFromContainer(transferredItem);

                        // Removing the source shifts later items left, hence the decrement.
                        // Example with A B C D: dragging A (0) before C (2) gives 1, so removing A
                        // leaves B C D and inserting at 1 gives B A C D; with IsBefore false it is
                        // 2, giving B C A D.
                        if (srcInd < destInd && destInd > 0)
                        {
                            destInd--;
                        }
                        if (!_dropIndicatorAdorner.IsBefore)
                        {
                            destInd++;
                        }

                        if (ItemsSource is IList)
                        {
                            System.Collections.IList list = (System.Collections.IList)ItemsSource;
                            // Reflection looks for a public method named Move, as on
                            // ObservableCollection<T>, so the source gets a single move instead of
                            // a remove and an insert; it is called as Move(old, new) with the
                            // index after removal, the same rule the fallback below uses.
                            MethodInfo moveMethod = list.GetType().GetMethod("Move");
                            if (moveMethod != null)
                            {
                                moveMethod.Invoke(list, new object[] { srcInd, destInd });
                            }
                            else
                            {
                                object val = list[srcInd]; //first delete item from source
                                list.RemoveAt(srcInd);
                                //now insert to itemlist or append if at end
                                if (destInd >= list.Count)
                                    list.Add(val);
                                else
                                    list.Insert(destInd, val);
                            }
                        }
                        else
                        {
                            //can't remove item
                            throw new InvalidOperationException("Tab re-ordering not supported on this ItemSource type");
                        }
                    }
                    else
                    {
                        // Without ItemsSource the tabs live in Items directly, so the same index
                        // adjustment is applied and the tab itself is removed and reinserted, or
                        // appended when the index is past the end.
                        destInd = itemsCollection.IndexOf(_dropIndicatorAdorner.SuperTabItem);

                        if (itemsCollection.IndexOf(transferredItem) < destInd && destInd > 0)
                        {
                            destInd--;
                        }

                        if (!_dropIndicatorAdorner.IsBefore)
                        {
                            destInd++;
                        }

                        itemsCollection.Remove(transferredItem);

                        if (destInd >= itemsCollection.Count)
                        {
                            itemsCollection.Add(transferredItem);
                        }
                        else
                        {
                            itemsCollection.Insert(destInd, transferredItem);
                        }
                    }
                    // The moved tab sits at destInd after either path, so it becomes the selected
                    // tab; ReleaseMouseCapture then leads to OnLostMouseCapture, which clears the
                    // drag state.
                    SelectedIndex = destInd;
                }

                // this should stop the drag sequence
                ReleaseMouseCapture();
            }
            // The base handler runs whether or not a drop took place.
            base.OnMouseLeftButtonUp(e);
        }

        protected override void OnMouseMove(MouseEventArgs e)
        {
            // Only runs during a drag that created its drag adorner; the adorner follows the
            // pointer in this control's coordinates.
            if (_isDragging && _dragAdorner != null)
            {
                // update the position of the TabDragAdorner
                Point pt = e.GetPosition(this);
                pt.Y -= 12; // shift the tab somewhat so that it is above the cursor
                _dragAdorner.UpdatePosition(pt);

                if (_draggingItem != null)
                {
                    // if the mouse is over the currently dragging tab then do nothing
                    SuperTabItem mouseTab = GetTabItemAtMouse(e);
                    // Over the dragged tab itself, or over no tab, there is no valid drop target,
                    // so any indicator is removed.
                    if (mouseTab == null || mouseTab == _draggingItem)
                    {
                        RemoveDropIndicator();
                    }
                    else
                    {
                        // determine if mouse is on the left or right half of the tab
                        Rect tabHalf = new Rect(mouseTab.RenderSize);
                        pt = e.GetPosition(mouseTab);
                        bool isLeft = true;
                        
                        // Dock = Top or Bottom
                        if (TabStripPlacement == Dock.Top || TabStripPlacement == Dock.Bottom)
                        {
                            if (pt.X >= tabHalf.Width / 2)
                            {
                                isLeft = false;
                            }
                        }

                        if (TabStripPlacement == Dock.Left || TabStripPlacement == Dock.Right)
                        {
                            if (pt.Y >= tabHalf.Height / 2)
                            {
                                isLeft = false;
                            }
                        }

                        UpdateDropIndicator(mouseTab, isLeft);
                    }
                }
            }
            base.OnMouseMove(e);
        }

        /// <summary>
        /// Escape only releases capture; OnLostMouseCapture then clears the drag without
        /// reordering, because the move only happens on button-up.
        /// </summary>
        protected override void OnKeyDown(KeyEventArgs e)
        {
            // allow user to escape and cancel tab drag
            if (_isDragging &&
                e.Key == Key.Escape)
            {
                ReleaseMouseCapture();
            }
            base.OnKeyDown(e);
        }

        /// <summary>
        /// Removes the indicator from whatever adorner layer holds it, then clears the field even
        /// if it was in no layer, which also cancels any pending drop.
        /// </summary>
        private void RemoveDropIndicator()
        {
            // remove the drop target adorner
            if (_dropIndicatorAdorner != null)
            {
                AdornerLayer aLayer = _dropIndicatorAdorner.Parent as AdornerLayer;
                if (aLayer != null)
                {
                    aLayer.Remove(_dropIndicatorAdorner);
                }
                _dropIndicatorAdorner = null;
            }
        }

        /// <summary>
        /// When the pointer stays on the same tab only the before/after flag is updated; moving to
        /// a different tab replaces the adorner. The new adorner is kept even if no adorner layer
        /// is found, so a drop still works without anything being drawn.
        /// </summary>
        private void UpdateDropIndicator(SuperTabItem item, bool isBefore)
        {
            // only update the adorner when position has changed
            if (_dropIndicatorAdorner != null &&
                _dropIndicatorAdorner.SuperTabItem == item)
            {
                _dropIndicatorAdorner.IsBefore = isBefore;
                return;
            }

            // remove old adorner
            RemoveDropIndicator();

            // add new adorner
            _dropIndicatorAdorner = new TabDropIndicatorAdorner(item);
            _dropIndicatorAdorner.IsBefore = isBefore;
            AdornerLayer aLayer = AdornerLayer.GetAdornerLayer(item);
            if (aLayer != null)
            {
                aLayer.Add(_dropIndicatorAdorner);
            }
        }

        /// <summary>
        /// Tests each generated tab in index order against its own render bounds, in that tab's
        /// coordinate space, and returns the first hit; a pointer in a gap between tabs yields
        /// null.
        /// </summary>
        private SuperTabItem GetTabItemAtMouse(MouseEventArgs e)
        {
            ItemCollection itemsCollection = Items;
            for (int index = 0; index < itemsCollection.Count; ++index)
            {
                SuperTabItem tabItem = ItemContainerGenerator.ContainerFromIndex(index) as SuperTabItem;
                if (tabItem != null)
                {
                    Point pt = e.GetPosition(tabItem);
                    Rect bounds = new Rect(tabItem.RenderSize);
                    if (bounds.Contains(pt))
                    {
                        return tabItem;
                    }
                }
            }

            return null;
        }

        /// <summary>
        /// Read-only view of the drag flag, hidden from property browsers.
        /// </summary>
        [Browsable(false)]
        public bool IsTabDragging
        {
            get { return _isDragging; }
        }
        /// <summary>
        /// Returns false when reordering is disabled, and true without changing anything when a
        /// drag is already running, so the first dragged tab is kept. Otherwise it needs both an
        /// adorner layer and mouse capture, and resets the flag if either is missing.
        /// </summary>
        internal bool BeginTabDrag(SuperTabItem item)
        {
            if (!ReorderTabsEnabled)
                return false;
            if (_isDragging)
                return _isDragging;

            _isDragging = true;

            // create our adorners
            AdornerLayer aLayer = AdornerLayer.GetAdornerLayer(this);
            if (aLayer == null ||
                !CaptureMouse())
            {
                _isDragging = false; // dont initiate if we cannot get an adorner layer or mouse capture
                return false;
            }

            // The drag adorner is added to the control's own adorner layer, so OnMouseMove can
            // position it in this control's coordinates.
            _dragAdorner = new TabDragAdorner(this, item);
            aLayer.Add(_dragAdorner);

            // remember the tab being dragged
            _draggingItem = item;
            return true;
        }
        /// <summary>
        /// Single cleanup point for every way a drag ends: a drop, Escape, or another element
        /// taking capture. It also runs when capture is lost outside a drag, when the fields are
        /// already cleared.
        /// </summary>
        protected override void OnLostMouseCapture(MouseEventArgs e)
        {
            // remove the drag adorner from the adorner layer
            if (_dragAdorner != null)
            {
                AdornerLayer aLayer = _dragAdorner.Parent as AdornerLayer;
                aLayer.Remove(_dragAdorner);
                _dragAdorner = null;
            }

            RemoveDropIndicator(); // remove the drop adorner if present

            _draggingItem = null;
            _isDragging = false;
            _dragAdorner = null; // important to set the adorner to null AFTER you cleared all references to it first!

            base.OnLostMouseCapture(e);
        }
        #endregion
    }
}
