/*
 * Renders one row of a property grid as a headered items control whose child rows are
 * sub-properties, each generated as another PropertyGridItem that inherits the parent grid and
 * parent row links. After the template is applied, the row binds its indentation, name-column
 * width, selection and styles to the PropertyGridProperty in its DataContext, the owning
 * PropertyGrid and the property's definition and editor descriptor. Mouse, focus and key handlers
 * turn user input into selection through the grid's SelectedProperty, into expansion toggles, and
 * into moves between rows found by a depth-first walk over visible, focusable containers. A resize
 * thumb in a row writes the shared GridLinePosition, which rows bind their name-column width to.
 */
using System;
using System.Collections.Specialized;
using System.ComponentModel;
using System.Linq;
using System.Windows;
using System.Windows.Automation.Peers;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Data;
using System.Windows.Input;

namespace DevComponents.WPF.Controls
{
    [TemplatePart(Name = "HeaderPresenter", Type = typeof(ContentPresenter))]
    [TemplatePart(Name = "ValuePresenter", Type = typeof(ContentPresenter))]
    [TemplatePart(Name = "ItemsHost", Type = typeof(ItemsPresenter))]
    [TemplateVisualState(GroupName = "HasItemsStates", Name = "HasItems")]
    [TemplateVisualState(GroupName = "HasItemsStates", Name = "NoItems")]
    [TemplateVisualState(GroupName = "SelectionStates", Name = "Selected")]
    [TemplateVisualState(GroupName = "SelectionStates", Name = "Unselected")]
    [TemplateVisualState(GroupName = "SelectionStates", Name = "SelectedInactive")]
    [TemplateVisualState(GroupName = "FocusStates", Name = "Focused")]
    [TemplateVisualState(GroupName = "FocusStates", Name = "Unfocused")]
    [DesignTimeVisible(false)]
    public class PropertyGridItem : HeaderedItemsControl
    {
        /// <summary>
        /// Keys for resources used by these rows, such as cell padding, selection brushes,
        /// read-only templates and button styles; within this class only SubPropertyIndentationKey
        /// is read, as the source of a sub-property row's Indent.
        /// </summary>
        public static readonly ComponentResourceKey CellPaddingKey = new ComponentResourceKey(typeof(PropertyGridItem), "CellPaddingKey");
        public static readonly ComponentResourceKey SelectedHeaderBackgroundKey = new ComponentResourceKey(typeof(PropertyGridItem), "SelectedHeaderBackgroundKey");
        public static readonly ComponentResourceKey SelectedHeaderForegroundKey = new ComponentResourceKey(typeof(PropertyGridItem), "SelectedHeaderForegroundKey");
        public static readonly ComponentResourceKey SubPropertyIndentationKey = new ComponentResourceKey(typeof(PropertyGridItem), "SubPropertyIndentationKey");
        public static readonly ComponentResourceKey ToolTipStyleKey = new ComponentResourceKey(typeof(PropertyGridItem), "ToolTipStyleKey");
        public static readonly ComponentResourceKey DefaultHeaderReadOnlyTemplateKey = new ComponentResourceKey(typeof(PropertyGridItem), "DefaultHeaderReadOnlyTemplateKey");
        public static readonly ComponentResourceKey DefaultValueReadOnlyTemplateKey = new ComponentResourceKey(typeof(PropertyGridItem), "DefaultValueReadOnlyTemplateKey");
        public static readonly ComponentResourceKey InactiveSelectionBoxBorderBrushKey = new ComponentResourceKey(typeof(PropertyGridItem), "InactiveSelectionBoxBorderBrushKey");
        public static readonly ComponentResourceKey InactiveSelectedHeaderBackgroundKey = new ComponentResourceKey(typeof(PropertyGridItem), "InactiveSelectedHeaderBackgroundKey");
        public static readonly ComponentResourceKey AdvancedPropertiesButtonStyleKey = new ComponentResourceKey(typeof(PropertyGridItem), "AdvancedPropertiesButtonStyleKey");
        public static readonly ComponentResourceKey ExpanderToggleButtonStyleKey = new ComponentResourceKey(typeof(PropertyGridItem), "ExpanderToggleButtonStyleKey");

        /// <summary>
        /// Template parts cached by OnApplyTemplate; each stays null when the template lacks the
        /// named part, and the code below checks for that before using them.
        /// </summary>
        private ItemsPresenter _itemsPresenter;
        private PropertyGridEditor _editor;
        private Button _advancedPropertiesButtonElement;

        /// <summary>
        /// Raised from OnIsSelectedChanged when IsSelected turns true, bubbling up from the row so
        /// ancestors can observe selection.
        /// </summary>
        public static readonly RoutedEvent SelectedEvent = EventManager.RegisterRoutedEvent("Selected", RoutingStrategy.Bubble, typeof(RoutedEventHandler), typeof(PropertyGridItem));

        public event RoutedEventHandler Selected
        {
            add { AddHandler(SelectedEvent, value); }
            remove { RemoveHandler(SelectedEvent, value); }
        }

        public static readonly RoutedEvent UnselectedEvent = EventManager.RegisterRoutedEvent("Unselected", RoutingStrategy.Bubble, typeof(RoutedEventHandler), typeof(PropertyGridItem));

        public event RoutedEventHandler Unselected
        {
            add { AddHandler(UnselectedEvent, value); }
            remove { RemoveHandler(UnselectedEvent, value); }
        }

        /// <summary>
        /// Raised after AdvancedPropertiesButtonCommand has had its chance to run, whether or not a
        /// command exists or could execute.
        /// </summary>
        public static readonly RoutedEvent AdvancedPropertiesButtonClickEvent = EventManager.RegisterRoutedEvent("AdvancedPropertiesButtonClick", RoutingStrategy.Bubble, typeof(RoutedEventHandler), typeof(PropertyGridItem));

        public event RoutedEventHandler AdvancedPropertiesButtonClick
        {
            add { AddHandler(AdvancedPropertiesButtonClickEvent, value); }
            remove { RemoveHandler(AdvancedPropertiesButtonClickEvent, value); }
        }

        /// <summary>
        /// Has an internal setter; for sub-property rows it is copied from the parent row in
        /// PrepareContainerForItemOverride. Navigation, selection and resize code dereference it,
        /// so it must be set before the row is navigated, selected or resized.
        /// </summary>
        private PropertyGrid _propertyGrid;
        /// <summary>
        /// Gets reference to parent PropertyGrid.
        /// </summary>
        public PropertyGrid ParentPropertyGrid
        {
            get { return _propertyGrid; }
            internal set { _propertyGrid = value; }
        }

        /// <summary>
        /// Null for top-level rows; set only in PrepareContainerForItemOverride when this row is
        /// generated as a child of another row. Indent coercion and GetNext/GetPrevious use it to
        /// climb the tree.
        /// </summary>
        private PropertyGridItem _propertyItem;
        /// <summary>
        /// Gets reference to parent PropertyGridItem.
        /// </summary>
        public PropertyGridItem ParentPropertyGridItem
        {
            get { return _propertyItem; }
            private set { _propertyItem = value; }
        }

        /// <summary>
        /// Gets reference to PropertyGridProperty this control is representing.
        /// </summary>
        public PropertyGridProperty Property
        {
            // Null when the DataContext is anything other than a PropertyGridProperty, in which
            // case SetBindingIfNecessary and CoerceNameColumnWidth skip their work.
            get { return this.DataContext as PropertyGridProperty; }
        }

        /// <summary>
        /// Gets reference to hosted editor control. Editor may not be available until control is loaded.
        /// </summary>
        public PropertyGridEditor Editor
        {
            // Assigned from the template part named "Editor" in OnApplyTemplate, so it is null
            // until the template has been applied.
            get { return this._editor; }
        }

        ContentControl _inRowEditorHost;

        internal ContentControl InRowEditorHost
        {
            get
            {
                // Looked up lazily and cached once found; a call before the template is applied
                // returns null and the lookup is retried on the next call.
                if (_inRowEditorHost == null)
                {
                    _inRowEditorHost = GetTemplateChild("InRowEditorContentHost") as ContentControl;
                }
                return _inRowEditorHost;
            }
        }

        /// <summary>
        /// Template part "HeaderPresenter"; its mouse-over state decides whether a double click
        /// toggles expansion, and its desired size feeds GetHeaderDesiredWidth.
        /// </summary>
        FrameworkElement _headerPresenter;

        internal FrameworkElement HeaderPresenter
        {
            get { return _headerPresenter; }
            private set { _headerPresenter = value; }
        }

        /// <summary>
        /// Executed by OnAdvancedPropertiesButtonClicked with the row's Property as parameter, and
        /// only when CanExecute returns true for it.
        /// </summary>
        public static readonly DependencyProperty AdvancedPropertiesButtonCommandProperty = DependencyProperty.Register("AdvancedPropertiesButtonCommand", typeof(ICommand), typeof(PropertyGridItem), new PropertyMetadata());

        /// <summary>
        /// Gets or sets the Command that is executed when AdvancedPropertiesButton is clicked.
        /// </summary>
        public ICommand AdvancedPropertiesButtonCommand
        {
            get { return (ICommand)GetValue(AdvancedPropertiesButtonCommandProperty); }
            set { SetValue(AdvancedPropertiesButtonCommandProperty, value); }
        }

        public static readonly DependencyProperty AdvancedPropertiesButtonStyleProperty = DependencyProperty.Register("AdvancedPropertiesButtonStyle", typeof(Style), typeof(PropertyGridItem), new PropertyMetadata());

        /// <summary>
        /// Gets or sets the Style used when drawing AdvancedPropertiesButton.
        /// </summary>
        public Style AdvancedPropertiesButtonStyle
        {
            get { return (Style)GetValue(AdvancedPropertiesButtonStyleProperty); }
            set { SetValue(AdvancedPropertiesButtonStyleProperty, value); }
        }

        public static readonly DependencyProperty CellPaddingProperty = DependencyProperty.Register("CellPadding", typeof(Thickness), typeof(PropertyGridItem));

        /// <summary>
        /// Gets or sets the Thickness to be used to apply padding to the hosted editor control.
        /// </summary>
        public Thickness CellPadding
        {
            get { return (Thickness)GetValue(CellPaddingProperty); }
            set { SetValue(CellPaddingProperty, value); }
        }

        public static readonly DependencyProperty EditorStyleProperty = DependencyProperty.Register("EditorStyle", typeof(Style), typeof(PropertyGridItem), new PropertyMetadata());

        /// <summary>
        /// Gets or sets the Style to be applied to the editor control hosted in the item.
        /// </summary>
        public Style EditorStyle
        {
            get { return (Style)GetValue(EditorStyleProperty); }
            set { SetValue(EditorStyleProperty, value); }
        }

        public static readonly DependencyProperty HeaderReadOnlyTemplateProperty = DependencyProperty.Register("HeaderReadOnlyTemplate", typeof(DataTemplate), typeof(PropertyGridItem), new PropertyMetadata());

        /// <summary>
        /// Gets or sets the DataTemplate used to display the name/header portion of this item when editor is not in edit mode.
        /// </summary>
        public DataTemplate HeaderReadOnlyTemplate
        {
            get { return (DataTemplate)GetValue(HeaderReadOnlyTemplateProperty); }
            set { SetValue(HeaderReadOnlyTemplateProperty, value); }
        }

        /// <summary>
        /// Toggled by Enter and by double-clicking the header; GetNext and GetLast descend into
        /// child rows only when it is true.
        /// </summary>
        public static readonly DependencyProperty IsExpandedProperty = DependencyProperty.Register("IsExpanded", typeof(bool), typeof(PropertyGridItem), new PropertyMetadata(false));

        /// <summary>
        /// Gets or sets a value indicating whether sub-properties are displayed. This is a dependency property.
        /// </summary>
        public bool IsExpanded
        {
            get { return (bool)GetValue(IsExpandedProperty); }
            set { SetValue(IsExpandedProperty, value); }
        }

        /// <summary>
        /// When false, IsSelected is coerced to false and Select clears the grid's selection
        /// instead of choosing this row.
        /// </summary>
        public static readonly DependencyProperty IsSelectableProperty = DependencyProperty.Register("IsSelectable", typeof(bool), typeof(PropertyGridItem), new PropertyMetadata(true));

        /// <summary>
        /// Gets or sets a value indicating whether this item can be selected.
        /// </summary>
        public bool IsSelectable
        {
            get { return (bool)GetValue(IsSelectableProperty); }
            set { SetValue(IsSelectableProperty, value); }
        }

        /// <summary>
        /// The coerce callback forces the value to false for a row that is not selectable, so a
        /// true arriving through the two-way binding or the setter leaves the effective value
        /// false; the change callback then raises Selected or Unselected and updates the visual
        /// state.
        /// </summary>
        public static readonly DependencyProperty IsSelectedProperty = DependencyProperty.Register("IsSelected", typeof(bool), typeof(PropertyGridItem), new UIPropertyMetadata(false, (a, b) => ((PropertyGridItem)a).OnIsSelectedChanged((bool)b.NewValue), (a, b) =>
            {
                var item = (PropertyGridItem)a;

                if (!item.IsSelectable)
                    return false;

                return b;
            }));

        /// <summary>
        /// Gets or sets a value indicating whether this item is selected.
        /// Selection indicates that the layout highlight the appearance for this item and it's available for operations.
        /// </summary>
        public bool IsSelected
        {
            get { return (bool)GetValue(IsSelectedProperty); }
            // SetCurrentValue rather than SetValue keeps the two-way binding to the property's
            // IsSelected in place; a local SetValue would replace that binding.
            set { this.SetCurrentValue(IsSelectedProperty, value); }
        }

        /// <summary>
        /// When IsUnsetValue reports it unset at template time, OnApplyTemplate binds it to the
        /// parent grid's ShowAdvancedPropertiesButton.
        /// </summary>
        public static readonly DependencyProperty ShowAdvancedPropertiesButtonProperty = DependencyProperty.Register("ShowAdvancedPropertiesButton", typeof(bool), typeof(PropertyGridItem), new PropertyMetadata(false));

        /// <summary>
        /// Gets or sets a value indicating whether to display the expand-collapse button containing in the value column.
        /// It is recommended the user sets this property in the property grid's method PropertyGridProperty_Populating.
        /// </summary>
        public bool ShowAdvancedPropertiesButton
        {
            get { return (bool)GetValue(ShowAdvancedPropertiesButtonProperty); }
            set { SetValue(ShowAdvancedPropertiesButtonProperty, value); }
        }

        /// <summary>
        /// The coerce callback adds the parent row's current Indent to the base value, so
        /// indentation accumulates per nesting level: with a SubPropertyIndentationKey resource of
        /// 12, a child of a top-level row gets 0 + 12 = 12 and a grandchild gets 12 + 12 = 24.
        /// Top-level rows have no parent row and keep their base value, 0 unless set.
        /// </summary>
        private static readonly DependencyProperty Indent_Property = DependencyProperty.Register("Indent", typeof(double), typeof(PropertyGridItem), new UIPropertyMetadata(0.0, null, (a, b) =>
        {
            var item = (PropertyGridItem)a;

            if (item.ParentPropertyGridItem != null)
                return item.ParentPropertyGridItem.Indent + (double)b;

            return b;
        }));

        /// <summary>
        /// Gets the amount of indention in pixels to apply to the header content of this PropertyGridItem.
        /// </summary>
        private double Indent
        {
            get { return (double)GetValue(Indent_Property); }
            set { SetValue(Indent_Property, value); }
        }

        private static readonly DependencyProperty NameColumnWidth_Property = DependencyProperty.Register("NameColumnWidth", typeof(double), typeof(PropertyGridItem), new FrameworkPropertyMetadata(null, CoerceNameColumnWidth));

        /// <summary>
        /// Turns the shared grid-line position into this row's own header width by subtracting the
        /// row's indentation and the grid's inner left margin, clamped at zero; for a row with no
        /// Property the base value passes through unchanged.
        /// </summary>
        private static object CoerceNameColumnWidth(object d, object baseValue)
        {
            var item = (PropertyGridItem)d;

            if (item.Property == null)
                return baseValue;

            // Example: GridLinePosition 150, Indent 24 and InnerLeftMargin 16 give 110, so deeper
            // rows get narrower header boxes. A position of 30 with the same indent and margin
            // gives -10, which Math.Max raises to 0.
            var value = (double)baseValue - item.Indent - item.ParentPropertyGrid.InnerLeftMargin;

            value = Math.Max(0, value);

            return value;
        }

        static PropertyGridItem()
        {
            // Makes the row look up its default style under its own type key rather than
            // HeaderedItemsControl's.
            FrameworkElement.DefaultStyleKeyProperty.OverrideMetadata(typeof(PropertyGridItem), new FrameworkPropertyMetadata(typeof(PropertyGridItem)));
        }

        public override void OnApplyTemplate()
        {
            base.OnApplyTemplate();

            // Parts are fetched with as-casts, so a template missing any of them leaves the field
            // null instead of throwing.
            this._itemsPresenter = GetTemplateChild("ItemsHost") as ItemsPresenter;

            _editor = GetTemplateChild("Editor") as PropertyGridEditor;

            HeaderPresenter = GetTemplateChild("HeaderPresenter") as FrameworkElement;

            // Indent and NameColumnWidth have no public accessor a template binding could name.
            if (GetTemplateChild("IndentBox") is FrameworkElement indentBox)
                indentBox.Bind(WidthProperty, this, Indent_Property);
            if (GetTemplateChild("HeaderBox") is FrameworkElement headerBox)
                headerBox.Bind(WidthProperty, this, NameColumnWidth_Property);

            // Clicks on the template's button go to OnAdvancedPropertiesButtonClicked, which runs
            // the command and raises the routed event.
            _advancedPropertiesButtonElement = GetTemplateChild("AdvancedPropertiesButton") as Button;
            if (_advancedPropertiesButtonElement != null)
                _advancedPropertiesButtonElement.Click += _advancedPropertiesButtonElement_Click;

            var resizeThumb = GetTemplateChild("ResizeThumb") as Thumb;

            if (resizeThumb != null)
            {
                // Dragging the thumb moves the grid-wide GridLinePosition; see
                // resizeThumb_DragDelta.
                resizeThumb.DragDelta += resizeThumb_DragDelta;
            }

            // handledEventsToo is true so the row still hears mouse downs that an element inside
            // it already marked handled, letting such clicks select the row as well.
            this.AddHandler(MouseDownEvent, new MouseButtonEventHandler(HandleMouseDown), true);

            if (DependencyExtensions.IsUnsetValue(ShowAdvancedPropertiesButtonProperty, this, true))
                this.Bind(ShowAdvancedPropertiesButtonProperty, ParentPropertyGrid, PropertyGrid.ShowAdvancedPropertiesButtonProperty);

            // Runs last because it prepares the Editor fetched above and needs ParentPropertyGrid
            // and Property in place; it returns early without them.
            SetBindingIfNecessary();
        }

        protected override void OnPreviewGotKeyboardFocus(KeyboardFocusChangedEventArgs e)
        {
            // Marking the tunneling preview event handled cancels the focus change, so neither the
            // row nor anything inside it can take keyboard focus until it is loaded.
            if (!this.IsLoaded)
                e.Handled = true;
        }

        protected override bool IsItemItsOwnContainerOverride(object item)
        {
            // Items that are already PropertyGridItems are used directly; any other item gets a
            // new container from GetContainerForItemOverride.
            return item is PropertyGridItem;
        }

        protected override DependencyObject GetContainerForItemOverride()
        {
            return new PropertyGridItem();
        }

        protected override void PrepareContainerForItemOverride(DependencyObject element, object item)
        {
            base.PrepareContainerForItemOverride(element, item);

            // Copying the grid reference and linking this row as parent is what lets the child's
            // Indent coercion, name-column coercion and GetNext/GetPrevious climb back up the
            // tree.
            var propIt = (PropertyGridItem)element;

            propIt.ParentPropertyGrid = this.ParentPropertyGrid;
            propIt.ParentPropertyGridItem = this;
        }

        protected override void OnItemsChanged(NotifyCollectionChangedEventArgs e)
        {
            base.OnItemsChanged(e);
            // Keeps the HasItems/NoItems visual state in step with the sub-property collection on
            // every change.
            _VisualState();
        }

        protected override void OnIsKeyboardFocusWithinChanged(DependencyPropertyChangedEventArgs e)
        {
            base.OnIsKeyboardFocusWithinChanged(e);
            // Focus moving into the in-row editor host is left alone, so editing there does not
            // trigger selection; otherwise focus arriving anywhere in a selectable, unselected row
            // selects it.
            if (this.InRowEditorHost != null && this.InRowEditorHost.IsKeyboardFocusWithin)
            {
                return;
            }
            if (this.IsKeyboardFocusWithin && !this.IsSelected && this.IsSelectable)
            {
                this.Select();
            }
        }

        void HandleMouseDown(object sender, MouseButtonEventArgs e)
        {
            // Clicks over the nested ItemsPresenter belong to child rows, which run their own
            // handler; without this return the mouse down bubbling up would also make the parent
            // row select itself.
            if (this._itemsPresenter != null && this._itemsPresenter.IsMouseOver)
            {
                return;
            }
            var fe = e.OriginalSource as FrameworkElement;
            // Clicks inside the in-row editor host are likewise ignored so the editor keeps
            // control of focus.
            if (fe != null && this.InRowEditorHost != null && fe.IsDescendantOf(this.InRowEditorHost))
            {
                return;
            }
            if (!this.IsSelected)
            {
                this.Select();
            }
            // If focus is outside the row, the element FocusManager reports as focused for this
            // row is refocused, or the row itself when there is none.
            if (!this.IsKeyboardFocusWithin)
            {
                IInputElement focusedElement = FocusManager.GetFocusedElement(this);
                if (focusedElement != null)
                    focusedElement.Focus();
                else
                    Focus();
            }
        }
        protected override void OnMouseDoubleClick(MouseButtonEventArgs e)
        {
            base.OnMouseDoubleClick(e);
            // Double click toggles expansion only for rows with sub-properties and only when the
            // pointer is over the header, so double-clicking in the value area leaves expansion
            // alone.
            if (!this.HasItems)
            {
                return;
            }
            if (this.HeaderPresenter.IsMouseOver)
            {
                this.IsExpanded = !this.IsExpanded;
            }
        }

        protected override void OnGotFocus(RoutedEventArgs e)
        {
            base.OnGotFocus(e);
            // Focus on the row selects it and switches to the Focused visual state; OnLostFocus
            // switches back to Unfocused.
            if (!this.IsSelected)
            {
                this.Select();
            }
            VisualStateManager.GoToState(this, "Focused", true);
        }
        protected override void OnLostFocus(RoutedEventArgs e)
        {
            base.OnLostFocus(e);
            VisualStateManager.GoToState(this, "Unfocused", true);
        }

        protected override void OnPreviewTextInput(TextCompositionEventArgs e)
        {
            base.OnTextInput(e);
            // Text input is acted on only when focus is on the row itself, inside its header, or
            // on the advanced properties button; input arriving while focus is in the editor or
            // elsewhere passes by.
            if (Keyboard.FocusedElement != this)
            {
                if (this.HeaderPresenter == null || !this.HeaderPresenter.IsKeyboardFocusWithin)
                {
                    if (this._advancedPropertiesButtonElement == null || !this._advancedPropertiesButtonElement.IsKeyboardFocusWithin)
                    {
                        return;
                    }
                }
            }
            // Any non-whitespace character moves focus into the editor with its text selected;
            // whitespace such as a space does nothing here.
            if (!string.IsNullOrWhiteSpace(e.Text))
            {
                this.FocusEditor(TextBoxFocusAction.SelectAll);
            }
        }

        protected override void OnKeyDown(KeyEventArgs e)
        {
            base.OnKeyDown(e);
            // Same gate as OnPreviewTextInput: keys are only interpreted while focus is on the
            // row, its header or the advanced properties button, so arrow keys used inside the
            // editor keep their normal meaning.
            if (Keyboard.FocusedElement != this)
            {
                if (this.HeaderPresenter == null || !this.HeaderPresenter.IsKeyboardFocusWithin)
                {
                    if (this._advancedPropertiesButtonElement == null || !this._advancedPropertiesButtonElement.IsKeyboardFocusWithin)
                    {
                        return;
                    }
                }
            }
            if (e.Key == Key.Enter)
            {
                // Enter toggles expansion only for rows with sub-properties and only when the
                // editor does not hold focus; otherwise it falls through unhandled.
                if (this.HasItems && (this._editor == null || !this._editor.IsKeyboardFocusWithin))
                {
                    this.IsExpanded = !this.IsExpanded;
                    e.Handled = true;
                    return;
                }
            }
            else if (e.Key == Key.F1)
            {
                // F1 jumps into the editor with its text selected.
                this.FocusEditor(TextBoxFocusAction.SelectAll);
                e.Handled = true;
                return;
            }
            else if (e.Key == Key.Right)
            {
                // Right moves focus to whatever element WPF predicts lies to the right of the
                // currently focused one.
                this.FocusRightOfFocusedElement(TextBoxFocusAction.SelectAll);
                e.Handled = true;
                return;
            }
            else if (e.Key == Key.Down)
            {
                // Down and Up move to the next or previous visible, focusable row in depth-first
                // order without entering its editor; Left moves to the previous row and focuses
                // its editor.
                this.FocusNext(false);
                e.Handled = true;
                return;
            }
            else if (e.Key == Key.Up)
            {
                this.FocusPrevious(false);
                e.Handled = true;
                return;
            }
            else if (e.Key == Key.Left)
            {
                this.FocusPrevious(true);
                e.Handled = true;
                return;
            }
            else if (e.Key == Key.Tab)
            {
                // Both Tab branches leave Handled false, unlike the arrow keys; Shift+Tab is
                // matched only when Shift is the sole modifier held.
                if (Keyboard.Modifiers == ModifierKeys.Shift)
                {
                    this.FocusPrevious(true);
                    return;
                }
                else
                {
                    this.FocusRightOfFocusedElement(TextBoxFocusAction.SelectAll);
                }
            }
        }

        public PropertyGridItem FindContainer(PropertyGridProperty property)
        {
            // Looks for the container first among this row's direct children, then depth-first
            // through each realized child row; containers that have not been generated yield null
            // from ContainerFromIndex and are skipped, and null is returned when nothing matches.
            var item = base.ItemContainerGenerator.ContainerFromItem(property) as PropertyGridItem;

            if (item == null)
            {
                for (int i = 0; i < this.Items.Count; i++)
                {
                    var propItem = base.ItemContainerGenerator.ContainerFromIndex(i) as PropertyGridItem;

                    if (propItem != null)
                    {
                        item = propItem.FindContainer(property);
                        if (item != null)
                            break;
                    }
                }
            }


            return item;
        }

        public void Focus(bool focusEditor)
        {
            // With focusEditor false the row itself takes focus; otherwise FocusEditor moves focus
            // into the editor and selects a text box's text.
            if (!focusEditor)
            {
                Focus();
            }
            else
            {
                this.FocusEditor(TextBoxFocusAction.SelectAll);
            }
        }

        public void FocusNext(bool focusEditor)
        {
            // Moves focus to the row GetNext finds; with no next row it can wrap to the top when
            // the grid's directional navigation is Cycle.
            var nextItem = GetNext();

            if (nextItem != null)
            {
                // Category is compared on the root property, so sub-properties count as part of
                // their top-level property's category; crossing into another category focuses the
                // next row's enclosing GroupItem via FocusOn and deselects this row.
                if (ParentPropertyGrid.ShowCategories &&
                    nextItem.Property.RootProperty.Category != this.Property.RootProperty.Category)
                {
                    var parent = nextItem.GetVisualParent<GroupItem>();

                    parent.FocusOn();

                    this.IsSelected = false;
                }
                else
                {
                    nextItem.Focus(focusEditor);
                }
            }
            else if (KeyboardNavigation.GetDirectionalNavigation(ParentPropertyGrid) == KeyboardNavigationMode.Cycle)
            {
                // At the end of the list, with directional navigation Cycle on the grid, focus
                // wraps to the first visible, focusable top-level container, or to that
                // container's GroupItem when categories are shown.
                UIElement firstElement = null;
                var items = ParentPropertyGrid.PropertyItemsControl;

                // Uses the item index for being faster. 
                for (int i = 0; i < items.Items.Count; i++)
                {
                    firstElement = (UIElement)items.ItemContainerGenerator.ContainerFromIndex(i);

                    if (firstElement.Focusable && firstElement.Visibility == Visibility.Visible)
                        break;
                }

                if (firstElement != null)
                {
                    if (ParentPropertyGrid.ShowCategories)
                    {
                        var parent = firstElement.GetVisualParent<GroupItem>();

                        parent.FocusOn();

                        this.IsSelected = false;
                    }
                    else
                    {
                        firstElement.Focus();
                    }
                }
            }
        }

        public void FocusPrevious(bool focusEditor)
        {
            // Mirrors FocusNext, except that with categories shown, both crossing a category
            // boundary and having no previous row move to this row's own GroupItem, so wrap-around
            // under Cycle happens only when categories are hidden.
            var previousItem = GetPrevious();

            if (previousItem != null)
            {
                if (ParentPropertyGrid.ShowCategories &&
                    previousItem.Property.RootProperty.Category != this.Property.RootProperty.Category)
                {
                    // Uses this row's own GroupItem, whereas FocusNext uses the target row's.
                    var parent = this.GetVisualParent<GroupItem>();

                    parent.FocusOn();

                    this.IsSelected = false;
                }
                else
                {
                    previousItem.Focus(focusEditor);
                }
            }
            else if (ParentPropertyGrid.ShowCategories)
            {
                var parent = this.GetVisualParent<GroupItem>();

                parent.FocusOn();

                this.IsSelected = false;
            }

            else if (KeyboardNavigation.GetDirectionalNavigation(ParentPropertyGrid) == KeyboardNavigationMode.Cycle)
            {
                var items = ParentPropertyGrid.PropertyItemsControl;

                // Uses the item index for being faster. 
                for (int i = items.Items.Count - 1; i >= 0; i--)
                {
                    // Wrapping backwards picks the last visible, focusable top-level row and then
                    // its deepest visible last descendant through GetLast, matching the order
                    // GetNext walks forward.
                    var item = (PropertyGridItem)items.ItemContainerGenerator.ContainerFromIndex(i);

                    if (item.Visibility == Visibility.Visible && item.Focusable)
                    {
                        item = item.GetLast();

                        item.Focus(focusEditor);

                        break;
                    }
                }
            }
        }

        public void FocusEditor(TextBoxFocusAction actionIfTextBox)
        {
            // Does nothing without an editor or when the editor already holds keyboard focus.
            if (_editor == null)
                return;

            if (_editor.IsKeyboardFocusWithin)
                return;

            // Asks WPF which element lies to the right of the editor control; when that is a
            // TextBox its text is selected first, and with DeleteAll also cleared, so typing
            // replaces the old value.
            var element = _editor.PredictFocus(FocusNavigationDirection.Right) as UIElement;

            if (element != null)
            {
                if (actionIfTextBox != TextBoxFocusAction.None)
                {
                    var textBox = element as TextBox;

                    if (textBox != null)
                    {
                        textBox.SelectAll();

                        if (actionIfTextBox == TextBoxFocusAction.DeleteAll)
                            textBox.Text = null;
                    }
                }

                element.Focus();
            }
        }

        protected virtual void OnSelected()
        {
            RoutedEventArgs args = new RoutedEventArgs(SelectedEvent, this);
            base.RaiseEvent(args);
        }

        protected virtual void OnUnselected()
        {
            RoutedEventArgs args = new RoutedEventArgs(UnselectedEvent, this);
            base.RaiseEvent(args);
        }

        protected virtual void OnAdvancedPropertiesButtonClicked()
        {
            // The command gets Property as both CanExecute and Execute parameter; the routed event
            // below is raised in every case, so AdvancedPropertiesButtonClick handlers run even
            // when there is no command.
            if (this.AdvancedPropertiesButtonCommand != null && this.AdvancedPropertiesButtonCommand.CanExecute(this.Property))
                this.AdvancedPropertiesButtonCommand.Execute(this.Property);

            RoutedEventArgs args = new RoutedEventArgs(AdvancedPropertiesButtonClickEvent, this);
            base.RaiseEvent(args);
        }

        internal double GetHeaderDesiredWidth()
        {
            // Returns 0 when the template has no header part.
            if (this.HeaderPresenter == null)
                return 0;

            // A zero DesiredSize means the header has not been measured yet, so it is measured
            // against infinite space to get its natural width.
            if (HeaderPresenter.DesiredSize.Width == 0)
            {
                HeaderPresenter.Measure(new Size(double.PositiveInfinity, double.PositiveInfinity));
            }

            return this.HeaderPresenter.DesiredSize.Width;
        }

        private PropertyGridItem GetNext()
        {
            // Finds the next row in depth-first display order: the first visible, focusable child
            // when this row is expanded, otherwise the next such sibling after this row, then each
            // ancestor's following siblings, returning null when the top-level list is exhausted.
            if (HasItems && IsExpanded)
            {
                for (int i = 0; i < Items.Count; i++)
                {
                    var propertyItem = (PropertyGridItem)ItemContainerGenerator.ContainerFromIndex(i);

                    if (propertyItem.Focusable && propertyItem.Visibility == Visibility.Visible)
                        return propertyItem;
                }
            }

            ItemsControl parent = (ItemsControl)ParentPropertyGridItem ?? ParentPropertyGrid.PropertyItemsControl;
            var property = Property;

            while (parent != null)
            {
                // Example: with top-level rows A (expanded, children A1 and A2) and B, starting at
                // A2 the scan of A finds nothing after index 1, so the loop climbs to the
                // top-level list with property A, starts at index 1 and returns B.
                for (int i = parent.Items.IndexOf(property) + 1; i < parent.Items.Count; i++)
                {
                    var propertyItem = (PropertyGridItem)parent.ItemContainerGenerator.ContainerFromIndex(i);

                    if (propertyItem.Focusable && propertyItem.Visibility == Visibility.Visible)
                        return propertyItem;
                }

                var parentItem = parent as PropertyGridItem;

                if (parentItem != null)
                {
                    // Climbing carries the ancestor's own property so the next pass searches past
                    // the ancestor in its parent's list; reaching the grid's items control, which
                    // is not a PropertyGridItem, ends the walk.
                    parent = (ItemsControl)parentItem.ParentPropertyGridItem ?? parentItem.ParentPropertyGrid.PropertyItemsControl;
                    property = parentItem.Property;
                }
                else
                {
                    parent = null;
                    property = null;
                }
            }

            return null;
        }

        private PropertyGridItem GetPrevious()
        {
            // Finds the previous row in display order: the deepest visible last descendant of the
            // nearest earlier visible, focusable sibling, or the parent row when this is the first
            // child in a sub-property list. A first top-level row yields null, and so does a later
            // row with no qualifying earlier sibling, rather than falling back to the parent.
            ItemsControl parent = (ItemsControl)ParentPropertyGridItem ?? ParentPropertyGrid.PropertyItemsControl;
            var index = parent.Items.IndexOf(Property);

            if (index == 0)
            {
                if (Property.IsSubProperty)
                    return ParentPropertyGridItem;
            }
            else
            {
                for (int i = index - 1; i >= 0; i--)
                {
                    var item = (PropertyGridItem)parent.ItemContainerGenerator.ContainerFromIndex(i);

                    if (item.Focusable && item.Visibility == Visibility.Visible)
                        return item.GetLast();
                }
            }

            return null;
        }

        private PropertyGridItem GetLast()
        {
            // Returns the last visible row inside this row's expanded subtree by descending
            // through the last visible, focusable child at each level; a collapsed or childless
            // row, or one whose children are all hidden, returns itself. Example: A expanded with
            // A1 and A2, A2 expanded with A2a, gives A2a.
            if (!HasItems || !IsExpanded)
                return this;

            for (int i = this.Items.Count - 1; i >= 0; i--)
            {
                var item = (PropertyGridItem)ItemContainerGenerator.ContainerFromIndex(i);

                if (item.Focusable && item.Visibility == Visibility.Visible)
                    return item.GetLast();
            }

            return this;
        }

        private void FocusRightOfFocusedElement(TextBoxFocusAction actionIfTextBox)
        {
            // Same TextBox handling as FocusEditor, but the prediction starts from whichever
            // element currently has keyboard focus rather than from the editor.
            var focusedElement = (UIElement)Keyboard.FocusedElement;
            var element = focusedElement.PredictFocus(FocusNavigationDirection.Right) as UIElement;

            if (element != null)
            {
                if (actionIfTextBox != TextBoxFocusAction.None)
                {
                    var textBox = element as TextBox;

                    if (textBox != null)
                    {
                        textBox.SelectAll();

                        if (actionIfTextBox == TextBoxFocusAction.DeleteAll)
                            textBox.Text = null;
                    }
                }

                element.Focus();
            }
        }

        void _advancedPropertiesButtonElement_Click(object sender, RoutedEventArgs e)
        {
            OnAdvancedPropertiesButtonClicked();
        }

        private void resizeThumb_DragDelta(object sender, DragDeltaEventArgs e)
        {
            // Moves the grid-wide GridLinePosition by the drag distance, never closer than 5 units
            // to the grid's inner left margin. Example: InnerLeftMargin 16, position 100 and a
            // drag of -90 give 10, raised to 21. Rows bind NameColumnWidth to GridLinePosition, so
            // their name columns follow the drag.
            if (e.HorizontalChange != 0)
            {
                var items = this.ParentPropertyGrid.PropertyItemsControl;
                var position = items.GridLinePosition + e.HorizontalChange;

                if (position < items.ParentPropertyGrid.InnerLeftMargin + 5)
                {
                    position = items.ParentPropertyGrid.InnerLeftMargin + 5;
                }

                items.GridLinePosition = position;
            }
        }

        private void Select()
        {
            // Selection goes through the grid's SelectedProperty rather than setting IsSelected
            // here; the row's IsSelected is bound two-way to its property's IsSelected in
            // SetBindingIfNecessary. A row that cannot be selected clears the grid's selection
            // instead.
            if (IsSelectable)
            {
                this.ParentPropertyGrid.SelectedProperty = this.Property;
            }
            else
            {
                this.ParentPropertyGrid.SelectedProperty = null;
            }
        }

        private void OnIsSelectedChanged(bool newValue)
        {
            // When IsSelected turns true while the grid is active and focus is outside the row,
            // focus is pulled into it, to the element FocusManager reports for the row or else the
            // row itself, before Selected is raised.
            if (newValue)
            {
                if (ParentPropertyGrid.IsActive && !IsKeyboardFocusWithin)
                {
                    var focusedElement = FocusManager.GetFocusedElement(this);
                    if (focusedElement != null)
                        focusedElement.Focus();
                    else
                        Focus();
                }
                OnSelected();
            }
            else
            {
                OnUnselected();
            }
            this._VisualSelectionState();
        }

        private void _VisualSelectionState()
        {
            VisualStateManager.GoToState(this, this.IsSelected ? "Selected" : "Unselected", true);
        }

        private void _VisualState()
        {
            VisualStateManager.GoToState(this, this.HasItems ? "HasItems" : "NoItems", true);
        }

        private void SetBindingIfNecessary()
        {
            // Wires the row to its data after the template is applied; it is skipped when the row
            // has no grid or no PropertyGridProperty.
            if (this.ParentPropertyGrid == null)
                return;

            PropertyGridProperty property = this.Property;
            if (property == null)
                return;

            if (this.Property.IsSubProperty)
                base.SetResourceReference(Indent_Property, SubPropertyIndentationKey);

            // A binding by path name to the items control's GridLinePosition;
            // CoerceNameColumnWidth then subtracts indent and margin from it.
            this.Bind(NameColumnWidth_Property, this.ParentPropertyGrid.PropertyItemsControl, "GridLinePosition");
            // Two-way, so the row's IsSelected and the property's IsSelected follow each other.
            this.Bind(IsSelectedProperty, property, "IsSelected", BindingMode.TwoWay);
            PropertyDefinition propertyDef = property.PropertyDefinition;
            if (propertyDef != null)
            {
                // Each definition value is bound only when the definition carries one, so an
                // absent setting does not override the row's own Style or EditorStyle.
                if (!DependencyExtensions.IsUnsetValue(PropertyDefinition.EditorStyleProperty, propertyDef, true))
                    this.Bind(EditorStyleProperty, this.Property.PropertyDefinition, PropertyDefinition.EditorStyleProperty);
                if (!DependencyExtensions.IsUnsetValue(PropertyDefinition.PropertyGridItemStyleProperty, propertyDef, true))
                    this.Bind(StyleProperty, this.Property.PropertyDefinition, PropertyDefinition.PropertyGridItemStyleProperty);
            }

            if (Editor != null)
            {
                EditorDescriptor descriptor = this.Property.EditorDescriptor;
                if (descriptor != null)
                {
                    // The descriptor's style is applied only when IsUnsetValue still reports
                    // EditorStyle unset, checked after the definition binding above may have been
                    // made.
                    if (DependencyExtensions.IsUnsetValue(EditorStyleProperty, this, true))
                    {
                        this.EditorStyle = descriptor.GetEditorStyle(this);
                    }

                    // PrepareEditor runs on each template application that finds both an editor
                    // part and a descriptor, after EditorStyle is settled.
                    descriptor.PrepareEditor(Editor);
                }
            }
        }
    }
}
