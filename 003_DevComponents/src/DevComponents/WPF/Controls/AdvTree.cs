namespace DevComponents.WPF.Controls
{
	using System;
	using System.Collections;
	using System.Collections.Generic;
	using System.ComponentModel;
	using System.Linq;
	using System.Windows;
	using System.Windows.Automation.Peers;
	using System.Windows.Controls;
	using System.Windows.Input;
	using System.Windows.Markup;
	using System.Windows.Media.Animation;
	using System.Windows.Threading;

	/// <summary>
	/// Tree Control that allow you to display a hierarchy of items and nodes.
	/// </summary>
	[DesignTimeVisible(false), ContentProperty("Items")]
	public class AdvTree:AdvTabularControl
	{
		#region Static Constructor

		/// <summary>
		/// CLR Static Constructor
		/// </summary>
		static AdvTree()
		{
			FrameworkElement.DefaultStyleKeyProperty.OverrideMetadata( typeof( AdvTree ), new FrameworkPropertyMetadata( typeof( AdvTree ) ) );
			
			// Trees do not highlight the selected cell's column header by default, unlike the base
			// tabular control.
			HighlightSelectedCellColumnHeaderProperty.OverrideMetadata(typeof(AdvTree), new FrameworkPropertyMetadata(false));
		}

		#endregion

		#region Private Fields

		private int mHierarchyLevel;
		private object mParent;
		private AdvTreeItemContainerManager mItemContainerManager;

		#endregion

		#region Dependency Properties, ResourceKeys and RoutedEvents

		#region Dependency Properties

		public static ComponentResourceKey BorderBrushKey = new ComponentResourceKey(typeof(AdvTree), "BorderBrushKey");
		public static ComponentResourceKey BackgroundKey = new ComponentResourceKey(typeof(AdvTree), "BackgroundKey");
		public static ComponentResourceKey PaddingKey = new ComponentResourceKey(typeof(AdvTree), "PaddingKey");
		public static readonly ComponentResourceKey ScrollViewerStyleKey = new ComponentResourceKey(typeof(AdvTree), "ScrollViewerStyleKey");
		public static readonly ComponentResourceKey ColumnHeaderDropAdornerTemplateKey = new ComponentResourceKey(typeof(AdvTree), "ColumnHeaderDropAdornerTemplateKey");
		public static readonly ComponentResourceKey ColumnHeaderDragAdornerTemplateKey = new ComponentResourceKey(typeof(AdvTree), "ColumnHeaderDragAdornerTemplateKey");
		public static readonly ComponentResourceKey ColumnHeaderBackgroundKey = new ComponentResourceKey(typeof (AdvTree), "ColumnHeaderBackgroundKey");
		public static readonly ComponentResourceKey ColumnPaddingKey = new ComponentResourceKey(typeof(AdvTree), "ColumnPaddingKey");
		public static readonly ComponentResourceKey ColumnForegroundKey = new ComponentResourceKey(typeof(AdvTree), "ColumnForegroundKey");
		public static readonly ComponentResourceKey GridLineBrushKey = new ComponentResourceKey(typeof(AdvTree), "GridLineBrushKey");

		public static readonly DependencyProperty CalculateFullExtentOnLoadProperty =
			DependencyProperty.Register("CalculateFullExtentOnLoad", typeof(bool), typeof(AdvTree), new UIPropertyMetadata(false));
		
		/// <summary>
		/// Gets or sets whether selecting tree works on the Node or Cell level. Requires SelectionMode to be set to
		/// Multiple or Extended
		/// </summary>
		public static readonly DependencyProperty CellSelectProperty =
			DependencyProperty.Register("CellSelect", typeof (bool), typeof (AdvTree), new UIPropertyMetadata(false, OnCellSelectChanged));
		
		/// <summary>
		/// Gets or sets whether the nodes are expanded/collapsed when double clicked on.
		/// </summary>
		public static readonly DependencyProperty DoubleClickExpandsNodeProperty =
			DependencyProperty.Register("DoubleClickExpandsNode", typeof (bool), typeof (AdvTree), new UIPropertyMetadata(true));

		/// <summary>
		/// Gets or sets the DataTemplate that is used to display items in the control. This property is mutually exclusive
		/// with the ItemTemplateSelector property. If neither has been set, then ContentTemplate is used. Setting both ultimately
		/// results in undefined rendering behavior.
		/// </summary>
		public static readonly DependencyProperty ItemTemplateProperty =
			DependencyProperty.Register("ItemTemplate", typeof (DataTemplate), typeof (AdvTree), new UIPropertyMetadata(null));

		/// <summary>
		/// Gets or sets the DataTemplateSelector that is used to select a template based on the item in the control. This property is
		/// mutually exclusive with the ItemTemplate property. If neither has been set, then ContentTemplate is used. Setting
		/// both ultimately results in undefined rendering behavior.
		/// </summary>
		public static readonly DependencyProperty ItemTemplateSelectorProperty =
			DependencyProperty.Register("ItemTemplateSelector", typeof (DataTemplateSelector), typeof (AdvTree), new UIPropertyMetadata(null));

		public static readonly DependencyProperty MultiSelectRuleProperty =
			DependencyProperty.Register("MultiSelectRule", typeof (AdvTreeMultiSelectRule), typeof (AdvTree), 
			new UIPropertyMetadata(AdvTreeMultiSelectRule.AnyNode, OnMultiSelectRuleChanged));
		
		/// <summary>
		/// Identifies the AdvTree.SelectionBoxType XAML attached property.
		/// </summary>
		public static readonly DependencyProperty SelectionBoxTypeProperty =
			DependencyProperty.RegisterAttached("SelectionBoxType", typeof(AdvTreeSelectionBoxType), typeof(AdvTree), new FrameworkPropertyMetadata(AdvTreeSelectionBoxType.Contained));
		
		/// <summary>
		/// Identifies the ShowRootLines dependency property.
		/// </summary>
		public static readonly DependencyProperty ShowRootLinesProperty =
			DependencyProperty.Register("ShowRootLines", typeof(bool), typeof(AdvTree), new FrameworkPropertyMetadata(false));

		#endregion

		#endregion

		#region Internal Properties

		internal VirtualizingTreePanel VirtualTreePanel
		{
			get { return ItemsHost as VirtualizingTreePanel; }
		}

		#endregion

		#region Public Properties

		/// <summary>
		/// Returns an enumeration of all nodes that have been realized.
		/// </summary>
		public IEnumerable<AdvTreeNode> ExistingNodes
		{
			get
			{
				AdvTreeItemContainerManager manager = null;
				// When there are no items, or the manager is not the tree manager, an empty
				// sequence is returned rather than null.
				if (!Items.HasItems || (manager = ItemContainerManager as AdvTreeItemContainerManager) == null)
					return Enumerable.Empty<AdvTreeNode>();

				return manager.VisibleTreeNodes;
			}
		}

		/// <summary>
		/// Gets the index of the first visible (or partially visible) node
		/// </summary>
		[Browsable(false)]
		public int FirstVisibleNodeIndex
		{
			get
			{
				if (ItemsHost.Children.Count == 0)
					return -1;

				if (ScrollViewer != null && ScrollMode != ScrollMode.Standard)
				{
					// In non-standard scroll modes the vertical offset is measured in rows, so its
					// floor is the index of the top row, even when that row is only partly shown.
					return (int)Math.Floor(ScrollViewer.VerticalOffset);
				}
				else
				{
					FrameworkElement findIn = ScrollViewer as FrameworkElement ?? ItemsHost;

					double x = ScrollViewer == null ? 0 : ScrollViewer.HorizontalOffset;
					// The hit-test point is moved 5 px inside the panel's top-left margin so it
					// lands on the first row and not on its edge. The last hit of type AdvTreeNode
					// is taken as the result.
					x += 5 + ItemsHost.Margin.Left;

					double y = ItemsHost.Margin.Top + 5;
					AdvTreeNode result = findIn.HitTestForAll<AdvTreeNode>(new Point(x, y), null).LastOrDefault();
					if (result != null)
					{
						return IndexFromContainer(result);
					}
				}
				
				return -1;
			}
		}

		/// <summary>
		/// Gets the index of the last visible (or partially visible) node
		/// </summary>
		[Browsable(false)]
		public int LastVisibleNodeIndex
		{
			get
			{
				if (ItemsHost.Children.Count == 0)
					return -1;
				
				// With no scroll viewer every row counts as shown, so the extent itself is
				// returned and not extent minus 1.
				if (ScrollViewer == null)
					return LogicalExtent;

				
				if (ScrollMode != ScrollMode.Standard)
				{
					// In item units, offset plus viewport height, rounded up, counts every row
					// that is even partly visible. Example: offset 3.5 with viewport 10 gives
					// ceil(13.5) - 1 = 13.
					return (int)Math.Ceiling(ScrollViewer.VerticalOffset + ScrollViewer.ViewportHeight) - 1;
				}
				else
				{
					int firstVisibleIndex = FirstVisibleNodeIndex;
					// Scanning goes down from the first visible row until a row is not realized or
					// starts below the usable height. The row before that one is the last visible
					// row. If the loop runs to the end without stopping, the last row is returned.
					for (int i = firstVisibleIndex + 1; i < LogicalExtent; i++)
					{
						AdvRowControl container = ContainerFromIndex(i);
						if (container == null)
						{
							return i - 1;
						}

						if (container.TranslatePoint(new Point(0, 0), ScrollViewer).Y > ScrollViewer.UsableActualHeight())
						{
							return i - 1;
						}
					}		
				}

				return LogicalExtent - 1;
			}
		}
		
		/// <summary>
		/// Gets the number of items contained in this control.
		/// </summary>
		public override int LogicalExtent
		{
			get
			{
				return ((AdvTreeItemContainerManager)ItemContainerManager).GetTotalVisibleCount();
			}
		}

		[Browsable(true), Category("Behavior"), Description("Get or Set whether cell selection is enabled. Ignored if no CellDefinitions are defined.")]
		public bool CalculateFullExtentOnLoad
		{
			get { return (bool) GetValue(CalculateFullExtentOnLoadProperty); }
			set { SetCurrentValue(CalculateFullExtentOnLoadProperty, value); }
		}

		/// <summary>
		/// Gets or sets whether selecting tree works on the Node or Cell level. Requires SelectionMode to be set to
		/// Multiple or Extended. Cell selection requires that CellDefinitions be configured.
		/// </summary>
		[Browsable(true), Category("Behavior"), Description("Get or Set whether cell selection is enabled. Ignored if no CellDefinitions are defined.")]
		public bool CellSelect
		{
			get { return (bool) GetValue(CellSelectProperty); }
			set { SetValue(CellSelectProperty, value); }
		}

		/// <summary>
		/// Gets or sets whether double clicking a node expands it or not.
		/// </summary>
		[Browsable(true), Category("Behavior"), Description("Determines whether double clicking on a node toggles its IsExpanded state.")]
		public bool DoubleClickExpandsNode
		{
			get { return (bool) GetValue(DoubleClickExpandsNodeProperty); }
			set { SetValue(DoubleClickExpandsNodeProperty, value); }
		}

		/// <summary>
		/// Gets or sets the DataTemplate that is used to display items in the control. This property is mutually exclusive
		/// with the ItemTemplateSelector property. If neither has been set, then ContentTemplate is used. Setting both ultimately
		/// results in undefined rendering behavior.
		/// </summary>
		[Browsable(true), Category("View"), Description("DataTemplate for")]
		public DataTemplate ItemTemplate
		{
			get { return (DataTemplate) GetValue(ItemTemplateProperty); }
			set { SetCurrentValue(ItemTemplateProperty, value); }
		}

		/// <summary>
		/// Gets or sets the DataTemplateSelector that is used to select a template based on the item in the control. This property is
		/// mutually exclusive with the ItemTemplate property. If neither has been set, then ContentTemplate is used. Setting
		/// both ultimately results in undefined rendering behavior.
		/// </summary>
		[Browsable(false)]
		public DataTemplateSelector ItemTemplateSelector
		{
			get { return (DataTemplateSelector) GetValue(ItemTemplateSelectorProperty); }
			set { SetCurrentValue(ItemTemplateSelectorProperty, value); }
		}

		/// <summary>
		/// Gets or sets a value indicating what rules to enforce when selecting multiple nodes.
		/// </summary>
		[Browsable(true), Category("AdvTree"), Description("Determines what nodes can be selected together when SelectionMode is either Multiple or Extended")]
		public AdvTreeMultiSelectRule MultiSelectRule
		{
			get { return (AdvTreeMultiSelectRule) GetValue(MultiSelectRuleProperty); }
			set { SetValue(MultiSelectRuleProperty, value); }
		}
		
        /// <summary>
        /// Get or sets how a selected node is highlighted. Can either be Contained, which
        /// just draws the border and background around the actual node, or Associated, which also
        /// highlights the exposed children.
        /// </summary>
		[Browsable(true), Category("AdvTree"), Description("Determines how selected items are highlighted.")]
		public AdvTreeSelectionBoxType SelectionBoxType
		{
			get { return (AdvTreeSelectionBoxType)GetValue(SelectionBoxTypeProperty); }
			set { SetValue(SelectionBoxTypeProperty, value); }
		}

		/// <summary>
		/// Gets or sets whether lines are drawn between nodes
		/// </summary>
		[Browsable(true), Category("AdvTree"),
		Description("Determines whether connecting lines between parent and child nodes are drawn.")]
		public bool ShowRootLines
		{
			get { return (bool)GetValue(ShowRootLinesProperty); }
			set { SetValue(ShowRootLinesProperty, value); }
		}
		
		#endregion

		#region Overrides

		/// <summary>
		/// Gets the container manager that creates and tracks the tree nodes.
		/// </summary>
		public override ItemContainerManager ItemContainerManager
		{
			get
			{
				// The manager is created lazily on first access and is then kept for the life of
				// the tree.
				if (mItemContainerManager == null)
					mItemContainerManager = new AdvTreeItemContainerManager(this);
				return mItemContainerManager;
			}
		}

		/// <summary>
		/// Creates the container used to display an item.
		/// </summary>
		protected override AdvRowControl GetContainerForItemOverride()
		{
			return new AdvTreeNode();
		}

		/// <summary>
		/// Called when the ApplyTemplate method is called
		/// </summary>
		public override void OnApplyTemplate()
		{
			base.OnApplyTemplate();
		}

		/// <summary>
		/// Called before the KeyDown event occurs
		/// </summary>
		/// <param name="e"></param>
		protected override void OnKeyDown(KeyEventArgs e)
		{
			if (ScrollViewer == null)
				return;

			if (e.Key == Key.PageDown)
			{
				e.Handled = true;

				double newOffset = ScrollViewer.VerticalOffset + ScrollViewer.ViewportHeight;
				if (ScrollViewer.CanContentScroll)
				{
					// In item scrolling an offset of 1 is one row, so one row of overlap stays
					// visible between pages.
					newOffset -= 1;
				}
				else
				{
					// In pixel scrolling a row's height is estimated as extent divided by visible
					// count, so one row stays on screen after paging. Example: extent 500 with 25
					// visible rows gives 20 per row. A zero count would make this infinite.
					double itemHeight = ScrollViewer.ExtentHeight / ((AdvTreeItemContainerManager)ItemContainerManager).GetVisibleCount(null);
					newOffset -= itemHeight;
				}
				
				// Clamp to the greatest valid offset so the page never scrolls past the last full
				// viewport.
				if (newOffset > ScrollViewer.ExtentHeight - ScrollViewer.ViewportHeight)
					newOffset = ScrollViewer.ExtentHeight - ScrollViewer.ViewportHeight;

				ScrollViewer.ScrollToVerticalOffset(newOffset);
			}
			else if (e.Key == Key.PageUp)
			{
				e.Handled = true;

				double newOffset = ScrollViewer.VerticalOffset - ScrollViewer.ViewportHeight;
				if (ScrollViewer.CanContentScroll)
				{
					newOffset += 1;
				}
				else
				{
					double itemHeight = ScrollViewer.ExtentHeight / ((AdvTreeItemContainerManager)ItemContainerManager).GetVisibleCount(null);
					newOffset += itemHeight;
				}
				
				if (newOffset < 0)
					newOffset = 0;

				ScrollViewer.ScrollToVerticalOffset(newOffset);
			}
			else if (e.Key == Key.Home && Keyboard.Modifiers == ModifierKeys.Control)
			{
				e.Handled = true;
				ScrollViewer.ScrollToHome();
				
				// Have to check after the scrollviewer notifies us of a scroll event, so use a dispatcher operation.
				Dispatcher.BeginInvoke(new Action(()=>{
					// The node is looked up only after the scroll has been processed. Before that,
					// row 0 may not be realized, so GetNodeAt would return null and nothing would
					// be selected.
					var node = GetNodeAt(0);
					if (node == null)
						return;
					node.IsSelected = true;
					node.Focus();
				}), DispatcherPriority.ContextIdle);
			}
			else if (e.Key == Key.End && Keyboard.Modifiers == ModifierKeys.Control)
			{
				e.Handled = true;
				ScrollViewer.ScrollToEnd();
				
				// Have to check after the scrollviewer notifies us of a scroll event, so use a dispatcher operation.
				Dispatcher.BeginInvoke(new Action(()=>{
					// The logical extent is a count of rows, so extent minus 1 is
					// taken as the last row index. The lambda runs later, after ScrollToEnd has
					// moved the viewport, so the extent read here is the current one.
					var node = GetNodeAt(LogicalExtent - 1);
					if (node == null)
						return;
					node.IsSelected = true;
					node.Focus();
				}),DispatcherPriority.ContextIdle);
			}

			if (!e.Handled)
				base.OnKeyDown(e);
		}

		public override int IndexFromItem(object item)
		{
			AdvTreeNode node = FindNode(item, AdvTreeNodeSearchMethod.NodeTraversal);
			if (node != null)
			{
				return IndexFromContainer(node);
			}
			else
			{
				return -1;
			}
		}

		public override int IndexFromContainer(AdvRowControl node)
		{
			return IndexOf((AdvTreeNode)node);
		}

		public override AdvRowControl ContainerFromIndex(int index, bool create = false)
		{
			return ((AdvTreeItemContainerManager)ItemContainerManager).GetNodeAtTreeIndex(index, create);
		}

        protected internal override bool CellSelectInternal
        {
            get { return CellSelect; }
        }

		protected internal override IEnumerable<AdvRowControl> ExistingRows
		{
			get { return ExistingNodes; }
		}

		protected override bool HandlesScrolling
		{
			get
			{
				return true;
			}
		}
		
		
		#endregion

		#region Construction

		/// <summary>
		/// Create a new AdvTree.
		/// </summary>
		public AdvTree()
		{
		}

		#endregion
		
		#region Selection

        protected override bool CanAddtoCurrentSelection(AdvRowControl selectedRow)
        {
			if (!base.CanAddtoCurrentSelection(selectedRow))
				return false;

            AdvTreeNode node = (AdvTreeNode)selectedRow;
            object item = selectedRow.Item;

            object currentSelectedItem = SelectedItem;

            bool canSelect = true;
			
			// SameParent compares against mParent, which the selection-changed handlers store as
			// the parent node's item, or as this tree itself for a root node, so two root nodes
			// match each other while a root and a child never do. The check is skipped when
			// nothing is selected yet.
			if (canSelect && (MultiSelectRule & AdvTreeMultiSelectRule.SameParent) == AdvTreeMultiSelectRule.SameParent)
				canSelect = (currentSelectedItem == null || (node.ParentNode != null && node.ParentNode.Item == mParent) || (node.ParentNode == null && mParent == this));
            if (canSelect && (MultiSelectRule & AdvTreeMultiSelectRule.SameLevel) == AdvTreeMultiSelectRule.SameLevel)
				canSelect = (currentSelectedItem == null || node.HierarchyLevel == mHierarchyLevel);
            // IsAssignableFrom lets an item of a subclass of the current selection's type join the
            // selection, but not an item of a base class. Selecting a derived item first therefore
            // blocks its base type.
            if (canSelect  && (MultiSelectRule & AdvTreeMultiSelectRule.SameType) == AdvTreeMultiSelectRule.SameType)
				canSelect = (currentSelectedItem == null || currentSelectedItem.GetType().IsAssignableFrom(item.GetType()));

			return canSelect;
        }

		protected override bool CanAddtoCurrentSelection(AdvCellControl selectedCell)
		{
			if (!base.CanAddtoCurrentSelection(selectedCell))
				return false;

			AdvCellSelectionData currentSelectedCell = SelectedCell;

			AdvTreeNode node = (AdvTreeNode)selectedCell.ParentRow;
			
			bool canSelect = true;
			if (canSelect && (MultiSelectRule & AdvTreeMultiSelectRule.SameParent) == AdvTreeMultiSelectRule.SameParent)
				canSelect = (currentSelectedCell == null || (node.ParentNode != null && node.ParentNode.Item == mParent) || (node.ParentNode == null && mParent == this));
			if (canSelect && (MultiSelectRule & AdvTreeMultiSelectRule.SameLevel) == AdvTreeMultiSelectRule.SameLevel)
				canSelect = (currentSelectedCell == null || node.HierarchyLevel == mHierarchyLevel);
			if (canSelect && (MultiSelectRule & AdvTreeMultiSelectRule.SameType) == AdvTreeMultiSelectRule.SameType)
				canSelect = (currentSelectedCell == null || currentSelectedCell.RowItem.GetType().IsAssignableFrom(node.Item.GetType()));
			// SameColumn applies only at cell level. It compares the definition stored in the
			// selection data with the definition of the new cell.
			if (canSelect && (MultiSelectRule & AdvTreeMultiSelectRule.SameColumn) == AdvTreeMultiSelectRule.SameColumn)
				canSelect = (currentSelectedCell == null || currentSelectedCell.Definition == selectedCell.CellDefinition);

			return canSelect;
		}

        protected override void OnSelectedItemChanged(object oldSelectedItem, object newSelectedItem, AdvRowControl selectedRow)
        {
			base.OnSelectedItemChanged(oldSelectedItem, newSelectedItem, selectedRow);
			
			AdvTreeNode newSelectedNode = (AdvTreeNode)selectedRow;
			if (newSelectedNode != null)
			{
				mHierarchyLevel = newSelectedNode.HierarchyLevel;
				// For a root node the tree itself is stored as the parent marker rather than null,
				// because null here means that nothing is selected, and that clears the SameParent
				// check.
				mParent = newSelectedNode.ParentNode != null ? newSelectedNode.ParentNode.Item : (object)this;
			}
			else
			{
				// -1 is never a real hierarchy level, so the SameLevel check cannot match by
				// accident while nothing is selected; the rule checks only pass while
				// currentSelectedItem is null.
				mHierarchyLevel = -1;
				mParent = null;
			}
        }

		protected override void OnSelectedCellChanged(AdvCellSelectionData oldSelectedCellData, AdvCellSelectionData newSelectedCellData, AdvCellControl selectedCell)
		{
			base.OnSelectedCellChanged(oldSelectedCellData, newSelectedCellData, selectedCell);
			
			AdvTreeCell cell = (AdvTreeCell)selectedCell;

			if (cell != null)
			{
				mHierarchyLevel = cell.ParentNode.HierarchyLevel;
				// This keeps the same parent marker as the row version: the parent node's item, or
				// the tree for a root row. The cell rules and the row rules can then share mParent
				// and mHierarchyLevel.
				mParent = cell.ParentNode.ParentNode != null ? cell.ParentNode.ParentNode.Item : this;
			}
			else
			{
				mHierarchyLevel = -1;
				mParent = null;
			}
		}

		protected override void VerifySelection()
		{
			if (SelectionMode != SelectionMode.Single)
			{
				// The loop runs backwards so that RemoveAt does not shift entries that have not
				// been checked yet. An entry is dropped only when it is neither a root item nor
				// reachable as a realized or realizable container.
				for (int i = SelectedItems.Count - 1; i >= 0; i--)
				{
					if (!Items.Contains(SelectedItems[i]) && ContainerFromItem(SelectedItems[i], true) == null)
					{
						// SelectedItem is cleared before removing the entry so that it never
						// points at an item that is no longer in SelectedItems.
						if (SelectedItem == SelectedItems[i])
							SelectedItem = null;
						SelectedItems.RemoveAt(i);
						continue;
					}
				}
				for (int i = SelectedCells.Count - 1; i >= 0; i--)
				{
					if (ContainerFromItem(SelectedCells[i].RowItem, true) == null && !Items.Contains(SelectedCells[i].RowItem))
					{
						if (SelectedCell == SelectedCells[i])
							SelectedCell = null;
						SelectedCells.RemoveAt(i);
						continue;
					}
				}
			}
		
			if (SelectedItem != null && !Items.Contains(SelectedItem) && 
				ContainerFromItem(SelectedItem, true) == null)
			{
				SelectedItem = null;
			}
			
			if (SelectedCell != null && !Items.Contains(SelectedCell.RowItem) &&
				ContainerFromItem(SelectedCell.RowItem, true) == null)
			{
				SelectedCell = null;
			}
		}
		
		/// <summary>
		/// Called when the ColumnDefinitions property is assigned a new ColumnDefinition collection
		/// </summary>
		/// <param name="oldCollection"></param>
		/// <param name="newCollection"></param>
		protected override void PrepareColumnDefinitions(ColumnDefinitionCollection oldCollection, ColumnDefinitionCollection newCollection)
		{
			base.PrepareColumnDefinitions(oldCollection, newCollection);

			// The column grid-line brush is bound to the tree's horizontal grid-line brush only
			// when the collection has no value of its own, so an explicit brush is left as it is.
			if (newCollection != null && ColumnDefinitionCollection.GridLineBrushProperty.IsUnsetValue(newCollection))
				newCollection.Bind(ColumnDefinitionCollection.GridLineBrushProperty, this, HorizontalGridLineBrushProperty);
		}
		
		#endregion
		
		#region Public Methods

		/// <summary>
		/// Brings the node into view and optionally expands its unexposed child nodes.
		/// </summary>
		/// <param name="node">An AdvTreeNode that has been realized</param>
		/// <param name="includeExpandedChildNodes">Indicates whether to also include the entire expansion of the node</param>
		/// <returns></returns>
		public double BringIntoView(AdvTreeNode node, bool includeExpandedChildNodes)
		{
			double newOffset = 0;
			int nodeIndex = IndexFromContainer(node);
			
			if (includeExpandedChildNodes && node.IsExpanded)
			{
				// The last descendant is brought into view first and the node itself second, so
				// the node ends up visible even when its whole expansion does not fit. The return
				// value adds up both offset changes.
				newOffset = BringIntoView(nodeIndex + node.ItemContainerManager.ItemCount);
			}
			newOffset += BringIntoView(nodeIndex);

			return newOffset;
		}

		/// <summary>
		/// Removes the specified node from the parents collection or the underlying data source.
		/// </summary>
		/// <param name="node">AdvTreeNode to remove</param>
		public void Remove(AdvTreeNode node)
		{
			if (node == null)
				throw new ArgumentNullException("node");

			if (node.ParentNode != null)
			{
				// Removal is done only when the items collection controls the source collection.
				// Otherwise the call does nothing and no error is raised.
				if (node.ParentNode.Items.ControlsSourceCollection)
					node.ParentNode.Items.RemoveAt(node.ParentNode.ItemContainerManager.IndexFromContainer(node));
			}
			else if (Items.ControlsSourceCollection)
			{
				Items.RemoveAt(ItemContainerManager.IndexFromContainer(node));
			}
		}

		/// <summary>
		/// Collapses all nodes
		/// </summary>
		/// <param name="deep">
		/// Indicates whether the collapse is recursive or non recursive.
		/// If true, all child node's IsExpanded is also set to false.
		/// </param>
		public void CollapseAll(bool deep)
		{
			AdvTreeItemContainerManager manager = ItemContainerManager as AdvTreeItemContainerManager;
			if (manager == null)
				return;

			// Layout is suppressed while nodes collapse so that the change is not laid out once
			// per node. Begin and End must stay paired; an exception in Collapse would leave
			// layout suppressed.
			manager.BeginSuppressLayout();
			foreach (AdvTreeNode container in manager.EnumerateChildContainers(null, true))
			{
				container.Collapse(deep);
			}
			manager.EndSuppressLayout();
		}

		/// <summary>
		/// Expands all nodes to a particular level.
		/// </summary>
		/// <param name="level">Level relative to the root</param>
		public void ExpandToLevel(int level = 0)
		{
			AdvTreeItemContainerManager manager = ItemContainerManager as AdvTreeItemContainerManager;
			if (manager != null)
			{
				Window window = Window.GetWindow(this);
				if (window != null)
				{
					// A wait cursor is shown because expanding to a level can realize many nodes.
					// ClearValue brings back the inherited cursor rather than saving and restoring
					// the previous one.
					window.Cursor = Cursors.Wait;
				}

				manager.BeginSuppressLayout();
				foreach (AdvTreeNode container in manager.AllContainers)
				{
					container.ExpandToLevel(level);
				}
				manager.EndSuppressLayout();

				if (window != null)
				{
					window.ClearValue(Window.CursorProperty);
				}
			}
		}

		/// <summary>
		/// Expands the nodes to contain the desired item and calculates the new scrollviewer offset index to ensure that this
		/// this node can be brought into view.
		/// </summary>
		/// <param name="item">Item to search for in the tree</param>
		/// <param name="method">Specifies the search method to use</param>
		/// <param name="select">Whether or to set the IsSelected property of the node to true</param>
		/// <returns>Whether or not item was found</returns>
		public AdvTreeNode ExpandToItem(object item, AdvTreeNodeSearchMethod method, bool select) { return ExpandToItem<Object>(delegate(object context) { return context.Equals(item); }, method, select); }
		
		/// <summary>
		/// Same as ExpandToItem(object, AdvTreeNodeSearchMethod method, bool select), however takes a predicate to match the item to find.
		/// </summary>
		/// <typeparam name="T"> </typeparam>
		/// <param name="itemMatch"> </param>
		/// <param name="method"> </param>
		/// <param name="select"> </param>
		public AdvTreeNode ExpandToItem<T>(Predicate<T> itemMatch, AdvTreeNodeSearchMethod method, bool select)
		{
			AdvTreeNode node = FindNode<T>(itemMatch, method);
			if (node == null)
				return null;

			if (select)
				node.IsSelected = true;
			
			AdvTreeNode parent = node.ParentNode;
			while (parent != null)
			{
				parent.IsExpanded = true;
				parent = parent.ParentNode;
			}
            // The loop opens every ancestor, so the node has a row position. The dispatcher is
            // then pumped through Render so the panel lays out the newly expanded rows before the
            // node is scrolled into view.
            DispatcherHelper.WaitForPriority(DispatcherPriority.Render);

			// The index is read after the ancestors are expanded, so it reflects the current layout.
			int nodeIndex = IndexFromContainer(node);
		
			BringIntoView(nodeIndex);
			
			return node;
		}

		/// <summary>
		/// Finds the corresponding node for the item provided. This can be any item that is currently in the nodes collection
		/// or a child of a corresponding node.
		/// </summary>
		/// <param name="item">Item to search for in the tree</param>
		/// <param name="method">Specifies the search method to use</param>
		/// <param name="createIfUnrealized">
		/// When set to true, this method returns the associated node regardless of whether or
		/// not it has been realized. If false, null is returned if the node has not been created
		/// yet.</param>
		/// <returns>Node if found, otherwise null</returns>
		public AdvTreeNode FindNode(object item, AdvTreeNodeSearchMethod method, bool createIfUnrealized = true)
		{
			if (method == AdvTreeNodeSearchMethod.NodeTraversal)
			{
				return (ContainerFromItem(item, createIfUnrealized) as AdvTreeNode);
			}
			else
			{
				return FindNode<Object>((context) => context.Equals(item), method, createIfUnrealized);
			}
		}

		/// <summary>
		/// Same as FindNode(object, AdvTreeNodeSearchMethod), however provides generic method type inferrencing.
		/// </summary>
		/// <typeparam name="T"> </typeparam>
		/// <param name="itemMatch"> </param>
		/// <param name="method"> </param>
		/// <param name="createIfUnrealized"> </param>
		/// <returns> </returns>
		public AdvTreeNode FindNode<T>(Predicate<T> itemMatch, AdvTreeNodeSearchMethod method, bool createIfUnrealized = true)
		{
			AdvTreeNode result = null;
			switch (method)
			{
				case AdvTreeNodeSearchMethod.TreeTraversal:
					result = FindNodeByTreeTraversal<T>(itemMatch, createIfUnrealized);
					break;
				case AdvTreeNodeSearchMethod.NodeTraversal:
					result = FindNodeByNodeTraversal<T>(itemMatch, createIfUnrealized, null);
					break;
			}
			
			return result;
		}

		/// <summary>
		/// Determines if and item is selected.
		/// </summary>
		/// <param name="item">An item in the collection.</param>
		/// <returns>true if specified item is selected; otherwise, false.</returns>
		public bool IsItemSelected(object item)
		{
			if (SelectionMode == SelectionMode.Single)
				return SelectedItem == item;
			else
				return SelectedItems != null && SelectedItems.Contains(item);
		}
		
		/// <summary>
		/// Gets the corresponding node at a particular point (if one exists)
		/// </summary>
		/// <param name="position">Position of the node in relation to the AdvTree</param>
		/// <returns>Node if found, otherwise null</returns>
		public AdvTreeNode GetNodeAt(Point position)
		{
			return this.HitTestForAll<AdvTreeNode>(position, null).LastOrDefault();
		}

		/// <summary>
		/// Returns the corresponding node at an index relative to the root partition
		/// </summary>
		/// <param name="index">Index to search for</param>
		/// <param name="create">Whether or not to force realization of the containers</param>
		/// <returns>AdvTreeNode if found, otherwise null</returns>
		public AdvTreeNode GetNodeAt(int index, bool create = false)
		{
			VirtualizingTreePanel itemsHostPanel = VirtualTreePanel;
			if (itemsHostPanel != null)
			{
				return ((AdvTreeItemContainerManager)ItemContainerManager).GetNodeAtTreeIndex(index, create);
			}
			else
			{
				return null;
			}
		}

		/// <summary>
		/// Returns the index of the specified node
		/// </summary>
		/// <param name="node">AdvTreeNode</param>
		/// <returns>Index if found, otherwise -1</returns>
		public int IndexOf(AdvTreeNode node)
		{
			VirtualizingTreePanel itemsHostPanel = VirtualTreePanel;
			if (itemsHostPanel != null)
			{
				return ((AdvTreeItemContainerManager)ItemContainerManager).GetTreeIndex(node);
			}
			else
			{
				return -1;
			}
		}
		
		#endregion

		#region Internal Methods
		
		internal void AddLogicalChildItem(object child)
		{
			AddLogicalChild(child);
		}
		
		#endregion

		#region Private Methods

		private static void OnCellSelectChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
		{
			((AdvTree)d).CellSelectChanged((bool)e.NewValue);
		}

		private static void OnMultiSelectRuleChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
		{
			((AdvTree)d).MultiSelectRuleChanged((AdvTreeMultiSelectRule)e.OldValue, (AdvTreeMultiSelectRule)e.NewValue);
		}

		private AdvTreeCell GetCellForSelection(AdvCellSelectionData selectionData)
		{
			AdvTreeNode container = FindNode(selectionData.RowItem, AdvTreeNodeSearchMethod.NodeTraversal);
			if (container != null)
			{
				return (AdvTreeCell)container.Cells.Where((cell) => cell.CellDefinition == selectionData.Definition).FirstOrDefault();
			}

			return null;
		}
		
		private bool HasSortableInheritedColumns()
		{
			if (!HasItems || !Items.CanSort)
				return false;

			foreach (AdvTreeNode node in this.ItemContainerManager.VisibleContainers.Cast<AdvTreeNode>())
			{
				if (node.InheritsColumns == AdvTreeNodeInheritsColumnsMode.Always)
					return true;
				
				if (node.InheritsColumns == AdvTreeNodeInheritsColumnsMode.Inherits && node.InheritsColumnDefinitions(ColumnDefinitions))
					return true;
			}
			
			return false;
		}

		private AdvTreeNode FindNodeByNodeTraversal<T>(Predicate<T> itemMatch, Boolean createIfUnrealized = false, AdvTreeNode parentNode = null)
		{
			// When creation is allowed at the root, a search without creation over already
			// realized containers runs first. Nodes are realized only if that cheaper pass finds
			// nothing.
			if (createIfUnrealized && parentNode == null)
			{
				AdvTreeNode found = FindNodeByNodeTraversal<T>(itemMatch);
				if (found != null)
					return found;
			}
			
			ItemsCollection items = parentNode != null ? parentNode.Items : Items;
			ItemContainerManager manager = parentNode != null ? parentNode.ItemContainerManager : ItemContainerManager;

            // Direct children are matched before any subtree is searched, so a match near the root
            // wins over a deeper one.
            foreach (object item in items)
            {
                if (item is T && itemMatch((T)item))
                {
                    return manager.ContainerFromItem(item, createIfUnrealized) as AdvTreeNode;
                }
            }

            foreach (object item in items)
			{
				AdvTreeNode node = manager.ContainerFromItem(item, createIfUnrealized) as AdvTreeNode;
				// Only containers that exist, or are created when creation is allowed, are
				// searched further down, so with createIfUnrealized false an unrealized subtree is
				// skipped.
				if (node != null && node.HasItems)
				{
					AdvTreeNode found = FindNodeByNodeTraversal<T>(itemMatch, createIfUnrealized, node);
					if (found != null)
					{
						return found;
					}
				}
			}

			return null;
		}
		
		private AdvTreeNode FindNodeByTreeTraversal<T>(Predicate<T> itemMatch, Boolean createIfUnrealized = true)
		{
			Stack chain = new Stack();
			// The helper fills a stack with the path of items down to the match. Popping it walks
			// from the root down, realizing one container per level, and the walk stops at the
			// first level whose container is missing.
			T result = new TreeDataTraversalHelper().FindItemInTree<T>(Items, itemMatch, ref chain);
			if (result == null)
				return null;

			ItemContainerManager m = ItemContainerManager;
			AdvTreeNode container = null;

			while (chain.Count > 0 && m != null)
			{
				object data = chain.Pop();
				
				AdvTreeNode node = m.ContainerFromItem(data, true) as AdvTreeNode;
				if (node == null)
					break;

				// Equals is used to spot the target along the path. An ancestor that equals the
				// result would also end the walk early at that ancestor.
				if (data.Equals(result))
				{
					container = node;
					break;
				}

				m = node.ItemContainerManager;
			}

			return container;
		}
		
		private void MultiSelectRuleChanged(AdvTreeMultiSelectRule oldRule, AdvTreeMultiSelectRule newRule)
		{
			// A rule change clears all selection rather than checking it against the new rule, so
			// no selection that breaks the rule survives.
			ClearSelection();
		}
		
		private void CellSelectChanged(Boolean cellSelect)
		{
			ClearSelection();
		}

		protected override void UpdateVisualStyle()
		{
			VisualStylesDictionary visualStylesDictionary;
			VisualStyle visualStyle = VisualStyleManager.GetCurrentVisualStyle(this, out visualStylesDictionary);

			if (visualStyle == VisualStyle.Default || visualStylesDictionary == null)
				return;

			AdvTreeVisualStyleDictionary treeDictionary = visualStylesDictionary.MergedDictionaries.OfType<AdvTreeVisualStyleDictionary>().SingleOrDefault();
			Office2010SkinColor skinColor = VisualStyleManager.GetOffice2010SkinColor(visualStyle);

			// Every known Office 2010 skin uses the Office2010 dictionary. A tree dictionary
			// of another kind is swapped out, and an existing Office2010 one is given the new skin
			// color in place instead of being replaced.
			if (skinColor != Office2010SkinColor.Unknown)
			{
				if (treeDictionary != null && !(treeDictionary is AdvTreeOffice2010Style))
				{
					visualStylesDictionary.MergedDictionaries.Remove(treeDictionary);
					treeDictionary = null;
				}

				if (treeDictionary == null)
				{
					treeDictionary = new AdvTreeOffice2010Style(skinColor, false);
					visualStylesDictionary.MergedDictionaries.Add(treeDictionary);
				}
				else
				{
					((AdvTreeOffice2010Style) treeDictionary).SkinColor = skinColor;
				}
			}
			else if (visualStyle == VisualStyle.WindowsExplorer)
			{
				if (treeDictionary != null && !(treeDictionary is AdvTreeWindowsExplorerStyle))
				{
					visualStylesDictionary.MergedDictionaries.Remove(treeDictionary);
					treeDictionary = null;
				}

				if (treeDictionary == null)
				{
					treeDictionary = new AdvTreeWindowsExplorerStyle(false);
					visualStylesDictionary.MergedDictionaries.Add(treeDictionary);
				}
			}
			else
			{
				// Styles with no tree dictionary of their own drop any leftover tree dictionary,
				// so stale brushes do not stay merged.
				if (treeDictionary != null)
				{
					visualStylesDictionary.MergedDictionaries.Remove(treeDictionary);
				}
			}

			// Already realized rows are told to refresh so they pick up the new dictionary. Rows
			// realized later take it up when they are created.
			foreach (AdvRowControl row in ExistingRows)
			{
				((AdvTreeNode) row).RefreshVisualStyle();
			}
		}
		
		#endregion
	}
}
