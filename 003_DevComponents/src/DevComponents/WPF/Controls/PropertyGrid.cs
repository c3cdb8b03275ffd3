/*
 * Implements a templated WPF property grid. It lists and edits the properties of SelectedObject or
 * of the items in SelectedObjects, and keeps its settings as dependency properties whose change
 * callbacks reload, regroup, refilter or reselect. Properties, PropertyDefinitions and
 * ToolBarItems are created lazily on first access. OnApplyTemplate locates the
 * PropertyGridItemsControl part, sets up grouping and the search box, and loads properties at once
 * or on Loaded. Selection runs both ways: Selected and Unselected routed events from item
 * containers set SelectedProperty, and its change callback flips IsSelected and moves the shared
 * context menu between containers. Changes to the selected objects queue a default-property
 * selection on the dispatcher at Render priority.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Data;
using System.Windows.Threading;
using System.ComponentModel;
using System.Collections.ObjectModel;
using System.Collections.Specialized;
using DevComponents.WPF.Controls;

namespace DevComponents.WPF.Controls
{
    [DesignTimeVisible(false)]
    public partial class PropertyGrid : Control
    {
        /// <summary>
        /// Theme resource keys owned by this type. The static constructor creates each one with the
        /// field's own name as its id, so a theme can declare resources under
        /// ComponentResourceKey(typeof(PropertyGrid), name) and the template or code can look them
        /// up.
        /// </summary>
        public static readonly ComponentResourceKey SearchStringKey;
        public static readonly ComponentResourceKey ClearSearchStringKey;
        public static readonly ComponentResourceKey BackgroundKey;
        public static readonly ComponentResourceKey BorderBrushKey;
        public static readonly ComponentResourceKey InnerLeftMarginKey;
        public static readonly ComponentResourceKey InnerBorderBrushKey;
        public static readonly ComponentResourceKey GroupExpanderToggleButtonStyleKey;
        public static readonly ComponentResourceKey VerticalGridLineBrushKey;
        public static readonly ComponentResourceKey HorizontalGridLineBrushKey;
        public static readonly ComponentResourceKey CategoryHeaderBackgroundKey;
        public static readonly ComponentResourceKey LeftMarginBackgroundKey;
        public static readonly ComponentResourceKey CategoryHeaderPaddingKey;
        public static readonly ComponentResourceKey CategoryHeaderForegroundKey;
        public static readonly ComponentResourceKey CategoryGroupItemStyleKey;
        public static readonly ComponentResourceKey CategoryHeaderBorderThicknessKey;
        public static readonly ComponentResourceKey ToolBarBackgroundKey;
        public static readonly ComponentResourceKey ToolBarPaddingKey;
        public static readonly ComponentResourceKey SearchTextBoxStyleKey;
        public static readonly ComponentResourceKey HelpPanelDataTemplateKey;
        public static readonly ComponentResourceKey HelpPanelBackgroundKey;
        public static readonly ComponentResourceKey HelpPanelResizeThumbBackgroundKey;
        public static readonly ComponentResourceKey HelpPanelResizeThumbBorderBrushKey;
        public static readonly ComponentResourceKey HelpPanelResizeThumbBorderThicknessKey;
        public static readonly ComponentResourceKey HelpPanelResizeThumbHeightKey;
        public static readonly ComponentResourceKey SelectionHighlightBrushKey;
        public static readonly ComponentResourceKey ScrollViewerStyleKey;
        public static readonly ComponentResourceKey CommonToggleButtonStyleKey;
        /// <summary>
        /// Bubbling routed events raised by OnSelectedObjectChanged and OnSelectedObjectsChanged,
        /// with the grid as the source.
        /// </summary>
        public static readonly RoutedEvent SelectedObjectChangedEvent;
        public static readonly RoutedEvent SelectedObjectsChangedEvent;
        /// <summary>
        /// Created on first read of Properties. Its default collection view is the one that
        /// UpdateGrouping sorts and groups and that ApplyFilter filters.
        /// </summary>
        private PropertyGridPropertyCollection _properties;
        /// <summary>
        /// Created on first read unless the setter has stored an instance. Setting null makes the
        /// next read create a fresh set.
        /// </summary>
        private EditorDescriptorSet _defaultEditorDescriptors;
        /// <summary>
        /// Created on first read of PropertyDefinitions. At that point it gets the change handler
        /// that keeps definitions as logical children, plus a built-in definition for string.
        /// </summary>
        private PropertyDefinitionCollection _propertyDefinitions;
        /// <summary>
        /// Created on first read of ToolBarItems, which also adds the two sort buttons.
        /// </summary>
        private ObservableCollection<object> _toolBarItems;
        /// <summary>
        /// Assigned only in OnApplyTemplate, so it stays null until a template has been applied.
        /// </summary>
        private PropertyGridItemsControl _propertyItemsControl;
        public static readonly DependencyProperty
            AlwaysTabIntoEditorProperty;
        public static readonly DependencyProperty
            BrowsableAttributesProperty;
        public static readonly DependencyProperty
            CommitOnValueChangedProperty;
        public static readonly DependencyProperty
            CustomPropertyDefinitionsProperty;
        public static readonly DependencyProperty
            ErrorNotificationProperty;
        public static readonly DependencyProperty
            ExpanderAlignmentProperty;
        public static readonly DependencyProperty
            FilterProperty;
        public static readonly DependencyProperty
            FirstColumnWidthProperty;
        public static readonly DependencyProperty
            IgnoredCategoriesProperty;
        public static readonly DependencyProperty
            IgnoredPropertiesProperty;
        public static readonly DependencyProperty
            InnerLeftMarginProperty;
        /// <summary>
        /// Read-only registration. The public IsActiveProperty comes from this key, and IsActive is
        /// written through it from OnIsKeyboardFocusWithinChanged.
        /// </summary>
        public static readonly DependencyPropertyKey
            IsActivePropertyKey;
        public static readonly DependencyProperty
            IsActiveProperty;
        public static readonly DependencyProperty IsSelectionFocusAwareProperty;
        public static readonly DependencyProperty
            IsLockedProperty;
        public static readonly DependencyProperty
            PropertyItemContextMenuProperty;
        public static readonly DependencyProperty
            PropertyValidatorProperty;
        public static readonly DependencyProperty
            SelectedObjectProperty;
        public static readonly DependencyProperty
            SelectedObjectsProperty;
        public static readonly DependencyProperty
            SelectedPropertyProperty;
        public static readonly DependencyProperty
            ShowAdvancedPropertiesButtonProperty;
        public static readonly DependencyProperty
            ShowAttachedDependencyPropertiesProperty;
        public static readonly DependencyProperty
            ShowCategoriesProperty;
        public static readonly DependencyProperty ShowHelpPanelProperty;
        public static readonly DependencyProperty
            ShowReadOnlyPropertiesProperty;
        public static readonly DependencyProperty
            ShowSearchBoxProperty;
        public static readonly DependencyProperty
            ShowSubPropertiesProperty;
        public static readonly DependencyProperty
            ShowToolTipsProperty;
        public static readonly DependencyProperty
            ShowToolBarProperty;
        public static readonly DependencyProperty
            VisualStyleProperty;
        /// <summary>
        /// Set when a context menu starts opening, so that the loss of keyboard focus that follows
        /// keeps IsActive true. The next focus-within change clears it.
        /// </summary>
        private bool _contextMenuOpening;
        /// <summary>
        /// True while a RefreshSelectedObjects call is queued. It turns a burst of SelectedObjects
        /// collection changes into one refresh.
        /// </summary>
        private bool _selectedObjectsRefreshPending;
        /// <summary>
        /// Registers, in this order, the resource keys, the routed events, the dependency
        /// properties with their defaults and change callbacks, and the default style key.
        /// </summary>
        static PropertyGrid()
        {
            SearchStringKey = new ComponentResourceKey(typeof(PropertyGrid),
                "SearchStringKey");
            ClearSearchStringKey =
                new ComponentResourceKey(typeof(PropertyGrid),
                    "ClearSearchStringKey");
            BackgroundKey = new ComponentResourceKey(typeof(PropertyGrid),
                "BackgroundKey");
            BorderBrushKey = new ComponentResourceKey(typeof(PropertyGrid),
                "BorderBrushKey");
            InnerLeftMarginKey =
                new ComponentResourceKey(typeof(PropertyGrid),
                    "InnerLeftMarginKey");
            InnerBorderBrushKey =
                new ComponentResourceKey(typeof(PropertyGrid),
                    "InnerBorderBrushKey");
            GroupExpanderToggleButtonStyleKey =
                new ComponentResourceKey(typeof(PropertyGrid),
                    "GroupExpanderToggleButtonStyleKey");
            VerticalGridLineBrushKey =
                new ComponentResourceKey(typeof(PropertyGrid),
                    "VerticalGridLineBrushKey");
            HorizontalGridLineBrushKey =
                new ComponentResourceKey(typeof(PropertyGrid),
                    "HorizontalGridLineBrushKey");
            CategoryHeaderBackgroundKey =
                new ComponentResourceKey(typeof(PropertyGrid),
                    "CategoryHeaderBackgroundKey");
            LeftMarginBackgroundKey =
                new ComponentResourceKey(typeof(PropertyGrid),
                    "LeftMarginBackgroundKey");
            CategoryHeaderPaddingKey =
                new ComponentResourceKey(typeof(PropertyGrid),
                    "CategoryHeaderPaddingKey");
            CategoryHeaderForegroundKey =
                new ComponentResourceKey(typeof(PropertyGrid),
                    "CategoryHeaderForegroundKey");
            CategoryGroupItemStyleKey =
                new ComponentResourceKey(typeof(PropertyGrid),
                    "CategoryGroupItemStyleKey");
            CategoryHeaderBorderThicknessKey =
                new ComponentResourceKey(typeof(PropertyGrid),
                    "CategoryHeaderBorderThicknessKey");
            ToolBarBackgroundKey =
                new ComponentResourceKey(typeof(PropertyGrid),
                    "ToolBarBackgroundKey");
            ToolBarPaddingKey =
                new ComponentResourceKey(typeof(PropertyGrid),
                    "ToolBarPaddingKey");
            SearchTextBoxStyleKey =
                new ComponentResourceKey(typeof(PropertyGrid),
                    "SearchTextBoxStyleKey");
            HelpPanelDataTemplateKey =
                new ComponentResourceKey(typeof(PropertyGrid),
                    "HelpPanelDataTemplateKey");
            HelpPanelBackgroundKey =
                new ComponentResourceKey(typeof(PropertyGrid),
                    "HelpPanelBackgroundKey");
            HelpPanelResizeThumbBackgroundKey =
                new ComponentResourceKey(typeof(PropertyGrid),
                    "HelpPanelResizeThumbBackgroundKey");
            HelpPanelResizeThumbBorderBrushKey =
                new ComponentResourceKey(typeof(PropertyGrid),
                    "HelpPanelResizeThumbBorderBrushKey");
            HelpPanelResizeThumbBorderThicknessKey =
                new ComponentResourceKey(typeof(PropertyGrid),
                    "HelpPanelResizeThumbBorderThicknessKey");
            HelpPanelResizeThumbHeightKey =
                new ComponentResourceKey(typeof(PropertyGrid),
                    "HelpPanelResizeThumbHeightKey");
            SelectionHighlightBrushKey =
                new ComponentResourceKey(typeof(PropertyGrid),
                    "SelectionHighlightBrushKey");
            ScrollViewerStyleKey =
                new ComponentResourceKey(typeof(PropertyGrid),
                    "ScrollViewerStyleKey");
            CommonToggleButtonStyleKey =
                new ComponentResourceKey(typeof(PropertyGrid),
                    "CommonToggleButtonStyleKey");
            SelectedObjectChangedEvent =
                EventManager.RegisterRoutedEvent("SelectedObjectChanged",
                    RoutingStrategy.Bubble, typeof(RoutedEventHandler),
                    typeof(PropertyGrid));
            SelectedObjectsChangedEvent =
                EventManager.RegisterRoutedEvent("SelectedObjectsChanged",
                    RoutingStrategy.Bubble, typeof(RoutedEventHandler),
                                        typeof(PropertyGrid));

            // A plain bool with default false. The CLR wrapper writes it with SetCurrentValue.
            AlwaysTabIntoEditorProperty =
                DependencyProperty.Register("AlwaysTabIntoEditor",
                    typeof(bool), typeof(PropertyGrid),
                    new UIPropertyMetadata(false));
            BrowsableAttributesProperty =
                DependencyProperty.Register("BrowsableAttributes",
                    typeof(AttributeCollection), typeof(PropertyGrid),
                    new UIPropertyMetadata(null));
            // Reuses the editor's dependency property through AddOwner, so the grid and its
            // editors share one property identity, and its default comes from the editor's
            // registration.
            CommitOnValueChangedProperty =
                PropertyGridEditor.CommitOnValueChangedProperty.AddOwner(
                    typeof(PropertyGrid));
            // The change callback hands the old and new values, cast to IList<PropertyDefinition>,
            // to UpdateCustomPropertyDefinitions. That method unhooks and clears the old set and
            // copies the new one into PropertyDefinitions.
            CustomPropertyDefinitionsProperty =
                DependencyProperty.Register("CustomPropertyDefinitions",
                    typeof(ICollection<PropertyDefinition>),
                    typeof(PropertyGrid),
                    new PropertyMetadata(null,
                        (d, e) => ((PropertyGrid)d).UpdateCustomPropertyDefinitions(
                            (IList<PropertyDefinition>)e.OldValue,
                            (IList<PropertyDefinition>)e.NewValue)));
            // Shared with PropertyGridEditor through AddOwner, like CommitOnValueChanged.
            ErrorNotificationProperty = PropertyGridEditor.ErrorNotificationProperty.AddOwner(
                    typeof(PropertyGrid));
            // Defaults to LeftMargin. No change callback is registered, so consumers read the
            // value directly.
            ExpanderAlignmentProperty =
                DependencyProperty.Register("ExpanderAlignment",
                    typeof(PropertyGridExpanderAlignment),
                    typeof(PropertyGrid),
                    new PropertyMetadata(PropertyGridExpanderAlignment.
                        LeftMargin));
            // Every change of the filter text, including one typed into the search box, runs
            // ApplyFilter, which installs or removes DoFilter on the default view and refreshes
            // it.
            FilterProperty = DependencyProperty.Register("Filter",
                typeof(string), typeof(PropertyGrid),
                new PropertyMetadata(null,
                    (d, e) => ((PropertyGrid)d).ApplyFilter((string)e.OldValue, (string)e.NewValue)));
            // Defaults to 0.5. The CLR wrapper carries DoubleWithAutoTypeConverter for string
            // conversion in markup.
            FirstColumnWidthProperty =
                DependencyProperty.Register("FirstColumnWidth",
                    typeof(double), typeof(PropertyGrid),
                    new UIPropertyMetadata(0.5D));
            IgnoredCategoriesProperty =
                DependencyProperty.Register("IgnoredCategories",
                    typeof(IList<string>), typeof(PropertyGrid),
                    new UIPropertyMetadata(null));
            IgnoredPropertiesProperty =
                DependencyProperty.Register("IgnoredProperties",
                    typeof(IList<string>), typeof(PropertyGrid),
                    new UIPropertyMetadata(null));
            // Defaults to 20.0.
            InnerLeftMarginProperty =
                DependencyProperty.Register("InnerLeftMargin",
                    typeof(double), typeof(PropertyGrid),
                    new UIPropertyMetadata(20.0));
            // Registered read-only with default false, so only code holding the key can change it.
            IsActivePropertyKey =
                DependencyProperty.RegisterReadOnly("IsActive", typeof(bool),
                    typeof(PropertyGrid),
                    new PropertyMetadata(false));
            IsActiveProperty = IsActivePropertyKey.DependencyProperty;
            // Defaults to true. No change callback is registered.
            IsSelectionFocusAwareProperty =
                DependencyProperty.Register("IsSelectionFocusAware",
                    typeof(bool), typeof(PropertyGrid),
                    new PropertyMetadata(true));
            IsLockedProperty = DependencyProperty.Register("IsLocked",
                typeof(bool), typeof(PropertyGrid),
                new UIPropertyMetadata(false));
            // When a new menu has no DataContext of its own, the callback passes the menu's
            // DataContextProperty, this grid and SelectedPropertyProperty to the Bind helper in
            // OneWay mode. A menu that already carries a DataContext is left as it is. A null
            // value does nothing.
            PropertyItemContextMenuProperty =
                DependencyProperty.Register("PropertyItemContextMenu",
                    typeof(ContextMenu),
                    typeof(PropertyGrid),
                    new UIPropertyMetadata(null,
                        (d, e) =>
                        {
                            ContextMenu menu = e.NewValue as ContextMenu;
                            if (menu != null && menu.DataContext == null)
                            {
                                menu.Bind(FrameworkElement.DataContextProperty, d,
                                    SelectedPropertyProperty, BindingMode.OneWay);
                            }
                        }));
            // Optional validator object, default null. Nothing in this class reads it.
            PropertyValidatorProperty =
                DependencyProperty.Register("PropertyValidator",
                    typeof(IPropertyGridPropertyValidator),
                    typeof(PropertyGrid),
                    new PropertyMetadata(null));
            // Every change goes through SelectedObjectValueChanged, which raises the routed event
            // and queues a default-property selection.
            SelectedObjectProperty =
                DependencyProperty.Register("SelectedObject", typeof(object),
                    typeof(PropertyGrid),
                    new UIPropertyMetadata(null,
                        (d, e) => ((PropertyGrid)d).SelectedObjectValueChanged(e.OldValue, e.NewValue)));
            // Declared as IList, while the callback passes the new value on as an IEnumerable to
            // SelectedObjectsValueChanged.
            SelectedObjectsProperty =
                DependencyProperty.Register("SelectedObjects", typeof(IList),
                    typeof(PropertyGrid),
                    new PropertyMetadata(null,
                        (d, e) => ((PropertyGrid)d).SelectedObjectsValueChanged(
                            (IList)e.OldValue, (IEnumerable)e.NewValue)));
            // Each change runs SelectedPropertyValueChanged, which clears IsSelected and the
            // shared context menu on the old property and sets them on the new one.
            SelectedPropertyProperty =
                DependencyProperty.Register("SelectedProperty",
                    typeof(PropertyGridProperty),
                    typeof(PropertyGrid),
                    new UIPropertyMetadata(null,
                        (d, e) => ((PropertyGrid)d).SelectedPropertyValueChanged(
                            (PropertyGridProperty)e.OldValue, (PropertyGridProperty)e.NewValue)));
            // Shared with PropertyGridItem through AddOwner.
            ShowAdvancedPropertiesButtonProperty =
                PropertyGridItem.ShowAdvancedPropertiesButtonProperty.
                    AddOwner(typeof(PropertyGrid));
            // Uses the PropertyMetadata constructor that takes only a callback, so the default is
            // false. Any change reloads the property list.
            ShowAttachedDependencyPropertiesProperty =
                DependencyProperty.Register("ShowAttachedDependencyProperties",
                    typeof(bool), typeof(PropertyGrid),
                    new PropertyMetadata((d, e) => ((PropertyGrid)d).Properties.Load()));
            // Defaults to true. Toggling it, including through the category sort button's binding,
            // rebuilds the sort and group descriptions.
            ShowCategoriesProperty =
                DependencyProperty.Register("ShowCategories", typeof(bool),
                    typeof(PropertyGrid),
                    new PropertyMetadata(true, (d, e) => ((PropertyGrid)d).UpdateGrouping()));
            ShowHelpPanelProperty =
                DependencyProperty.Register("ShowHelpPanel", typeof(bool),
                    typeof(PropertyGrid),
                    new PropertyMetadata(true));
            // Default false. Any change reloads Properties so read-only entries are added or
            // dropped.
            ShowReadOnlyPropertiesProperty =
                DependencyProperty.Register("ShowReadOnlyProperties",
                    typeof(bool), typeof(PropertyGrid),
                    new PropertyMetadata((d, e) => ((PropertyGrid)d).Properties.Load()));
            // Defaults to false. The callback adds or removes the search box and its separator in
            // ToolBarItems.
            ShowSearchBoxProperty =
                DependencyProperty.Register("ShowSearchBox", typeof(bool),
                    typeof(PropertyGrid),
                    new PropertyMetadata(false,
                        (d, e) => ((PropertyGrid)d).UpdateSearchBoxVisibility((bool)e.NewValue)));
            // Defaults to true. Any change reloads Properties.
            ShowSubPropertiesProperty =
                DependencyProperty.Register("ShowSubProperties", typeof(bool),
                    typeof(PropertyGrid),
                    new PropertyMetadata(true,
                        (d, e) => ((PropertyGrid)d).Properties.Load()));
            ShowToolTipsProperty =
                DependencyProperty.Register("ShowToolTips", typeof(bool),
                    typeof(PropertyGrid),
                    new PropertyMetadata(true));
            ShowToolBarProperty = DependencyProperty.Register("ShowToolBar",
                typeof(bool), typeof(PropertyGrid), new PropertyMetadata(true));
            // Pushes the new value to VisualStyleManager.SetVisualStyle for this element. The
            // resulting style change reaches UpdateVisualStyle through the VisualStyleChanged
            // subscription made in OnApplyTemplate.
            VisualStyleProperty =
                DependencyProperty.Register("VisualStyle", typeof(VisualStyle),
                    typeof(PropertyGrid),
                    new PropertyMetadata(VisualStyle.Default,
                        (d, e) => VisualStyleManager.SetVisualStyle(d, (VisualStyle)e.NewValue)));
            // Points the default style key at this type, so the theme style keyed by PropertyGrid
            // supplies the template.
            DefaultStyleKeyProperty.OverrideMetadata(typeof(PropertyGrid),
                new FrameworkPropertyMetadata(typeof(PropertyGrid)));
        }

        /// <summary>
        /// Backing field for MaxSubPropertyLevel. The setter stores any value without a range
        /// check.
        /// </summary>
        private int _maxSubPropertyLevel = 8;

        /// <summary>
        /// Selected is handled only when not already handled. Unselected is also handled when
        /// marked handled (the third argument is true), so SelectedProperty is cleared even if an
        /// item marks the event handled. The menu is created here so the property's change callback
        /// can bind it.
        /// </summary>
        public PropertyGrid()
        {
            AddHandler(PropertyGridItem.SelectedEvent,
                new RoutedEventHandler(PropertyItemSelected));
            AddHandler(PropertyGridItem.UnselectedEvent,
                new RoutedEventHandler(PropertyItemUnselected), true);
            PropertyItemContextMenu = CreatePropertyItemContextMenu();
        }

        /// <summary>
        /// Wraps the routed event so plain CLR handlers can attach. Handlers run when
        /// SelectedObject changes.
        /// </summary>
        public event RoutedEventHandler SelectedObjectChanged
        {
            add { AddHandler(SelectedObjectChangedEvent, value); }
            remove { RemoveHandler(SelectedObjectChangedEvent, value); }
        }

        /// <summary>
        /// Raised when new SelectedObjects contain items, and again after each coalesced refresh of
        /// the list's contents.
        /// </summary>
        public event RoutedEventHandler SelectedObjectsChanged
        {
            add { AddHandler(SelectedObjectsChangedEvent, value); }
            remove { RemoveHandler(SelectedObjectsChangedEvent, value); }
        }

        /// <summary>
        /// Never returns null. The first read builds the collection with a reference to this grid.
        /// </summary>
        [Browsable(false)]
        public PropertyGridPropertyCollection Properties
        {
            get
            {
                if (_properties == null)
                {
                    _properties = new PropertyGridPropertyCollection(this);
                }

                return _properties;
            }
        }

        [Browsable(false)]
        public EditorDescriptorSet DefaultEditorDescriptors
        {
            get
            {
                if (_defaultEditorDescriptors == null)
                {
                    _defaultEditorDescriptors = new EditorDescriptorSet();
                }

                return _defaultEditorDescriptors;
            }
            set { _defaultEditorDescriptors = value; }
        }

        /// <summary>
        /// The handler is attached before the built-in definition is added, so that definition also
        /// becomes a logical child of the grid.
        /// </summary>
        [Browsable(false)]
        public PropertyDefinitionCollection PropertyDefinitions
        {
            get
            {
                if (_propertyDefinitions == null)
                {
                    _propertyDefinitions = new PropertyDefinitionCollection();
                    _propertyDefinitions.CollectionChanged +=
                        PropertyDefinitionsCollectionChanged;
                    // Built-in definition for string with ShowSubPropertiesOverride false.
                    // UpdateCustomPropertyDefinitions adds an identical entry back after it clears
                    // the collection.
                    _propertyDefinitions.Add(new PropertyDefinition()
                    {
                        TargetPropertyType = typeof(string),
                        ShowSubPropertiesOverride = false
                    });
                }

                return _propertyDefinitions;
            }
        }

        /// <summary>
        /// AddSortButtons reads ToolBarItems again. Because the field is assigned first, it gets
        /// this same instance instead of recursing, and the two sort buttons are the first items.
        /// </summary>
        [Browsable(false)]
        public ObservableCollection<object> ToolBarItems
        {
            get
            {
                if (_toolBarItems == null)
                {
                    _toolBarItems = new ObservableCollection<object>();
                    AddSortButtons();
                }

                return _toolBarItems;
            }
        }

        /// <summary>
        /// Null until OnApplyTemplate finds the part. FindContainer checks for that and returns
        /// null.
        /// </summary>
        [Browsable(false)]
        public PropertyGridItemsControl PropertyItemsControl
        {
            get { return _propertyItemsControl; }
            private set { _propertyItemsControl = value; }
        }

        [Browsable(true)]
        [Category("PropertyGrid")]
        [Description("Sets the maximum sub level when ShowSubProperties is true. Default value of 8 prevents potential infinite recursion.")]
        public int MaxSubPropertyLevel
        {
            get { return _maxSubPropertyLevel; }
            set { _maxSubPropertyLevel = value; }
        }

        /// <summary>
        /// Written with SetCurrentValue, so a binding or style value on the property stays in
        /// place. FirstColumnWidth, IsLocked, CommitOnValueChanged and PropertyItemContextMenu use
        /// the same approach, while the other wrappers use SetValue and so set a local value.
        /// </summary>
        public bool AlwaysTabIntoEditor
        {
            get { return (bool)GetValue(AlwaysTabIntoEditorProperty); }
            set { SetCurrentValue(AlwaysTabIntoEditorProperty, value); }
        }

        [Browsable(true)]
        [Category("PropertyGrid")]
        [Description("An attribute collection which when set is used in call to TypeDescriptor.GetProperties")]
        public AttributeCollection BrowsableAttributes
        {
            get { return (AttributeCollection)GetValue(BrowsableAttributesProperty); }
            set { SetValue(BrowsableAttributesProperty, value); }
        }

        public bool CommitOnValueChanged
        {
            get
            {
                return (bool)GetValue(CommitOnValueChangedProperty);
            }
            set
            {
                SetCurrentValue(CommitOnValueChangedProperty, value);
            }
        }

        /// <summary>
        /// Setting a new list replaces the previously copied custom definitions. An observable list
        /// is then mirrored item by item as it changes.
        /// </summary>
        [Browsable(true)]
        [Category("PropertyGrid")]
        [Description("A bindable collection of PropertyDefinitions which are added to the the property grid's PropertyDefinitions list.")]
        public IList<PropertyDefinition> CustomPropertyDefinitions
        {
            get
            {
                return (IList<PropertyDefinition>)GetValue(CustomPropertyDefinitionsProperty);
            }
            set
            {
                SetValue(CustomPropertyDefinitionsProperty, value);
            }
        }

        [Browsable(true)]
        [Category("PropertyGrid")]
        [Description("Determines how validation errors are reported to the user.")]
        public ValidationErrorNotificationType ErrorNotification
        {
            get
            {
                return (ValidationErrorNotificationType)GetValue(ErrorNotificationProperty);
            }
            set
            {
                SetValue(ErrorNotificationProperty, value);
            }
        }

        [Browsable(true)]
        [Category("PropertyGrid")]
        [Description("Specifies whethehr expander buttons for sub properties are aligned in a single column or indented according to the sub property's level in the hierarchy.")]
        public PropertyGridExpanderAlignment ExpanderAlignment
        {
            get { return (PropertyGridExpanderAlignment)GetValue(ExpanderAlignmentProperty); }
            set { SetValue(ExpanderAlignmentProperty, value); }
        }

        /// <summary>
        /// Blank or whitespace text removes filtering. Other text keeps properties whose display
        /// name contains it, ignoring case.
        /// </summary>
        [Browsable(true)]
        [Category("PropertyGrid")]
        [Description("A string by which to filter properties. If a property's display name contains the filter string, then the property will be displayed.")]
        public string Filter
        {
            get { return (string)GetValue(FilterProperty); }
            set { SetValue(FilterProperty, value); }
        }

        [TypeConverter(typeof(DoubleWithAutoTypeConverter))]
        public double FirstColumnWidth
        {
            get { return (double)GetValue(FirstColumnWidthProperty); }
            set { SetCurrentValue(FirstColumnWidthProperty, value); }
        }

        [Browsable(true)]
        [Category("PropertyGrid")]
        [Description("A list of names of categories to leave out of the property grid.")]
        public IList<string> IgnoredCategories
        {
            get { return (IList<string>)GetValue(IgnoredCategoriesProperty); }
            set { SetValue(IgnoredCategoriesProperty, value); }
        }

        [Browsable(true)]
        [Category("PropertyGrid")]
        [Description("A list of the the names of properties to leave out of the property grid.")]
        public IList<string> IgnoredProperties
        {
            get { return (IList<string>)GetValue(IgnoredPropertiesProperty); }
            set { SetValue(IgnoredPropertiesProperty, value); }
        }

        [Browsable(true)]
        [Category("PropertyGrid")]
        [Description("The width of the space between the property grid's left and the beginning of the item headers. This area is where the expand buttons are located.")]
        public double InnerLeftMargin
        {
            get { return (double)GetValue(InnerLeftMarginProperty); }
            set { SetValue(InnerLeftMarginProperty, value); }
        }

        /// <summary>
        /// Reflects keyboard focus within the grid, kept true while a context menu is opening. The
        /// private setter writes through the read-only key.
        /// </summary>
        [Browsable(false)]
        public bool IsActive
        {
            get { return (bool)GetValue(IsActiveProperty); }
            private set { SetValue(IsActivePropertyKey, value); }
        }

        [Browsable(true)]
        [Category("PropertyGrid")]
        [Description("When true, the selected item's highlight color is a different color when the property grid does not have focus.")]
        public bool IsSelectionFocusAware
        {
            get { return (bool)GetValue(IsSelectionFocusAwareProperty); }
            set { SetValue(IsSelectionFocusAwareProperty, value); }
        }

        [Browsable(true)]
        [Category("PropertyGrid")]
        [Description("When true, none of the properties are editable.")]
        public bool IsLocked
        {
            get { return (bool)GetValue(IsLockedProperty); }
            set { SetCurrentValue(IsLockedProperty, value); }
        }

        [Browsable(false)]
        public ContextMenu PropertyItemContextMenu
        {
            get { return (ContextMenu)GetValue(PropertyItemContextMenuProperty); }
            set { SetCurrentValue(PropertyItemContextMenuProperty, value); }
        }

        [Browsable(false)]
        public IPropertyGridPropertyValidator PropertyValidator
        {
            get { return (IPropertyGridPropertyValidator)GetValue(PropertyValidatorProperty); }
            set { SetValue(PropertyValidatorProperty, value); }
        }

        [Browsable(true)]
        [Category("PropertyGrid")]
        [Description("The object which the property grid is bound to and who's properties are being edited.")]
        public object SelectedObject
        {
            get { return GetValue(SelectedObjectProperty); }
            set { SetValue(SelectedObjectProperty, value); }
        }

        /// <summary>
        /// When the list raises collection-change notifications, its changes are observed and
        /// coalesced into one refresh per dispatcher turn.
        /// </summary>
        [Browsable(false)]
        public IList SelectedObjects
        {
            get { return (IList)GetValue(SelectedObjectsProperty); }
            set { SetValue(SelectedObjectsProperty, value); }
        }

        /// <summary>
        /// Kept in step with item containers: PropertyItemSelected and PropertyItemUnselected write
        /// it, and its change callback sets IsSelected on the properties.
        /// </summary>
        [Browsable(false)]
        public PropertyGridProperty SelectedProperty
        {
            get { return (PropertyGridProperty)GetValue(SelectedPropertyProperty); }
            set { SetValue(SelectedPropertyProperty, value); }
        }

        [Browsable(true)]
        [Category("PropertyGrid")]
        [Description("Specifies whether the built-in advanced properties button is shown.")]
        public bool ShowAdvancedPropertiesButton
        {
            get { return (bool)GetValue(ShowAdvancedPropertiesButtonProperty); }
            set { SetValue(ShowAdvancedPropertiesButtonProperty, value); }
        }

        [Browsable(true)]
        [Category("PropertyGrid")]
        [Description("Specifies whether attached dependency properties should be shown.")]
        public bool ShowAttachedDependencyProperties
        {
            get { return (bool)GetValue(ShowAttachedDependencyPropertiesProperty); }
            set { SetValue(ShowAttachedDependencyPropertiesProperty, value); }
        }

        [Browsable(true)]
        [Category("PropertyGrid")]
        [Description("Specifies whether properties are displayed in categories.")]
        public bool ShowCategories
        {
            get { return (bool)GetValue(ShowCategoriesProperty); }
            set { SetValue(ShowCategoriesProperty, value); }
        }

        [Browsable(true)]
        [Category("PropertyGrid")]
        [Description("Specifies whether the help panel is shown.")]
        public bool ShowHelpPanel
        {
            get { return (bool)GetValue(ShowHelpPanelProperty); }
            set { SetValue(ShowHelpPanelProperty, value); }
        }

        [Browsable(true)]
        [Category("PropertyGrid")]
        [Description("Specifies whether read-only properties are shown.")]
        public bool ShowReadOnlyProperties
        {
            get { return (bool)GetValue(ShowReadOnlyPropertiesProperty); }
            set { SetValue(ShowReadOnlyPropertiesProperty, value); }
        }

        [Browsable(true)]
        [Category("PropertyGrid")]
        [Description("Specifies whether the search box is shown.")]
        public bool ShowSearchBox
        {
            get { return (bool)GetValue(ShowSearchBoxProperty); }
            set { SetValue(ShowSearchBoxProperty, value); }
        }

        [Browsable(true)]
        [Category("PropertyGrid")]
        [Description("Specifies whether sub properties are included.")]
        public bool ShowSubProperties
        {
            get { return (bool)GetValue(ShowSubPropertiesProperty); }
            set { SetValue(ShowSubPropertiesProperty, value); }
        }

        [Browsable(true)]
        [Category("PropertyGrid")]
        [Description("Specifies whether the default tool tips should be shown.")]
        public bool ShowToolTips
        {
            get { return (bool)GetValue(ShowToolTipsProperty); }
            set { SetValue(ShowToolTipsProperty, value); }
        }

        [Browsable(true)]
        [Category("PropertyGrid")]
        [Description("Specifies whether to show the tool bar.")]
        public bool ShowToolBar
        {
            get { return (bool)GetValue(ShowToolBarProperty); }
            set { SetValue(ShowToolBarProperty, value); }
        }

        [Browsable(true)]
        [Category("PropertyGrid")]
        [Description("Specifies the Visual Style.")]
        public VisualStyle VisualStyle
        {
            get { return (VisualStyle)GetValue(VisualStyleProperty); }
            set { SetValue(VisualStyleProperty, value); }
        }

        /// <summary>
        /// Order matters. The items control must be found before grouping and loading can touch it,
        /// and the search box is added before any loading so that ToolBarItems, with its sort
        /// buttons, exists first.
        /// </summary>
        public override void OnApplyTemplate()
        {
            base.OnApplyTemplate();
            // First tries the named template part, then falls back to searching the visual tree
            // for the first descendant of that type.
            PropertyItemsControl =
                GetTemplateChild("PropertyItemsControl") as
                    PropertyGridItemsControl;
            if (PropertyItemsControl == null)
            {
                PropertyItemsControl =
                    this.GetFirstDescendent<PropertyGridItemsControl>();
            }

            // Without an items control the grid cannot show anything, so template application
            // fails with an exception instead of continuing.
            if (PropertyItemsControl == null)
            {
                throw new ArgumentNullException("An instance of PropertyGridItemsControl must be present in the Template.");
            }

            // AddSearchBox returns early when a box named SearchBox is already present, so
            // applying the template again adds no second box.
            if (ShowSearchBox)
            {
                AddSearchBox();
            }

            UpdateGrouping();
            // If the grid is already loaded, properties load at once. Otherwise loading waits for
            // the Loaded event, and PropertyGridLoaded stays subscribed for later Loaded events
            // too.
            if (IsLoaded)
            {
                LoadProperties();
            }
            else
            {
                Loaded += PropertyGridLoaded;
            }

            // Applies the current style now, then subscribes so that later style changes announced
            // by VisualStyleManager rerun UpdateVisualStyle.
            UpdateVisualStyle();
            VisualStyleManager.VisualStyleChanged.AddHandler(VisualStyleManagerVisualStyleChanged);
        }

        /// <summary>
        /// IsActive follows focus within the grid. Example: a right-click sets _contextMenuOpening;
        /// if focus then leaves the grid, e.NewValue is false but IsActive stays true; the flag is
        /// reset, and the next focus change decides on its own.
        /// </summary>
        protected override void OnIsKeyboardFocusWithinChanged(DependencyPropertyChangedEventArgs e)
        {
            base.OnIsKeyboardFocusWithinChanged(e);
            IsActive = (bool) e.NewValue || _contextMenuOpening;
            _contextMenuOpening = false;
        }

        protected override void OnContextMenuOpening(ContextMenuEventArgs e)
        {
            base.OnContextMenuOpening(e);
            _contextMenuOpening = true;
        }

        /// <summary>
        /// Virtual so subclasses can add work or suppress the event. The base version raises the
        /// bubbling SelectedObjectChanged with this grid as the source.
        /// </summary>
        protected virtual void OnSelectedObjectChanged()
        {
            RoutedEventArgs args = new RoutedEventArgs(SelectedObjectChangedEvent,
                this);
            RaiseEvent(args);
        }

        protected virtual void OnSelectedObjectsChanged()
        {
            RoutedEventArgs args =
                new RoutedEventArgs(SelectedObjectsChangedEvent, this);
            RaiseEvent(args);
        }

        /// <summary>
        /// Looks for the container of a property: first among top-level containers, then by asking
        /// each realized top-level item to search below it. Returns null before the template is
        /// applied.
        /// </summary>
        public PropertyGridItem FindContainer(PropertyGridProperty property,
            bool waitForContainersToLoad = false)
        {
            int attempt = 0;
            PropertyGridItem container = null;
            if (PropertyItemsControl == null)
            {
                return null;
            }

            // Makes at most two passes. Without waiting, the first null result ends the loop. With
            // waiting, a failed first pass waits for ContextIdle, attempt becomes 1 and a second
            // pass runs; if that also fails, attempt becomes 2 and the loop stops with null.
            do
            {
                container =
                    PropertyItemsControl.ItemContainerGenerator.
                        ContainerFromItem(property) as PropertyGridItem;
                if (container == null)
                {
                    // A property with no top-level container may belong to a nested sub-property
                    // row, so each realized item is asked in turn, and the first hit wins.
                    foreach (
                        PropertyGridItem propertyGridItem in
                            GetPropertyGridItems())
                    {
                        container = propertyGridItem.FindContainer(property);
                        if (container != null)
                        {
                            break;
                        }
                    }
                }

                // Waiting at ContextIdle lets the dispatcher finish pending layout and container
                // generation before the retry.
                if (container == null & waitForContainersToLoad)
                {
                    DispatcherHelper.WaitForPriority(DispatcherPriority.ContextIdle);
                }
            } while ((container == null & waitForContainersToLoad) && ++attempt == 1);

            return container;
        }

        /// <summary>
        /// A lazy iterator: nothing runs until it is enumerated. It walks Items by index and yields
        /// the containers that exist, skipping unrealized ones.
        /// </summary>
        public IEnumerable<PropertyGridItem>
            GetPropertyGridItems(
            bool waitForContainersToLoad = false)
        {
            bool isWaited = false;
            for (int index = 0; index < PropertyItemsControl.Items.Count; index++)
            {
                PropertyGridItem item =
                    PropertyItemsControl.ItemContainerGenerator.
                        ContainerFromIndex(index) as PropertyGridItem;
                // Only the first missing container triggers a dispatcher wait. Example: with ten
                // items and containers 3 and 7 missing, it waits once at 3 and retries it, and 7
                // is skipped without waiting.
                if (item == null & waitForContainersToLoad && !isWaited)
                {
                    isWaited = true;
                    DispatcherHelper.WaitForPriority(DispatcherPriority.ContextIdle);
                    item =
                        PropertyItemsControl.ItemContainerGenerator.
                            ContainerFromIndex(index) as PropertyGridItem;
                }

                if (item == null)
                {
                    continue;
                }

                yield return item;
            }
        }

        /// <summary>
        /// Returns the last container in the run of items that share the given item's category,
        /// scanning forward through Items, or null for a sub-property. The scan relies on Items
        /// being ordered by category, which UpdateGrouping sets up when ShowCategories is true.
        /// </summary>
        internal PropertyGridItem FindLastItemInCategory(PropertyGridItem item)
        {
            if (item.Property.IsSubProperty)
            {
                return null;
            }

            int index =
                PropertyItemsControl.Items.
                    IndexOf(item.Property);
            PropertyGridItem last = item;
            // Example: with A and B in category X and C in category Y, starting at A (index 0), B
            // matches and becomes last, then C differs, so B is returned. A null container does
            // not end the scan; it becomes last, so the result is null when the run ends on an
            // unrealized item.
            while (index < PropertyItemsControl.Items.Count - 1)
            {
                PropertyGridItem next =
                    PropertyItemsControl.ItemContainerGenerator.
                        ContainerFromIndex(index + 1) as PropertyGridItem;
                if (next != null && next.Property.Category != item.Property.Category)
                {
                    return last;
                }

                index++;
                last = next;
            }

            return last;
        }

        /// <summary>
        /// Does nothing until there is a selected object or object list. After loading, it selects
        /// a default property, or reapplies the current one with a null old value so its IsSelected
        /// flag and context menu reach the freshly loaded containers.
        /// </summary>
        private void LoadProperties()
        {
            if (SelectedObject != null || SelectedObjects != null)
            {
                Properties.Load();
                if (SelectedProperty == null)
                {
                    SelectDefaultProperty();
                }
                else
                {
                    SelectedPropertyValueChanged(null, SelectedProperty);
                }
            }
        }

        /// <summary>
        /// Rebuilds PropertyDefinitions from a custom list. When an old list exists, every
        /// definition, including ones added by other code and the built-in string entry, is removed
        /// as a logical child and cleared before the built-in entry is added again.
        /// </summary>
        private void UpdateCustomPropertyDefinitions(IList<PropertyDefinition> oldDefinitions,
            IList<PropertyDefinition> newDefinitions)
        {
            if (oldDefinitions != null)
            {
                INotifyCollectionChanged notifyCollectionChanged =
                    oldDefinitions as INotifyCollectionChanged;
                if (notifyCollectionChanged != null)
                {
                    notifyCollectionChanged.CollectionChanged -= CustomPropertyDefinitionsCollectionChanged;
                }

                // Logical children are removed by hand before Clear, because Clear raises a Reset
                // notification that PropertyDefinitionsCollectionChanged does not handle.
                foreach (PropertyDefinition definition in PropertyDefinitions)
                {
                    RemoveLogicalChild(definition);
                }

                PropertyDefinitions.Clear();
                // The built-in string definition is put back after the clear.
                PropertyDefinitions.Add(new PropertyDefinition()
                {
                    TargetPropertyType = typeof(string),
                    ShowSubPropertiesOverride = false
                });
            }

            // Each Add raises an Add notification, so PropertyDefinitionsCollectionChanged makes
            // every copied definition a logical child. OfType also skips null entries.
            if (newDefinitions != null)
            {
                foreach (PropertyDefinition definition in newDefinitions.OfType<PropertyDefinition>())
                {
                    PropertyDefinitions.Add(definition);
                }

                INotifyCollectionChanged notifyCollectionChanged =
                    newDefinitions as INotifyCollectionChanged;
                if (notifyCollectionChanged != null)
                {
                    notifyCollectionChanged.CollectionChanged += CustomPropertyDefinitionsCollectionChanged;
                }
            }
        }

        /// <summary>
        /// Add and Remove on the custom list are mirrored one item at a time. Any other action,
        /// such as Replace, Move or Reset, rebuilds from the whole current list, passing it as both
        /// the old and new value so its handler is detached and attached again.
        /// </summary>
        private void CustomPropertyDefinitionsCollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            if (e.Action == NotifyCollectionChangedAction.Add)
            {
                foreach (PropertyDefinition definition in e.NewItems.OfType<PropertyDefinition>())
                {
                    PropertyDefinitions.Add(definition);
                }
            }
            else if (e.Action == NotifyCollectionChangedAction.Remove)
            {
                foreach (PropertyDefinition definition in e.OldItems.OfType<PropertyDefinition>())
                {
                    PropertyDefinitions.Remove(definition);
                }
            }
            else
            {
                UpdateCustomPropertyDefinitions(CustomPropertyDefinitions, CustomPropertyDefinitions);
            }
        }

        /// <summary>
        /// Works on the default view of Properties, the same view UpdateGrouping configures.
        /// DoFilter reads Filter on every call, so once attached it only needs Refresh for new
        /// text, and blank text detaches it instead.
        /// </summary>
        private void ApplyFilter(string oldFilter, string newFilter)
        {
            var view = CollectionViewSource.GetDefaultView(Properties);
            if (!string.IsNullOrWhiteSpace(newFilter))
            {
                if (view.Filter == null)
                {
                    view.Filter = DoFilter;
                }
            }
            else
            {
                view.Filter = null;
            }

            view.Refresh();
        }

        /// <summary>
        /// Called from the ShowSearchBox change callback with the new value.
        /// </summary>
        private void UpdateSearchBoxVisibility(bool show)
        {
            if (show)
            {
                AddSearchBox();
            }
            else
            {
                RemoveSearchBox();
            }
        }

        /// <summary>
        /// Finds the separator and the box by the names AddSearchBox gives them and removes
        /// whichever are present. Reading ToolBarItems creates the collection, with its sort
        /// buttons, if it does not exist yet.
        /// </summary>
        private void RemoveSearchBox()
        {
            var sb = ToolBarItems;
            if (sb == null)
            {
                return;
            }

            Separator separator = sb.OfType<Separator>().Where(item => item.Name == "SearchBoxSeparator").FirstOrDefault();
            if (separator != null)
            {
                sb.Remove(separator);
            }

            TextBox textBox = sb.OfType<TextBox>().Where(item => item.Name == "SearchBox").FirstOrDefault();
            if (textBox != null)
            {
                sb.Remove(textBox);
            }
        }

        /// <summary>
        /// Appends a named separator and a search TextBox to the tool bar, doing nothing when a box
        /// named SearchBox is already there. The separator and box are found again by these names
        /// in RemoveSearchBox.
        /// </summary>
        private void AddSearchBox()
        {
            var toolbarItems = ToolBarItems;
            if (toolbarItems == null)
            {
                return;
            }

            TextBox textBox =
                toolbarItems
                    .OfType<TextBox>().Where(item => item.Name == "SearchBox")
                    .FirstOrDefault();
            if (textBox != null)
            {
                return;
            }

            toolbarItems.Add(new Separator
            {
                Name = "SearchBoxSeparator"
            });
            // FindResource throws when SearchTextBoxStyleKey cannot be resolved from this grid, so
            // the theme has to supply that style before the box is added.
            TextBox searchBox = new TextBox
            {
                Name = "SearchBox",
                HorizontalAlignment = HorizontalAlignment.Stretch,
                Style = FindResource(SearchTextBoxStyleKey) as Style,
                ContextMenu = null
            };
            // Every keystroke writes the whole text to Filter, which runs ApplyFilter and
            // refreshes the view.
            searchBox.TextChanged += (sender, e) => Filter = searchBox.Text;
            toolbarItems.Add(searchBox);
        }

        /// <summary>
        /// Adds two radio buttons for category and alphabetical order. Only the category button is
        /// tied, two-way, to ShowCategories through the Bind helper. Checking the other button
        /// unchecks it through the shared group, which sets ShowCategories false and drops
        /// grouping.
        /// </summary>
        private void AddSortButtons()
        {
            var toolbarItems = ToolBarItems;
            // Radio groups are scoped by name within a visual root. Adding this instance's hash
            // code keeps the buttons of two grids in one window from unchecking each other.
            string grName = string.Format("SortBy{0}", GetHashCode());
            RadioButton showCategories = new RadioButton
            {
                GroupName = grName,
                Content = CreateImage("pack://application:,,,/SpreadSheetDesigner;component/DevComponents/DevComponents.WPF.Controls/Themes/Images/CategorySort.png"),
                HorizontalAlignment = HorizontalAlignment.Left
            };

            showCategories.Bind(ToggleButton.IsCheckedProperty, this, "ShowCategories", BindingMode.TwoWay);
            RadioButton showAlphabetical = new RadioButton
            {
                GroupName = grName,
                Content = CreateImage("pack://application:,,,/SpreadSheetDesigner;component/DevComponents/DevComponents.WPF.Controls/Themes/Images/AlphabeticalSort.png"),
                HorizontalAlignment = HorizontalAlignment.Left
            };
            toolbarItems.Add(showCategories);
            toolbarItems.Add(showAlphabetical);
        }

        /// <summary>
        /// Builds a 16-pixel-wide image from an absolute URI. A malformed URI throws when the Uri
        /// is constructed.
        /// </summary>
        private static Image CreateImage(string uri)
        {
            var bitmapImage = new System.Windows.Media.Imaging.BitmapImage();
            // DecodePixelWidth and UriSource must be set between BeginInit and EndInit. Decoding
            // at 16 pixels keeps only a small bitmap in memory, and Stretch None shows it at that
            // decoded size.
            bitmapImage.BeginInit();
            bitmapImage.UriSource = new Uri(uri, UriKind.Absolute);
            bitmapImage.DecodePixelWidth = 16;
            bitmapImage.EndInit();
            Image image = new Image
            {
                Source = bitmapImage,
                Width = 16,
                Stretch =
                    System.Windows.Media.Stretch.None,
                SnapsToDevicePixels = true
            };
            return image;
        }

        /// <summary>
        /// Rebuilds sorting and grouping on the default view from scratch. With categories on, it
        /// groups by Category and sorts by CategorySortString and then SortString; with them off,
        /// it sorts by SortString alone.
        /// </summary>
        private void UpdateGrouping()
        {
            ICollectionView viewSource =
                CollectionViewSource.GetDefaultView(Properties);
            viewSource.SortDescriptions.Clear();
            viewSource.GroupDescriptions.Clear();
            if (viewSource != null)
            {
                if (ShowCategories)
                {
                    viewSource.GroupDescriptions.Add(
                        new PropertyGroupDescription("Category"));
                    // The category sort key is added before SortString because the first
                    // SortDescription is the primary key. Items then stay contiguous per category,
                    // which FindLastItemInCategory relies on.
                    viewSource.SortDescriptions.Add(new SortDescription(
                        "CategorySortString", ListSortDirection.Ascending));
                }

                viewSource.SortDescriptions.Add(new SortDescription(
                    "SortString", ListSortDirection.Ascending));
            }
        }

        /// <summary>
        /// Filter predicate for the default view. Each item is cast to PropertyGridProperty, so the
        /// view may hold nothing else. Blank filter text or a null display name keeps the item.
        /// </summary>
        private bool DoFilter(object item)
        {
            PropertyGridProperty arr = (PropertyGridProperty)item;
            string filterStr = Filter;
            if (string.IsNullOrWhiteSpace(filterStr))
            {
                return true;
            }


            if (arr.DisplayName == null)
            {
                return true;
            }


            // Case-insensitive ordinal substring test. Example: filter "back" keeps "Background"
            // (match at index 0) and hides "Width" (-1).
            return arr.DisplayName.IndexOf(filterStr, StringComparison.OrdinalIgnoreCase) >= 0;
        }

        /// <summary>
        /// Raises the routed event at once, then queues SelectDefaultProperty at Render priority,
        /// so the selection is chosen after work already queued on the dispatcher.
        /// </summary>
        private void SelectedObjectValueChanged(object oldValue, object newValue)
        {
            OnSelectedObjectChanged();
            Dispatcher.BeginInvoke(new Action(SelectDefaultProperty), DispatcherPriority.Render);
        }

        private void SelectedObjectsValueChanged(IEnumerable oldObjects, IEnumerable newObjects)
        {
            // The collection-change handler moves from the old list to the new one, so only the
            // current list can queue refreshes. Lists that raise no notifications are used as they
            // are.
            if (oldObjects != null)
            {
                var notifying = oldObjects as INotifyCollectionChanged;
                if (notifying != null)
                {
                    notifying.CollectionChanged -= SelectedObjectsCollectionChanged;
                }
            }
            if (newObjects != null)
            {
                var notifying = newObjects as INotifyCollectionChanged;
                if (notifying != null)
                {
                    notifying.CollectionChanged += SelectedObjectsCollectionChanged;
                }
                // As with a single object, the default selection is queued rather than run now. A
                // null new list queues nothing.
                Dispatcher.BeginInvoke(new Action(SelectDefaultProperty), DispatcherPriority.Render);
            }
            // The routed event is raised only when the HasItems helper reports items in the new
            // value.
            if (newObjects.HasItems())
            {
                OnSelectedObjectsChanged();
            }
        }

        /// <summary>
        /// Coalesces changes. Example: adding three objects in a loop sets the flag and queues one
        /// refresh on the first add; the next two see the flag and do nothing.
        /// </summary>
        private void SelectedObjectsCollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            if (!_selectedObjectsRefreshPending)
            {
                _selectedObjectsRefreshPending = true;
                Dispatcher.BeginInvoke(new Action(RefreshSelectedObjects), DispatcherPriority.Render);
            }
        }

        /// <summary>
        /// Runs the queued refresh. The flag is cleared last, so collection changes raised from
        /// SelectedObjectsChanged handlers during this call queue no second refresh.
        /// </summary>
        private void RefreshSelectedObjects()
        {
            SelectDefaultProperty();
            OnSelectedObjectsChanged();
            _selectedObjectsRefreshPending = false;
        }

        /// <summary>
        /// Picks the property to select. First choice is the entry in Properties with the current
        /// selection's name, which carries the selection across a reload. Next is
        /// Properties.DefaultProperty, then the first visible property of the items control. The
        /// result may be null.
        /// </summary>
        private void SelectDefaultProperty()
        {
            PropertyGridProperty property = null;
            if (SelectedProperty != null)
            {
                PropertyGridProperty sameNamed =
                    Properties[SelectedProperty.Name];
                if (sameNamed != null)
                {
                    property = sameNamed;
                }
            }

            if (property == null)
            {
                property = Properties.DefaultProperty;
            }

            if (property == null && PropertyItemsControl != null)
            {
                property = PropertyItemsControl.FirstVisibleProperty;
            }

            // When the chosen object is the instance already selected, the dependency property
            // does not change and no callback runs. A same-named replacement instance does trigger
            // the callback, which moves IsSelected to it.
            SelectedProperty = property;
        }

        /// <summary>
        /// Brings the item into view even when it is already the selection. For a different item,
        /// the old property is deselected before SelectedProperty is replaced. OriginalSource has
        /// to be a PropertyGridItem, or the cast throws.
        /// </summary>
        private void PropertyItemSelected(object sender, RoutedEventArgs e)
        {
            PropertyGridItem item = (PropertyGridItem)e.OriginalSource;
            item.BringIntoView();
            if (SelectedProperty == item.Property)
            {
                return;
            }

            if (SelectedProperty != null)
            {
                SelectedProperty.IsSelected = false;
            }

            SelectedProperty = item.Property;
        }

        /// <summary>
        /// Clears the selection only when the unselected item holds the current property, so an
        /// Unselected event from an item other than the current selection is ignored.
        /// </summary>
        private void PropertyItemUnselected(object sender, RoutedEventArgs e)
        {
            PropertyGridItem item = (PropertyGridItem)e.OriginalSource;
            if (SelectedProperty == item.Property)
            {
                SelectedProperty = null;
            }
        }

        /// <summary>
        /// Also called from LoadProperties with a null old value, to reapply the state of the
        /// current property after a reload.
        /// </summary>
        private void SelectedPropertyValueChanged(PropertyGridProperty oldProperty, PropertyGridProperty newProperty)
        {
            if (oldProperty != null)
            {
                oldProperty.IsSelected = false;
                UpdateItemContextMenu(oldProperty, true);
            }

            if (newProperty != null)
            {
                newProperty.IsSelected = true;
                UpdateItemContextMenu(newProperty, false);
            }
        }

        /// <summary>
        /// Attaches or detaches the shared menu on a property's container. It does not wait for
        /// containers, so an unrealized container is left alone. The menu goes on the header
        /// presenter when there is one, otherwise on the container.
        /// </summary>
        private void UpdateItemContextMenu(PropertyGridProperty property, bool remove)
        {
            PropertyGridItem container = FindContainer(property);
            if (container == null)
            {
                return;
            }

            FrameworkElement element = container.HeaderPresenter ?? container;
            // The shared menu is attached only where no menu is set, and removed only where it is
            // the shared one, so menus assigned elsewhere stay untouched. ClearValue is used
            // rather than null, so a value from a style can come back.
            if (!remove)
            {
                if (element.ContextMenu == null)
                {
                    element.ContextMenu = PropertyItemContextMenu;
                }
            }
            else if (element.ContextMenu == PropertyItemContextMenu)
            {
                element.ClearValue(FrameworkElement.ContextMenuProperty);
            }
        }

        /// <summary>
        /// Handler subscribed in OnApplyTemplate. It reapplies the grid's style dictionary whenever
        /// VisualStyleManager reports a change.
        /// </summary>
        private void VisualStyleManagerVisualStyleChanged(object sender, EventArgs e)
        {
            UpdateVisualStyle();
        }

        /// <summary>
        /// Keeps at most one PropertyGridVisualStyleDictionary in the current styles dictionary's
        /// merged dictionaries. SingleOrDefault throws if two are present. The Default style or a
        /// missing styles dictionary leaves the merged dictionaries as they are.
        /// </summary>
        protected void UpdateVisualStyle()
        {
            VisualStylesDictionary stylesDictionary;
            VisualStyle visualStyle = VisualStyleManager.
                GetCurrentVisualStyle(this, out stylesDictionary);

            if (visualStyle == VisualStyle.Default || stylesDictionary == null)
            {
                return;
            }

            var propertyGridDict =
                stylesDictionary.MergedDictionaries.OfType
                    <PropertyGridVisualStyleDictionary>().SingleOrDefault();
            Office2010SkinColor skin =
                VisualStyleManager.GetOffice2010SkinColor(visualStyle);
            // A known skin color selects the skin-based dictionary. A dictionary of another type
            // is swapped out; an existing skin dictionary only has its SkinColor updated, so it is
            // not rebuilt on each change.
            if (skin != Office2010SkinColor.Unknown)
            {
                if (propertyGridDict != null &&
                    !(propertyGridDict is PropertyGridOffice2010Style))
                {
                    stylesDictionary.MergedDictionaries.Remove(
                        propertyGridDict);
                    propertyGridDict = null;
                }

                if (propertyGridDict == null)
                {
                    propertyGridDict = new PropertyGridOffice2010Style(skin, false);
                    stylesDictionary.MergedDictionaries.Add(propertyGridDict);
                }
                else
                {
                    ((PropertyGridOffice2010Style)propertyGridDict).SkinColor =
                        skin;
                }
            }
            else if (visualStyle == VisualStyle.VisualStudio2010)
            {
                // The second style handled here also replaces a dictionary of another type, but an
                // existing one of the right type is kept unchanged because it takes no skin.
                if (propertyGridDict != null &&
                    !(propertyGridDict is PropertyGridVS2010Style))
                {
                    stylesDictionary.MergedDictionaries.Remove(
                        propertyGridDict);
                    propertyGridDict = null;
                }

                if (propertyGridDict == null)
                {
                    propertyGridDict = new PropertyGridVS2010Style(false);
                    stylesDictionary.MergedDictionaries.Add(propertyGridDict);
                }
            }
            else if (propertyGridDict != null)
            {
                stylesDictionary.MergedDictionaries.Remove(propertyGridDict);
            }
        }

        /// <summary>
        /// Builds the shared item menu with one Reset entry. Its Command binds to ResetCommand on
        /// the inherited DataContext, which the PropertyItemContextMenu callback ties to
        /// SelectedProperty when the menu has no DataContext of its own.
        /// </summary>
        private ContextMenu CreatePropertyItemContextMenu()
        {
            MenuItem resetItem = new MenuItem()
            {
                Header = GrapeCity.Wpf.SpreadSheet.Design.Properties.Resources.PropertyGrid_Reset
            };
            Binding binding = new Binding("ResetCommand");
            resetItem.SetBinding(MenuItem.CommandProperty, binding);
            ContextMenu menu = new ContextMenu();
            menu.Items.Add(resetItem);
            return menu;
        }

        /// <summary>
        /// Keeps definitions as logical children, so they take part in the grid's logical tree.
        /// Only the first item of an Add or Remove is handled, and other actions are ignored, which
        /// is why UpdateCustomPropertyDefinitions removes children itself before clearing.
        /// </summary>
        private void PropertyDefinitionsCollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            if (e.Action == NotifyCollectionChangedAction.Add)
            {
                AddLogicalChild(e.NewItems[0]);
            }
            else if (e.Action == NotifyCollectionChangedAction.Remove)
            {
                RemoveLogicalChild(e.OldItems[0]);
            }
        }

        /// <summary>
        /// Runs the deferred load that OnApplyTemplate set up. Because the handler stays attached,
        /// each later Loaded event, such as after re-adding the grid to a tree, loads again.
        /// </summary>
        private void PropertyGridLoaded(object sender, RoutedEventArgs e)
        {
            LoadProperties();
        }
    }
}
