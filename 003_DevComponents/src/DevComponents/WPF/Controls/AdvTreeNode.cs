using System;
using System.Collections;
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
    /// A node of an AdvTree: a row showing its item (as cells, or through the tree's item template)
    /// above the nodes of its child items, which it shows while expanded.
    /// </summary>
    [TemplatePart(Name = "Header", Type = typeof(FrameworkElement))]
    [TemplatePart(Name = "Expander", Type = typeof(ToggleButton))]
    [TemplatePart(Name = "SelectionBox", Type = typeof(FrameworkElement))]
    [TemplatePart(Name = "CellPanel", Type = typeof(AdvCellPanel))]
    [DesignTimeVisible(false)]
    public class AdvTreeNode : AdvRowControl, IItemsControl
    {
        public static readonly ComponentResourceKey HorizontalRootLinePenKey = new ComponentResourceKey(typeof(AdvTreeNode), "HorizontalRootLinePenKey");
        public static readonly ComponentResourceKey VerticalRootLinePenKey = new ComponentResourceKey(typeof(AdvTreeNode), "VerticalRootLinePenKey");

        public static readonly RoutedEvent ExpandedEvent =
            EventManager.RegisterRoutedEvent("Expanded", RoutingStrategy.Bubble, typeof(RoutedEventHandler), typeof(AdvTreeNode));

        public static readonly RoutedEvent CollapsedEvent =
            EventManager.RegisterRoutedEvent("Collapsed", RoutingStrategy.Bubble, typeof(RoutedEventHandler), typeof(AdvTreeNode));

        public static readonly DependencyProperty IsExpandedProperty =
            DependencyProperty.Register("IsExpanded", typeof(bool), typeof(AdvTreeNode),
                new FrameworkPropertyMetadata(false, FrameworkPropertyMetadataOptions.BindsTwoWayByDefault,
                    (d, e) => ((AdvTreeNode)d).OnIsExpandedChanged((bool)e.NewValue)));

        public static readonly DependencyProperty IsCheckedProperty =
            DependencyProperty.Register("IsChecked", typeof(bool?), typeof(AdvTreeNode),
                new FrameworkPropertyMetadata(false, FrameworkPropertyMetadataOptions.BindsTwoWayByDefault));

        public static readonly DependencyProperty CheckBoxTypeProperty =
            DependencyProperty.Register("CheckBoxType", typeof(AdvTreeNodeCheckBoxType), typeof(AdvTreeNode),
                new FrameworkPropertyMetadata(AdvTreeNodeCheckBoxType.None));

        public static readonly DependencyProperty AlternationCountProperty =
            AdvTabularControl.AlternationCountProperty.AddOwner(typeof(AdvTreeNode));

        public static readonly DependencyProperty CanUserCollapseProperty =
            DependencyProperty.Register("CanUserCollapse", typeof(bool), typeof(AdvTreeNode), new FrameworkPropertyMetadata(true));

        public static readonly DependencyProperty IndentProperty =
            DependencyProperty.Register("Indent", typeof(double), typeof(AdvTreeNode), new FrameworkPropertyMetadata(16.0, FrameworkPropertyMetadataOptions.AffectsMeasure));

        public static readonly DependencyProperty InheritsColumnsProperty =
            DependencyProperty.Register("InheritsColumns", typeof(AdvTreeNodeInheritsColumnsMode), typeof(AdvTreeNode),
                new FrameworkPropertyMetadata(AdvTreeNodeInheritsColumnsMode.Inherits, (d, e) => ((AdvTreeNode)d).RefreshCells()));

        public static readonly DependencyProperty ChildColumnDefinitionsProperty =
            DependencyProperty.Register("ChildColumnDefinitions", typeof(ColumnDefinitionCollection), typeof(AdvTreeNode),
                new FrameworkPropertyMetadata(null));

        public static readonly DependencyProperty ItemsSourceProperty =
            DependencyProperty.Register("ItemsSource", typeof(IEnumerable), typeof(AdvTreeNode),
                new FrameworkPropertyMetadata(null, (d, e) => ((AdvTreeNode)d).Items.RefreshSource((IEnumerable)e.NewValue)));

        private static readonly DependencyPropertyKey HasItemsPropertyKey =
            DependencyProperty.RegisterReadOnly("HasItems", typeof(bool), typeof(AdvTreeNode), new FrameworkPropertyMetadata(false));

        public static readonly DependencyProperty HasItemsProperty = HasItemsPropertyKey.DependencyProperty;

        private static readonly DependencyPropertyKey HeaderContentTemplatePropertyKey =
            DependencyProperty.RegisterReadOnly("HeaderContentTemplate", typeof(DataTemplate), typeof(AdvTreeNode), new FrameworkPropertyMetadata(null));

        public static readonly DependencyProperty HeaderContentTemplateProperty = HeaderContentTemplatePropertyKey.DependencyProperty;

        private ItemsCollection _items;
        private AdvTreeNodeItemContainerManager _itemContainerManager;
        private AdvTreeNode _parentNode;
        private AdvTreeNode _pendingParentNode;
        private FrameworkElement _header;
        private RootLineAdorner _rootLineAdorner;

        static AdvTreeNode()
        {
            DefaultStyleKeyProperty.OverrideMetadata(typeof(AdvTreeNode), new FrameworkPropertyMetadata(typeof(AdvTreeNode)));
        }

        public bool IsExpanded
        {
            get { return (bool)GetValue(IsExpandedProperty); }
            set { SetValue(IsExpandedProperty, value); }
        }

        /// <summary>
        /// State of the node's check box.
        /// </summary>
        public bool? IsChecked
        {
            get { return (bool?)GetValue(IsCheckedProperty); }
            set { SetValue(IsCheckedProperty, value); }
        }

        /// <summary>
        /// Check box the node shows.
        /// </summary>
        public AdvTreeNodeCheckBoxType CheckBoxType
        {
            get { return (AdvTreeNodeCheckBoxType)GetValue(CheckBoxTypeProperty); }
            set { SetValue(CheckBoxTypeProperty, value); }
        }

        /// <summary>
        /// Number of alternating row states of the node's children; unset continues the parent's sequence.
        /// </summary>
        public int AlternationCount
        {
            get { return (int)GetValue(AlternationCountProperty); }
            set { SetValue(AlternationCountProperty, value); }
        }

        /// <summary>
        /// Whether the user may collapse (and expand) the node.
        /// </summary>
        public bool CanUserCollapse
        {
            get { return (bool)GetValue(CanUserCollapseProperty); }
            set { SetValue(CanUserCollapseProperty, value); }
        }

        /// <summary>
        /// Indentation of each hierarchy level, in pixels.
        /// </summary>
        public double Indent
        {
            get { return (double)GetValue(IndentProperty); }
            set { SetValue(IndentProperty, value); }
        }

        /// <summary>
        /// Total indentation of this node: its hierarchy level times Indent.
        /// </summary>
        public double IndentWidth
        {
            get { return HierarchyLevel * Indent; }
        }

        /// <summary>
        /// Which columns the node's cells follow.
        /// </summary>
        public AdvTreeNodeInheritsColumnsMode InheritsColumns
        {
            get { return (AdvTreeNodeInheritsColumnsMode)GetValue(InheritsColumnsProperty); }
            set { SetValue(InheritsColumnsProperty, value); }
        }

        /// <summary>
        /// Columns of the node's child nodes; null lets them inherit this node's columns.
        /// </summary>
        public ColumnDefinitionCollection ChildColumnDefinitions
        {
            get { return (ColumnDefinitionCollection)GetValue(ChildColumnDefinitionsProperty); }
            set { SetValue(ChildColumnDefinitionsProperty, value); }
        }

        /// <summary>
        /// The child items; taken from the ItemsSource of a HierarchicalDataTemplate when the tree's item
        /// template is one.
        /// </summary>
        public IEnumerable ItemsSource
        {
            get { return (IEnumerable)GetValue(ItemsSourceProperty); }
            set { SetValue(ItemsSourceProperty, value); }
        }

        /// <summary>
        /// Template the header shows the item with when the node has no cells.
        /// </summary>
        public DataTemplate HeaderContentTemplate
        {
            get { return (DataTemplate)GetValue(HeaderContentTemplateProperty); }
            private set { SetValue(HeaderContentTemplatePropertyKey, value); }
        }

        public ItemsCollection Items
        {
            get
            {
                if (_items == null)
                {
                    _items = new ItemsCollection(this);
                    ((System.Collections.Specialized.INotifyCollectionChanged)_items).CollectionChanged += Items_CollectionChanged;
                }
                return _items;
            }
        }

        public bool HasItems
        {
            get { return (bool)GetValue(HasItemsProperty); }
        }

        /// <summary>
        /// Panel of the child nodes; set when the template's items panel initializes.
        /// </summary>
        public Panel ItemsHost { get; internal set; }

        public ItemContainerManager ItemContainerManager
        {
            get
            {
                if (_itemContainerManager == null)
                    _itemContainerManager = new AdvTreeNodeItemContainerManager(this);
                return _itemContainerManager;
            }
        }

        /// <summary>
        /// The tree the node belongs to.
        /// </summary>
        public AdvTree ParentTree
        {
            get { return ParentTable as AdvTree; }
        }

        /// <summary>
        /// The node whose child this node is; null for a root node.
        /// </summary>
        public AdvTreeNode ParentNode
        {
            get { return _parentNode; }
        }

        /// <summary>
        /// Depth of the node: 0 for a root node.
        /// </summary>
        public int HierarchyLevel
        {
            get { return _parentNode == null ? 0 : _parentNode.HierarchyLevel + 1; }
        }

        /// <summary>
        /// Height of the node's own row, without its children.
        /// </summary>
        public double HeaderHeight
        {
            get
            {
                if (_header != null)
                    return _header.ActualHeight > 0 ? _header.ActualHeight : _header.DesiredSize.Height;
                return ActualHeight > 0 ? ActualHeight : DesiredSize.Height;
            }
        }

        /// <summary>
        /// The expand/collapse button of the template, if any.
        /// </summary>
        public FrameworkElement Expander { get; private set; }

        /// <summary>
        /// The element drawn as the node's selection box, if any.
        /// </summary>
        public FrameworkElement SelectionBoxElement { get; private set; }

        /// <summary>
        /// Whether cells are selected in this node rather than the whole node.
        /// </summary>
        public bool CellSelect
        {
            get { return ParentTree != null && ParentTree.CellSelect; }
        }

        /// <summary>
        /// Collapses the node, and its realized descendants too when deep.
        /// </summary>
        public void Collapse(bool deep)
        {
            if (deep)
            {
                foreach (AdvTreeNode child in ItemContainerManager.AllContainers.OfType<AdvTreeNode>().ToList())
                    child.Collapse(true);
            }
            IsExpanded = false;
        }

        /// <summary>
        /// Expands the node when its hierarchy level is below level (collapses it otherwise), and does
        /// the same for its children.
        /// </summary>
        public void ExpandToLevel(int level)
        {
            bool expand = HierarchyLevel < level;
            IsExpanded = expand && HasItems;
            if (!expand)
                return;
            ItemContainerManager manager = ItemContainerManager;
            for (int i = 0; i < manager.ItemCount; i++)
            {
                AdvTreeNode child = manager.ContainerFromIndex(i, true) as AdvTreeNode;
                if (child != null)
                    child.ExpandToLevel(level);
            }
        }

        /// <summary>
        /// Whether the node's cells follow columns.
        /// </summary>
        internal bool InheritsColumnDefinitions(ColumnDefinitionCollection columns)
        {
            return columns != null && GetEffectiveCellDefinitions() == columns;
        }

        /// <summary>
        /// Takes up a changed visual style: root lines are redrawn with the new pens and cells re-laid.
        /// </summary>
        internal void RefreshVisualStyle()
        {
            if (_rootLineAdorner != null)
            {
                _rootLineAdorner.Detatch();
                _rootLineAdorner = null;
            }
            UpdateRootLines();
            RefreshCells();
        }

        #region IItemsControl

        public bool IsItemItsOwnContainer(object item)
        {
            return item is AdvTreeNode;
        }

        public FrameworkElement GetContainerForItem(object item)
        {
            AdvTreeNode node = item as AdvTreeNode;
            if (node != null)
                return node;
            return ParentTree != null ? (FrameworkElement)ParentTree.GetContainerForItem(item) : new AdvTreeNode();
        }

        public void PrepareContainer(FrameworkElement container, object item)
        {
            AdvTreeNode node = (AdvTreeNode)container;
            node._pendingParentNode = this;
            if (ParentTree != null)
                ParentTree.PrepareContainer(container, item);
            node._pendingParentNode = null;
        }

        public void ClearContainer(FrameworkElement container)
        {
            if (ParentTree != null)
                ParentTree.ClearContainer(container);
            else
                ((AdvTreeNode)container).Disconnect(false);
        }

        #endregion

        protected internal override void Connect(AdvTabularControl parentTable, object item)
        {
            if (IsConnected)
                Disconnect(true);

            base.Connect(parentTable, item);
            IsConnected = false;
            _parentNode = _pendingParentNode;

            ApplyItemTemplate();
            ConnectCells();
            UpdateRootLines();

            OnConnecting();
            IsConnected = true;
        }

        protected internal override void Disconnect(bool isConnecting)
        {
            if (!IsConnected)
                return;
            IsConnected = false;
            OnDisconnecting();
            if (_rootLineAdorner != null)
            {
                _rootLineAdorner.Detatch();
                _rootLineAdorner = null;
            }
            BindingOperations.ClearBinding(this, ItemsSourceProperty);
            ClearValue(ItemsSourceProperty);
            ClearValue(HeaderContentTemplatePropertyKey);
            ClearValue(IsExpandedProperty);
            ClearValue(HeightProperty);
            base.Disconnect(isConnecting);
            _parentNode = null;
        }

        protected internal override ColumnDefinitionCollection GetEffectiveCellDefinitions()
        {
            AdvTree tree = ParentTree;
            if (tree == null)
                return null;
            switch (InheritsColumns)
            {
                case AdvTreeNodeInheritsColumnsMode.Always:
                    return tree.ColumnDefinitions;
                case AdvTreeNodeInheritsColumnsMode.Never:
                    return null;
                default:
                    for (AdvTreeNode parent = _parentNode; parent != null; parent = parent.ParentNode)
                    {
                        if (parent.ChildColumnDefinitions != null)
                            return parent.ChildColumnDefinitions;
                    }
                    return tree.ColumnDefinitions;
            }
        }

        public override void OnApplyTemplate()
        {
            if (Expander is ToggleButton)
                ((ToggleButton)Expander).Click -= Expander_Click;
            base.OnApplyTemplate();
            _header = GetTemplateChild("Header") as FrameworkElement;
            Expander = GetTemplateChild("Expander") as FrameworkElement;
            SelectionBoxElement = GetTemplateChild("SelectionBox") as FrameworkElement;
            if (Expander is ToggleButton)
                ((ToggleButton)Expander).Click += Expander_Click;
            ConnectCells();
            UpdateRootLines();
        }

        protected override void OnMouseDoubleClick(MouseButtonEventArgs e)
        {
            base.OnMouseDoubleClick(e);
            AdvTree tree = ParentTree;
            if (!e.Handled && tree != null && tree.DoubleClickExpandsNode && HasItems && CanUserCollapse && e.OriginalSource is DependencyObject
                && ((DependencyObject)e.OriginalSource).GetVisualParent<AdvTreeNode>(null, true) == this)
            {
                IsExpanded = !IsExpanded;
                e.Handled = true;
            }
        }

        private void Expander_Click(object sender, RoutedEventArgs e)
        {
            // The expander is bound to IsExpanded; a node the user may not collapse is put back.
            if (!CanUserCollapse && !IsExpanded)
                IsExpanded = true;
        }

        private void OnIsExpandedChanged(bool isExpanded)
        {
            // Only a connected node reports the change: the tree's container manager records
            // expansion per item, and a node being recycled or reconnected must not overwrite
            // that record.
            if (IsConnected)
                RaiseEvent(new RoutedEventArgs(isExpanded ? ExpandedEvent : CollapsedEvent, this));
            if (_rootLineAdorner != null)
                _rootLineAdorner.Refresh();
        }

        private void Items_CollectionChanged(object sender, System.Collections.Specialized.NotifyCollectionChangedEventArgs e)
        {
            SetValue(HasItemsPropertyKey, _items.HasItems);
            // Bubbles from the node to its tree, whose container manager tracks expanded child items.
            if (ParentTree != null)
                RaiseEvent(new ItemsChangedRoutedEventArgs(AdvTabularControl.ItemsChangedEvent, e, this));
        }

        /// <summary>
        /// Takes the header template from the tree's item template (or selector), and the child items
        /// from it when it is a HierarchicalDataTemplate.
        /// </summary>
        private void ApplyItemTemplate()
        {
            AdvTree tree = ParentTree;
            if (tree == null)
                return;
            DataTemplate template = tree.ItemTemplate;
            if (template == null && tree.ItemTemplateSelector != null)
                template = tree.ItemTemplateSelector.SelectTemplate(Item, this);
            HeaderContentTemplate = template;
            HierarchicalDataTemplate hierarchical = template as HierarchicalDataTemplate;
            if (hierarchical != null && hierarchical.ItemsSource != null && GetBindingExpression(ItemsSourceProperty) == null)
                SetBinding(ItemsSourceProperty, hierarchical.ItemsSource);
        }

        private void RefreshCells()
        {
            if (_IsTemplateApplied && IsConnected)
                ConnectCells();
        }

        private void UpdateRootLines()
        {
            AdvTree tree = ParentTree;
            bool show = tree != null && tree.ShowRootLines && _IsTemplateApplied;
            if (show && _rootLineAdorner == null)
                _rootLineAdorner = new RootLineAdorner(this);
            else if (!show && _rootLineAdorner != null)
            {
                _rootLineAdorner.Detatch();
                _rootLineAdorner = null;
            }
        }
    }
}
