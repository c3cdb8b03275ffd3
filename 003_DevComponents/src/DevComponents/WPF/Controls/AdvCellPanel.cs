using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Threading;

namespace DevComponents.WPF.Controls
{
	/// <summary>
	/// Represents the panel of an <see cref="AdvRowControl"/> that manages the layout of cells.
	/// </summary>
	[DesignTimeVisible(false)]
	public class AdvCellPanel : Panel
	{
		private AdvRowControl parentRow;

		private bool measuring;

		private ScrollViewer attachedScrollViewer;

		private UIElement attachedTable;

		internal AdvRowControl ParentRow
		{
			get
			{
				return parentRow;
			}
			private set
			{
				parentRow = value;
			}
		}

		/// <summary>
		/// Gets whether this panel is actively virtualizing cells or not.
		/// </summary>
		protected bool IsVirtualizing
		{
			get
			{
				if (ParentRow != null && ParentRow.ParentTable != null && ParentRow.IsConnected && ParentRow.ParentTable.VirtualizingMode != VirtualizingMode.None && !ParentRow.ParentTable.SuppressCellVirtualization)
				{
					return true;
				}
				return false;
			}
		}

		/// <inheritdoc />
		protected override void OnInitialized(EventArgs e)
		{
			base.OnInitialized(e);
			// The panel must sit inside an AdvRowControl whose ParentTable is set when it
			// initializes; a null parent or table throws here, before any handler is attached.
			ParentRow = VisualTreeExtensions.GetVisualParent<AdvRowControl>(this, null, true);
			ScrollViewer scrollViewer = ParentRow.ParentTable.ScrollViewer;
			if (scrollViewer != null)
			{
				// Horizontal scrolling moves the non-pinned cells relative to the pinned ones, so
				// this panel needs to lay itself out again on each scroll.
				scrollViewer.ScrollChanged += HandleScrollChanged;
				attachedScrollViewer = scrollViewer;
			}
			DataContextChanged += HandleDataContextChanged;
			((UIElement)ParentRow.ParentTable).AddHandler(ColumnPresenter.PinChangedEvent, (Delegate)new RoutedEventHandler(HandleColumnPinChanged));
			attachedTable = (UIElement)ParentRow.ParentTable;
			Loaded += HandlePanelLoaded;
			Unloaded += HandlePanelUnloaded;
		}

		private void DetachTableHandlers()
		{
			if (attachedScrollViewer != null)
			{
				attachedScrollViewer.ScrollChanged -= HandleScrollChanged;
				attachedScrollViewer = null;
			}
			if (attachedTable != null)
			{
				attachedTable.RemoveHandler(ColumnPresenter.PinChangedEvent, (Delegate)new RoutedEventHandler(HandleColumnPinChanged));
				attachedTable = null;
			}
		}

		private void HandlePanelLoaded(object sender, RoutedEventArgs e)
		{
			DetachTableHandlers();
			if (ParentRow == null || ParentRow.ParentTable == null)
			{
				return;
			}
			attachedScrollViewer = ParentRow.ParentTable.ScrollViewer;
			if (attachedScrollViewer != null)
			{
				attachedScrollViewer.ScrollChanged += HandleScrollChanged;
			}
			attachedTable = (UIElement)ParentRow.ParentTable;
			attachedTable.AddHandler(ColumnPresenter.PinChangedEvent, (Delegate)new RoutedEventHandler(HandleColumnPinChanged));
		}

		private void HandlePanelUnloaded(object sender, RoutedEventArgs e)
		{
			DetachTableHandlers();
		}

		protected bool Measuring
		{
			get
			{
				return measuring;
			}
			set
			{
				measuring = value;
			}
		}

		/// <inheritdoc />
		protected override Size MeasureOverride(Size availableSize)
		{
			double num = 0.0;
			double num2 = 0.0;
			int num3 = 0;
			// An empty panel builds its cells from the row's column definitions before measuring,
			// so a new row never measures as zero width.
			if (InternalChildren.Count == 0)
			{
				UpdateCells();
			}
			// HandleColumnIsVirtualizedChanged reads this flag and defers UpdateCells while it is
			// set, so cells are not added or removed in the middle of this loop.
			Measuring = true;
			// Cells are measured in IndexInRow order, so the index passed to MeasureCell follows
			// column order, not child order.
			using (IEnumerator<AdvCellControl> enumerator = Enumerable.OfType<AdvCellControl>((IEnumerable)InternalChildren).OrderBy(c => c.IndexInRow).GetEnumerator())
			{
				while (enumerator.MoveNext())
				{
					AdvCellControl current = enumerator.Current;
					MeasureCell(current, availableSize.Height, num3++);
					double num4 = current.CellDefinition.ActualWidth;
					// A column's ActualWidth wins over the cell's desired width; desired width is
					// used only while ActualWidth is NaN.
					num = num + (double.IsNaN(num4) ? current.DesiredSize.Width : num4);
					num2 = Math.Max(num2, current.DesiredSize.Height);
				}
			}
			Measuring = false;
			// The total width is capped to a finite available width, so the row never asks for
			// more room than it has. An infinite width is left unclipped.
			if (!double.IsInfinity(availableSize.Width) && num > availableSize.Width)
			{
				num = availableSize.Width;
			}
			return new Size(num, num2);
		}

		private double GetViewportWidth()
		{
			double num = 0.0;
			if (ParentRow.ParentTable.ItemsHost is AdvTabularControlPanel advTabularControlPanel)
			{
				num = advTabularControlPanel.AvailableWidth;
			}
			if (num == 0.0 && ParentRow.ParentTable.ScrollViewer != null)
			{
				num = ScrollViewerExtensions.UsableActualWidth(ParentRow.ParentTable.ScrollViewer);
			}
			if (num == 0.0)
			{
				num = ((FrameworkElement)ParentRow.ParentTable).ActualWidth;
			}
			return num;
		}

		/// <inheritdoc />
		protected override Size ArrangeOverride(Size finalSize)
		{
			// Only connected cells are arranged. Disconnected ones keep whatever position they
			// last had until they are removed.
			List<AdvCellControl> list = Enumerable.ToList<AdvCellControl>(Enumerable.OrderBy<AdvCellControl, int>(Enumerable.Where<AdvCellControl>(Enumerable.OfType<AdvCellControl>((IEnumerable)InternalChildren), c => c.IsConnected), c => c.IndexInRow));
			Rect rect = new Rect(0.0, 0.0, 0.0, finalSize.Height);
			int visibleIndex = 0;
			double num = 0.0;
			double num2 = finalSize.Width;
			// double.MinValue means no right-pinned cell has been seen yet. It stays that way when
			// there are none, which turns off right-edge clipping below.
			double num3 = double.MinValue;
			// Right-pinned cells are reversed so the rightmost one is placed first, walking left
			// from the viewport edge. For example, a viewport of 500 with a row header of 40
			// starts at 460; widths 60 then 80 place the 80 cell at 380–460 and the 60 cell at
			// 320–380.
			foreach (AdvCellControl item in Enumerable.Reverse<AdvCellControl>(Enumerable.Where<AdvCellControl>((IEnumerable<AdvCellControl>)list, c => c.CellDefinition.Pin == ColumnPin.Right)))
			{
				item.ClearValue(UIElement.ClipProperty);
				if (num3 == double.MinValue)
				{
					if (ParentRow.ParentTable.ScrollViewer != null)
					{
						num3 = GetViewportWidth();
						if (ParentRow.ParentTable as AdvGrid != null)
						{
							// For an AdvGrid the row header takes part of the viewport, so the
							// right edge moves left by its width.
							num3 -= (ParentRow.ParentTable as AdvGrid).RowHeaderWidth;
						}
					}
					else
					{
						num3 = finalSize.Width;
					}
					rect.X = num3;
				}
				rect.Width = GetArrangeWidth(item, int.MaxValue);
				rect.X -= rect.Width;
				item.Arrange(rect);
				num2 = rect.X;
			}
			if (num3 != double.MinValue)
			{
				// num2 becomes the left edge of the right-pinned block. Non-pinned cells are
				// clipped at this edge or stretched to reach it.
				rect.X -= ParentRow.ParentTable.ColumnDefinitions.LayoutOffset;
				num2 = rect.X;
			}
			rect.X = 0.0;
			// Left-pinned cells go in order from x = 0 and share the visible index counter with
			// the non-pinned cells after them.
			foreach (AdvCellControl item2 in Enumerable.Where<AdvCellControl>((IEnumerable<AdvCellControl>)list, c => c.CellDefinition.Pin == ColumnPin.Left))
			{
				item2.ClearValue(UIElement.ClipProperty);
				rect.Width = GetArrangeWidth(item2, visibleIndex++);
				item2.Arrange(rect);
				rect.X += rect.Width;
				num = rect.X;
			}
			// LayoutWidth is added only when at least one left-pinned cell has a width. Otherwise
			// non-pinned cells start at 0.
			if (num > 0.0)
			{
				rect.X += ParentRow.ParentTable.ColumnDefinitions.LayoutWidth;
				num = rect.X;
			}
			double left = rect.X;
			// Subclasses may move the start left by the scroll offset; see
			// AdjustStartingPositionForNonPinnedCells.
			AdjustStartingPositionForNonPinnedCells(ref left);
			rect.X = left;
			ColumnDefinition val = null;
			// Only when a right-pinned block exists is the last non-pinned column looked up, from
			// the table's columns, so it can be stretched up to that block.
			if (num2 < num3)
			{
				val = Enumerable.LastOrDefault<ColumnDefinition>(Enumerable.Where<ColumnDefinition>((IEnumerable<ColumnDefinition>)ParentRow.ParentTable.ColumnDefinitions, c => c.Pin == ColumnPin.NotPinned));
			}
			foreach (AdvCellControl item3 in Enumerable.Where<AdvCellControl>((IEnumerable<AdvCellControl>)list, c => c.CellDefinition.Pin == ColumnPin.NotPinned))
			{
				double arrangeWidth = GetArrangeWidth(item3, visibleIndex++);
				rect.Width = arrangeWidth;
				// Zero-width cells (collapsed, disconnected or internally pinned) are placed
				// without a clip and do not move later cells.
				if (arrangeWidth == 0.0)
				{
					item3.Arrange(rect);
					continue;
				}
				Rect rect2 = new Rect(0.0, 0.0, arrangeWidth, rect.Height);
				if (num2 < num3)
				{
					// A cell that runs into the right-pinned block is clipped to the part left of
					// num2. Its arranged width stays the same, so later cells keep their
					// positions.
					if (rect.X + arrangeWidth > num2)
					{
						rect2.Width = Math.Max(0.0, num2 - rect.X);
					}
					else if (item3.CellDefinition == val)
					{
						rect.Width = Math.Max(0.0, num2 - rect.X);
						rect2.Width = rect.Width;
					}
				}
				// A cell scrolled under the left-pinned block loses its left part. For example,
				// with the block ending at 100 and the cell at 70, the clip starts 30 in.
				if (num > 0.0 && rect.X < num)
				{
					rect2.X = num - rect.Left;
				}
				// The clip is cleared when the whole cell shows, so an old clip from an earlier
				// scroll position does not linger.
				if (rect2.X > 0.0 || rect2.Width < rect.Width)
				{
					item3.Clip = new RectangleGeometry(rect2);
				}
				else
				{
					item3.ClearValue(UIElement.ClipProperty);
				}
				item3.Arrange(rect);
				rect.X += rect.Width;
			}
			return finalSize;
		}

		/// <summary>
		/// Gets the width value used in <see cref="M:System.Windows.Controls.Panel.ArrangeOverride(System.Windows.Size)"/>.
		/// </summary>
		/// <param name="cell">Cell that will be arranged.</param>
		/// <param name="visibleIndex">Index of visible cells </param>
		/// <returns>Width</returns>
		protected virtual double GetArrangeWidth(AdvCellControl cell, int visibleIndex)
		{
			// Collapsed, disconnected and internally pinned cells all get zero width, which the
			// arrange loop treats as "place but skip".
			if (cell.Visibility == Visibility.Collapsed || !cell.IsConnected || cell.CellDefinition.IsPinnedInternal)
			{
				return 0.0;
			}
			if (!double.IsNaN(cell.CellDefinition.ActualWidth))
			{
				return cell.CellDefinition.ActualWidth;
			}
			return cell.DesiredSize.Width;
		}

		/// <summary>
		/// Measures the given cell control.
		/// </summary>
		/// <param name="cell">Cell to measure.</param>
		/// <param name="measureHeight">Height value to use for cell measurement.</param>
		/// <param name="visibleIndex">Index of visible cells.</param>
		protected virtual void MeasureCell(AdvCellControl cell, double measureHeight, int visibleIndex)
		{
			ColumnDefinition cellDefinition = cell.CellDefinition;
			double num = cellDefinition.ActualWidth;
			bool num2 = cell.CellDefinition.NeedsContentMeasure;
			double num3;
			// Columns that need their content measured, or have no width yet, are measured at
			// infinite width, so the desired width shows the content's natural size.
			if (num2 || double.IsNaN(num))
			{
				num3 = double.PositiveInfinity;
			}
			else
			{
				num3 = num;
			}
			cell.Measure(new Size(num3, measureHeight));
			if (num2)
			{
				// The desired width is reported back to the column, which can then settle its
				// ActualWidth.
				cell.CellDefinition.MeasureContent(cell.DesiredSize.Width);
			}
		}

		/// <summary>
		/// Adjusts the starting position of arrangement of non-pinned cells based on indexes of columns that
		/// are scrolled out of viewport.
		/// </summary>
		/// <param name="left">Left coordinate used to start arrangement of non-pinned cells.</param>
		protected virtual void AdjustStartingPositionForNonPinnedCells(ref double left)
		{
			// The offset applies only under logical scrolling (CanContentScroll). With physical
			// scrolling the ScrollViewer moves the content itself.
			double num = ((ParentRow.ParentTable.ScrollViewer != null && ParentRow.ParentTable.ScrollViewer.CanContentScroll) ? ParentRow.ParentTable.ScrollViewer.HorizontalOffset : 0.0);
			if (num <= 0.0)
			{
				return;
			}
			left -= num;
			// Leading visible non-pinned columns that are internally pinned have no cell width, so
			// their widths are added back. The first one that is not internally pinned ends the
			// loop. Collapsed and pinned columns are skipped.
			foreach (ColumnDefinition columnDefinition in (IEnumerable<ColumnDefinition>)ParentRow.CellDefinitions)
			{
				if (columnDefinition.Visibility != Visibility.Collapsed && columnDefinition.Pin == ColumnPin.NotPinned)
				{
					if (!columnDefinition.IsPinnedInternal)
					{
						break;
					}
					left += columnDefinition.ActualWidth;
				}
			}
		}

		/// <summary>
		/// Gets whether a cell should be virtualized or not.
		/// </summary>
		/// <param name="cell">Cell to evaluate.</param>
		/// <returns>true if the cell should be virtualized; otherwise false.</returns>
		protected virtual bool ShouldVirtualize(AdvCellControl cell)
		{
			// Focused and selected cells are never virtualized, so focus and selection survive
			// scrolling.
			if (!IsVirtualizing || cell.IsFocused || cell.IsSelected)
			{
				return false;
			}
			return true;
		}

		/// <summary>
		/// Invoked when the width of a particular column definition is changed in <see cref="P:DevComponents.WPF.Controls.AdvCellPanel.ParentRow" />;
		/// by default this will invalidate measurement of this panel.
		/// </summary>
		/// <param name="sender">Shows object that triggered event.</param>
		/// <param name="e">Event arguments.</param>
		protected virtual void HandleColumnPixelWidthChanged(object sender, ColumnEventArgs e)
		{
			InvalidateMeasure();
		}

		/// <summary>
		/// Invoked when the column definitions collection changes in <see cref="P:DevComponents.WPF.Controls.AdvCellPanel.ParentRow" />;
		/// by default this will re-generated cells based on columns in <see cref="P:DevComponents.WPF.Controls.AdvCellPanel.ParentRow" />.
		/// </summary>
		/// <param name="sender">Shows object that triggered event.</param>
		/// <param name="e">Event arguments.</param>
		protected virtual void HandleColumnsCollectionChanged(object sender, System.Collections.Specialized.NotifyCollectionChangedEventArgs e)
		{
			UpdateCells();
		}

		/// <summary>
		/// Invoked when the scroll viewer of the parent table scrolls; invalidates measurement on horizontal changes.
		/// </summary>
		/// <param name="sender">Shows object that triggered event.</param>
		/// <param name="e">Event arguments.</param>
		protected virtual void HandleScrollChanged(object sender, ScrollChangedEventArgs e)
		{
			// Vertical-only scrolling leaves the horizontal layout as it is, so it causes no new
			// measure.
			if (e.HorizontalChange != 0.0 || e.ViewportWidthChange != 0.0)
			{
				InvalidateMeasure();
			}
		}

		/// <summary>
		/// Invoked when a the pinned state is changed for one columns; by default this will invalidate measurement of this panel.
		/// </summary>
		/// <param name="sender">Shows object that triggered event.</param>
		/// <param name="e">Event arguments.</param>
		protected virtual void HandleColumnPinChanged(object sender, RoutedEventArgs e)
		{
			InvalidateMeasure();
		}

		/// <summary>
		/// Invoked when the <see cref="P:DevComponents.WPF.Controls.ColumnDefinition.IsVirtualized" /> value is changed on one of the columns from <see cref="P:DevComponents.WPF.Controls.AdvCellPanel.ParentRow" />; by default
		/// this will update generated cells based on <see cref="P:DevComponents.WPF.Controls.AdvCellPanel.ParentRow" />.
		/// </summary>
		/// <param name="sender">Shows object that triggered event.</param>
		/// <param name="e">Event arguments.</param>
		protected virtual void HandleColumnIsVirtualizedChanged(object sender, ColumnEventArgs e)
		{
			if (Measuring)
			{
				// Inside a measure pass the rebuild is queued at Send priority. It then runs right
				// after the pass instead of changing children during it.
				Dispatcher.BeginInvoke((Delegate)new Action(UpdateCells), DispatcherPriority.Send, Array.Empty<object>());
			}
			else
			{
				UpdateCells();
			}
		}

		/// <inheritdoc cref="E:System.Windows.FrameworkElement.DataContextChanged" />
		protected virtual void HandleDataContextChanged(object sender, DependencyPropertyChangedEventArgs e)
		{
			InvalidateMeasure();
		}

		/// <summary>
		/// Cells are disconnected but not removed here. They stay as children until the next
		/// UpdateCells removes or reuses them.
		/// </summary>
		internal void DetachColumns(ColumnDefinitionCollection columns)
		{
			columns.ColumnStateChanged -= HandleColumnPixelWidthChanged;
			columns.CollectionChanged -= HandleColumnsCollectionChanged;
			columns.ColumnLayoutChanged -= HandleColumnIsVirtualizedChanged;
			foreach (AdvCellControl item in InternalChildren)
			{
				item.Disconnect();
			}
		}

		internal void AttachColumns(ColumnDefinitionCollection columns)
		{
			columns.ColumnStateChanged += HandleColumnPixelWidthChanged;
			columns.CollectionChanged += HandleColumnsCollectionChanged;
			columns.ColumnLayoutChanged += HandleColumnIsVirtualizedChanged;
			UpdateCells();
		}

		/// <summary>
		/// Lookup order: a connected cell for the column; a disconnected one for it, reconnected
		/// when connect is true; then a spare cell with no definition; then a new cell. With
		/// connect false the result is a connected match or null.
		/// </summary>
		internal AdvCellControl GetCell(ColumnDefinition column, bool connect)
		{
			AdvCellControl advCellControl = null;
			AdvCellControl advCellControl2 = null;
			for (int i = 0; i < InternalChildren.Count; i++)
			{
				AdvCellControl advCellControl3 = (AdvCellControl)InternalChildren[i];
				if (advCellControl3.CellDefinition == column)
				{
					if (advCellControl3.IsConnected)
					{
						advCellControl2 = advCellControl3;
					}
					else if (connect)
					{
						advCellControl3.Connect(ParentRow, column);
						advCellControl2 = advCellControl3;
					}
					if (advCellControl2 != null)
					{
						break;
					}
				}
				else if (connect && advCellControl3.CellDefinition == null)
				{
					// When several spare cells exist, the last one found is reused.
					advCellControl = advCellControl3;
				}
			}
			if (advCellControl2 == null && connect)
			{
				advCellControl2 = advCellControl;
				if (advCellControl2 == null)
				{
					advCellControl2 = CreateAndAddCell(column);
				}
				else
				{
					advCellControl2.Connect(ParentRow, column);
				}
			}
			return advCellControl2;
		}

		private void UpdateCells()
		{
			// A row with no cell definitions drops all its cells.
			ColumnDefinitionCollection val = ParentRow.CellDefinitions;
			if (val == null)
			{
				if (InternalChildren.Count > 0)
				{
					InternalChildren.Clear();
				}
				return;
			}
			foreach (ColumnDefinition item in (IEnumerable<ColumnDefinition>)val)
			{
				// Internally pinned columns are looked up without connecting. An existing
				// connected cell for one is dropped unless it is focused or selected.
				AdvCellControl cell = GetCell(item, !item.IsPinnedInternal);
				if (cell != null && item.IsPinnedInternal && ShouldVirtualize(cell))
				{
					cell.Disconnect();
				}
			}
			// Removal comes after the loop, so GetCell can still reuse disconnected cells while
			// the loop runs.
			RemoveDisconnectedCells();
			InvalidateMeasure();
		}

		private AdvCellControl CreateAndAddCell(ColumnDefinition column)
		{
			AdvCellControl advCellControl = ParentRow.CreateCell();
			advCellControl.Connect(ParentRow, column);
			InternalChildren.Add(advCellControl);
			return advCellControl;
		}

		private void RemoveDisconnectedCells()
		{
			// Walking backwards keeps RemoveAt from shifting cells that have not been checked yet.
			for (int num = InternalChildren.Count - 1; num >= 0; num--)
			{
				if (!((AdvCellControl)InternalChildren[num]).IsConnected)
				{
					InternalChildren.RemoveAt(num);
				}
			}
		}
	}
}
