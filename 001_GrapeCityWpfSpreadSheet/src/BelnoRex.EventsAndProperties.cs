/*
 * Provides the spreadsheet control's pop-ups, printing entry points, hover highlighting, cell
 * events, workbook-level properties and the new data row. Tooltips, the dragging tooltip and the
 * context menu are built once, stored in fields and then repositioned on later calls. Background
 * highlighting keeps the current hover target in _backgroundHoverSupport, and a cell background
 * lit under it in _transparentHighlight, until a different target arrives. The new data row keeps
 * its selection, anchor column and pending values in fields. SelectNewRow, the anchor moves,
 * CommitNewRow, GetActiveCell and CreateCellEditCommand all read or change those fields.
 */
using GrapeCity.CalcEngine;
using GrapeCity.Common;
using GrapeCity.Spreadsheet;
using GrapeCity.Spreadsheet.Commands;
using GrapeCity.Spreadsheet.UI;
using GrapeCity.Wpf.SpreadSheet.CellType;
using GrapeCity.Wpf.SpreadSheet.Controls;
using GrapeCity.Wpf.SpreadSheet.Printing;
using GrapeCity.Wpf.SpreadSheet.UI;
using GrapeCity.Wpf.SpreadSheet.Views;
using GrapeCity.Wpf.SpreadSheet.Views.Spreadsheet;
using System;
using System.ComponentModel;
using System.ComponentModel.Design;
using System.Configuration.Assemblies;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Runtime.CompilerServices;
using System.Windows;
using System.Windows.Automation;
using System.Windows.Automation.Peers;
using System.Windows.Automation.Provider;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Documents;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Media.Effects;
using System.Windows.Threading;

using GrapeCity.Wpf.SpreadSheet.UI.Commands;
using PathF = System.IO.Path;

namespace GrapeCity.Wpf.SpreadSheet {
	public partial class BelnoRex : Control, GenericAdorner<ResizingLine>.IAdornerLayout, GrapeCity.Wpf.SpreadSheet.CellType.IBackgroundHoverManager {
		/// <summary>
		/// Shows, moves or hides the single shared tooltip; an empty message closes it only when
		/// the tooltip of that same type is the one open.
		/// </summary>
		internal void ShowTooltip(string title, string message, TooltipType type, double x = Double.NaN, double y = Double.NaN) {
			// Print view shows no tooltip at all, and also leaves any open tooltip as it is.
			if (ViewMode == ViewMode.Print)
				return;  // 不显示tooltip
			var toolTip = _tooltip;
			if (String.IsNullOrEmpty(message)) {
				// A request to clear another type's tooltip does nothing, so one kind of tooltip
				// cannot close another kind.
				if (type == _tooltipType && toolTip != null) {
					toolTip.IsOpen = false;
					_tooltip = null;
				}
				return;
			}

			StackPanel panel;
			TextBlock titleElement, textElement;
			// The tooltip and its two text blocks are built once. Later calls recover them by
			// position, so the panel must keep the title at child 0 and the text at child 1.
			if (toolTip == null) {
				toolTip = new ToolTip();
				toolTip.PlacementTarget = this;
				toolTip.Placement = PlacementMode.Relative;
				_tooltip = toolTip;

				panel = new StackPanel();
				titleElement = new TextBlock();
				titleElement.FontWeight = FontWeights.Bold;
				panel.Children.Add(titleElement);
				textElement = new TextBlock();
				panel.Children.Add(textElement);
				toolTip.Content = panel;

				var skin = _spreadSkin;
				toolTip.Background = skin.ToolTipBackground;
				toolTip.Foreground = skin.ToolTipForeground;
			}
			else {
				panel = (StackPanel)toolTip.Content;
				titleElement = (TextBlock)panel.Children[0];
				textElement = (TextBlock)panel.Children[1];
			}
			// A null or empty title collapses the bold line so only the message shows.
			if (String.IsNullOrEmpty(title))
				titleElement.Visibility = Visibility.Collapsed;
			else {
				titleElement.Visibility = Visibility.Visible;
				titleElement.Text = title;
			}
			textElement.Text = message;

			// A missing coordinate is taken from the mouse position relative to this control; a
			// given one is used as is.
			if (Double.IsNaN(x)) {
				var pos = Mouse.GetPosition(this);
				x = pos.X;
				if (Double.IsNaN(y))
					y = pos.Y;
			}
			else if (Double.IsNaN(y))
				y = Mouse.GetPosition(this).Y;
			toolTip.HorizontalOffset = x;
			toolTip.VerticalOffset = y;
			// Clamping and opening are posted to the dispatcher rather than done now, and only run
			// if this tooltip is still the current one by then.
			Dispatcher.BeginInvoke((Action)(() => {
				if (ReferenceEquals(toolTip, _tooltip)) {  // 防止先移除后击发bug
					// An offset below zero is set to zero. One past the edge is pulled back by the
					// tooltip's size; for example, height 300, offset 350 and desired height 40
					// give 260.
					if (toolTip.VerticalOffset < 0)
						toolTip.VerticalOffset = 0;
					else if (toolTip.VerticalOffset > ActualHeight)
						toolTip.VerticalOffset = ActualHeight - toolTip.DesiredSize.Height;
					if (toolTip.HorizontalOffset < 0)
						toolTip.HorizontalOffset = 0;
					else if (toolTip.HorizontalOffset > ActualWidth)
						toolTip.HorizontalOffset = ActualWidth - toolTip.DesiredSize.Width;
					toolTip.IsOpen = true;
				}
			}), DispatcherPriority.Normal);
			// The type is recorded at once, before the posted open runs, so a clear request for
			// this type made right afterwards is matched.
			_tooltipType = type;
		}

		/// <summary>
		/// Opens a context menu at a point in this control, falling back to the control's own
		/// ContextMenu when none is passed.
		/// </summary>
		internal void OnContextMenu(Point position, ContextMenu contextMenu = null) {
			if (contextMenu == null)
				contextMenu = ContextMenu;

			if (contextMenu != null) {
				Type type = typeof(ContextMenuEventArgs);
				// ContextMenuEventArgs has no public constructor, so reflection builds an opening
				// event for this control at the given point; the arguments must match that
				// non-public constructor's order.
				var contextMenuClosing = (ContextMenuEventArgs)type.Assembly.CreateInstance(type.FullName, false, BindingFlags.NonPublic | BindingFlags.Instance, null, new object[] { this, true, position.X, position.Y }, null, null);
				if (contextMenuClosing != null) {
					// The flag is set only while the event is raised, so OnContextMenuOpening lets
					// this manual event through instead of marking it handled.
					_manualHandlingContextMenu = true;
					RaiseEvent(contextMenuClosing);
					_manualHandlingContextMenu = false;
				}
				// Focus scope is set to the menu itself, so keyboard focus stays inside the menu
				// while it is open.
				FocusManager.SetFocusedElement(contextMenu, contextMenu);
				contextMenu.Placement = PlacementMode.RelativePoint;
				contextMenu.VerticalOffset = position.Y;
				contextMenu.HorizontalOffset = position.X;
				// The handler is removed again in ContextMenu_Closed, so each open adds exactly
				// one subscription.
				contextMenu.Closed += ContextMenu_Closed;
				// Any shared tooltip is closed first, whatever its type, so it does not sit over
				// the menu.
				ShowTooltip(null, null, TooltipType.Others);
				contextMenu.IsOpen = true;
			}
		}

		/// <summary>
		/// Raises the matching closing event when the menu closes, then refreshes hover state under
		/// the mouse.
		/// </summary>
		private void ContextMenu_Closed(object sender, RoutedEventArgs e) {
			var menu = (ContextMenu)sender;
			menu.Closed -= ContextMenu_Closed;
			Type type = typeof(ContextMenuEventArgs);
			// Same reflection as in OnContextMenu, using the two-argument form with false to mark
			// a closing event.
			var contextMenuClosing = (ContextMenuEventArgs)type.Assembly.CreateInstance(type.FullName, false, BindingFlags.NonPublic | BindingFlags.Instance, null, new object[] { this, false }, null, null);
			if (contextMenuClosing != null) {
				RaiseEvent(contextMenuClosing);
			}

			// While the menu was open the elements under it got no mouse moves, so one is sent now
			// to update their hover look.
			SimulateMouseMoveForTopElement();
		}

		/// <summary>
		/// Raises a MouseMove on whatever element is under the mouse, so that element can refresh
		/// its hover state without a real move.
		/// </summary>
		private void SimulateMouseMoveForTopElement() {
			var mousePos = Mouse.GetPosition(this);
			var elementAtPoint = InputHitTest(mousePos);

			if (elementAtPoint != null) {
				// The event carries a timestamp of zero and starts unhandled, so handlers treat it
				// as a normal move.
				var previewArgs = new MouseEventArgs(Mouse.PrimaryDevice, 0) {
					RoutedEvent = MouseMoveEvent,
					Source = elementAtPoint,
					Handled = false
				};
				elementAtPoint.RaiseEvent(previewArgs);
			}
		}

		/// <summary>
		/// Blocks the framework's default context menu for every source except the spread's own
		/// scroll bars.
		/// </summary>
		protected override void OnContextMenuOpening(ContextMenuEventArgs e) {
			// While OnContextMenu raises the event itself the flag is set, and the event must pass
			// through.
			if (!_manualHandlingContextMenu) {
				//SpreadSheet中有自己的上下文菜单，不需要默认菜单
				var source = e.Source as SpreadScrollBar;
				if (source == null)
					e.Handled = true;
			}
		}

		/// <summary>
		/// Shows the reference text of a range being dragged in a small tooltip set 16 pixels from
		/// the mouse, on the side given by the drag direction.
		/// </summary>
		internal void ShowDraggingTooltip(Spreadsheet.Reference range, ExpandDirection direction) {
			var sheet = ActiveSheet;
			// A range whose row equals the row value SelectNewRow stores for the new row gets no
			// tooltip.
			if (range.Row != 2147483646) {
				RangeReference reference;
				// A range covering all columns becomes a rows-only reference; with 16384 columns,
				// rows 3 to 5 and columns 0 to 16383 give a rows 3 to 5 reference. One covering
				// all rows becomes a columns-only reference, and anything else stays a plain cell
				// range.
				if (range.Column == 0 && range.Column2 == sheet.ColumnCount - 1 && range.RowCount > 0)
					reference = new RangeReference(range.Row, -1, CellRelation.Absolute, range.Row2, -1, CellRelation.Absolute);
				else if (range.Row == 0 && range.Row2 == sheet.RowCount - 1)
					reference = new RangeReference(-1, range.Column, CellRelation.RelativeRow, -1, range.Column2, CellRelation.RelativeRow);
				else
					reference = new RangeReference(range.Row, range.Column, CellRelation.None, range.Row2, range.Column2, CellRelation.None);
				// The flag is true when the engine uses A1 style. In that case the text is
				// unparsed as A1; otherwise the relative reference is shifted and unparsed as
				// R1C1.
				bool useR1C1 = WorkbookInternal.WorkbookSet.CalculationEngine.ReferenceStyle == ReferenceStyle.A1;
				if (!useR1C1) {
					int row, column;
					sheet.View.GetActiveCell(out row, out column);
					// 相对引用把当前单元格作为参考
					reference = reference.ToContextWithoutReorder(row < 0 ? 0 : -row, column < 0 ? 0 : -column);
				}
				var text = useR1C1 ? FormulaEngine.UnparseA1Reference(reference) : FormulaEngine.UnparseR1C1Reference(reference);

				// The dragging tooltip is created once and reused. StaysOpen false lets it close
				// on an outside click.
				var tooltip = _draggingTooltip;
				if (tooltip == null) {
					tooltip = new ToolTip();
					tooltip.HasDropShadow = true;
					tooltip.StaysOpen = false;
					_draggingTooltip = tooltip;
				}
				tooltip.Content = text;
				tooltip.Placement = PlacementMode.Relative;
				switch (direction) {
					case ExpandDirection.Up:
						// Up and Left place the tooltip before the mouse using its current
						// ActualHeight or ActualWidth. That size is zero until the tooltip has
						// been shown once.
						tooltip.VerticalOffset = Mouse.GetPosition(this).Y - 16 - tooltip.ActualHeight;
						tooltip.HorizontalOffset = Mouse.GetPosition(this).X;
						break;
					case ExpandDirection.Left:
						tooltip.HorizontalOffset = Mouse.GetPosition(this).X - 16 - tooltip.ActualWidth;
						tooltip.VerticalOffset = Mouse.GetPosition(this).Y;
						break;
					case ExpandDirection.Right:
						tooltip.HorizontalOffset = Mouse.GetPosition(this).X + 16;
						tooltip.VerticalOffset = Mouse.GetPosition(this).Y;
						break;
					default:
						tooltip.VerticalOffset = Mouse.GetPosition(this).Y + 16;
						tooltip.HorizontalOffset = Mouse.GetPosition(this).X;
						break;
				}
				// PlacementTarget is set only on opening, because HideDraggingTooltip clears it
				// again.
				if (!tooltip.IsOpen) {
					tooltip.PlacementTarget = this;
					tooltip.IsOpen = true;
				}
			}
		}

		/// <summary>
		/// Closes the dragging tooltip and drops its link to this control; it is kept for the next
		/// drag.
		/// </summary>
		internal void HideDraggingTooltip() {
			if (_draggingTooltip != null) {
				_draggingTooltip.IsOpen = false;
				_draggingTooltip.PlacementTarget = null;
			}
		}
		/// <summary>
		/// 打印指定的工作表
		/// </summary>
		/// <param name="sheetIndex">工作表的索引，如果没有指定索引（负数），就打印所有工作表</param>
		/// <param name="printSettings">打印页面的设置，如果没有指定就从打印设置对话框视同默认设置</param>
		public void Print(int sheetIndex = -1, PrintSettings printSettings = null, bool showDialog = false) {
			// Printer is built for this control on every call, so print state does not outlive the
			// call.
			Printer printer = new Printer(this);
			// A negative index passes null, which Printer treats as every sheet. Any other index
			// must be in range of WorkbookInternal.Sheets.
			printer.Print(
				sheetIndex < 0
				? null
				: (Worksheet)WorkbookInternal.Sheets[sheetIndex], printSettings, showDialog);
		}


		/// <summary>
		/// Chooses the sheet the same way as Print, but returns the document source Printer builds
		/// instead of sending it to a printer.
		/// </summary>
		public System.Windows.Documents.IDocumentPaginatorSource PrintToDocument(int sheetIndex = -1, PrintSettings printSettings = null) {
			Printer printer = new Printer(this);
			return printer.PrintToDocument(
				sheetIndex < 0
				? null
				: (Worksheet)WorkbookInternal.Sheets[sheetIndex], printSettings);
		}

		/// <summary>
		/// Non-null only while DrawForPrinting's callback runs.
		/// </summary>
		private LayoutData _printingLayoutData;

		/// <summary>
		/// Runs <paramref name="draw"/> with the control set to draw a sheet on paper: the cell
		/// layers read that sheet's own layout, at its zoom, and no selection is shown.
		/// </summary>
		internal void DrawForPrinting(Worksheet sheet, Action draw) {
			// The earlier view mode is saved so the finally block can put it back even if draw
			// throws.
			ViewMode viewMode = _viewMode;
			_printingLayoutData = new LayoutData(sheet, sheet.View.ZoomScale, double.MaxValue);
			_viewMode = ViewMode.Print;
			try {
				draw();
			}
			finally {
				_viewMode = viewMode;
				_printingLayoutData = null;
			}
		}

		/// <summary>
		/// 获取默认的 <see cref="Cursor"/>, 如果未被自定义则返回 SpreadCursorType.ExcelSelection。
		/// 此方法仅用于内部。
		/// </summary>
		internal Cursor GetDefaultCursor() {
			// A Cursor set on the control wins; otherwise the spreadsheet's selection cursor is
			// used.
			return Cursor ?? SpreadCursors.GetCursor(SpreadCursorType.ExcelSelection);
		}


		/// <summary>
		/// 高亮特定的单元格背景。
		/// </summary>
		/// <param name="backgroundHover">要高亮的单元格背景。</param>
		void IBackgroundHoverManager.Highlight(IBackgroundHoverSupport backgroundHover) {
			// Interface callers always use the transparent highlight lookup, because the internal
			// overload is called with its default.
			Highlight(backgroundHover);
		}

		/// <summary>
		/// Moves the hover highlight to a new background target. When the target is new, it also
		/// lights the cell background under the mouse. Null ends the hover and gives hot tracking
		/// back to each pane. Passing the current target again does nothing.
		/// </summary>
		internal void Highlight(IBackgroundHoverSupport backgroundHover, bool ignoreTransparentHighlight = false) {
			var activeSheet = ActiveSheet;
			if (activeSheet != null) {
				var layout = activeSheet.LayoutManager;
				if (!ReferenceEquals(_backgroundHoverSupport, backgroundHover)) {
					// The previous target and any cell background lit with it are cleared before
					// the new one is stored.
					if (_backgroundHoverSupport != null) {
						_backgroundHoverSupport.Clear();
						if (_transparentHighlight != null) {
							_transparentHighlight.ClearInternal();
						}
					}

					_backgroundHoverSupport = backgroundHover;

					if (backgroundHover != null) {
						// Every pane of the active sheet is visited, because the mouse can be over
						// any of the split panes.
						for (int vpIndex = 0, vpCount = layout.GetVerticalPaneCount(); vpIndex < vpCount; vpIndex++) {
							for (int hpIndex = 0, hpCount = layout.GetHorizontalPaneCount(); hpIndex < hpCount; hpIndex++) {
								var viewport = GetPane(vpIndex, hpIndex).Viewport;
								// 让 HoverCell 不进行 HotTracking
								var hoverCellLayer = viewport.HoverCellLayer;
								if (hoverCellLayer != null) {
									hoverCellLayer.SuspendPaintHover = true;
									hoverCellLayer.ClearHoverCell();
								}

								// 找出当前鼠标位置对应的背景
								var paneSize = viewport.RenderSize;
								var pos = Mouse.GetPosition(viewport);
								// Only a pane that has rows and the mouse inside its cell area is
								// checked for a background, and only when auto-scroll is not
								// running.
								if (!ignoreTransparentHighlight && viewport.Row != PaneContainer.NoAssociatedRow &&
									pos.X >= viewport.PaneOffsetX && pos.X <= paneSize.Width &&
									pos.Y >= viewport.PaneOffsetY && pos.Y <= paneSize.Height &&
									!viewport.Spread.AutoScrollManager.IsAutoScrolling) {

									int row, column;
									// The cell under the mouse is found first, then compared with
									// the hover target's own cell.
									viewport.GetCellLocation(pos, out row, out column);
									var visual = backgroundHover as Visual;
									if (visual != null) {
										// When the target is a Visual, its model cell is found and
										// turned into a view reference before any background
										// lookup.
										var cell = GetCell(visual, pos, out int celRowOffset, out int cellColOffset);
										Spreadsheet.Reference viewRegion = Spreadsheet.Reference.Empty;
										if (LayoutData.ConvertModelReferenceToViewReference(new Spreadsheet.Reference(cell.Row, cell.Column, cell.Row, cell.Column), out viewRegion)) {
											// If the target's cell is merged, the background of
											// the whole merged area is lit and this row of panes
											// stops here.
											if (viewport.TryGetMergedCell(viewRegion.Row, viewRegion.Column, true, ref viewRegion)) {
												_transparentHighlight = viewport.MergedCellsContentLayer.FindCellBackgroundHoverSupport(viewRegion.Row, viewRegion.Column);
												if (_transparentHighlight != null) {
													_transparentHighlight.HighlightInternal();
												}
												break;
											}
											// If the target sits in a cell other than the one
											// under the mouse, no cell background is lit.
											if (cell.Row != row || cell.Column != column) {
												_transparentHighlight = null;
												break;
											}
										}
										else {
											// When the model cell cannot be converted to a view
											// reference, no cell background is lit for this pane
											// row.
											_transparentHighlight = null;
											break;
										}
									}
									Spreadsheet.Reference mergedReference = Spreadsheet.Reference.Empty;
									CellBackground transparentHighlight;
									// The merged area's background is preferred when the cell
									// under the mouse is merged; otherwise the plain cell's
									// background is used.
									if (viewport.TryGetMergedCell(row, column, true, ref mergedReference))
										transparentHighlight = viewport.MergedCellsContentLayer.FindCellBackgroundHoverSupport(mergedReference.Row, mergedReference.Column);
									else
										transparentHighlight = viewport.CellsContentLayer.FindCellBackgroundHoverSupport(row, column);

									// The first background found is lit and stored. The break ends
									// only the inner loop over horizontal panes.
									if (transparentHighlight != null) {
										_transparentHighlight = transparentHighlight;
										_transparentHighlight.HighlightInternal();
										break;
									}
								}
							}
						}

						// The target itself is lit after the panes are handled, whether or not a
						// cell background was found.
						backgroundHover.Highlight();
					}
					else {
						// With no target, each pane's hover layer resumes painting and is updated
						// at once for the current mouse position.
						for (int vpIndex = 0, vpCount = layout.GetVerticalPaneCount(); vpIndex < vpCount; vpIndex++) {
							for (int hpIndex = 0, hpCount = layout.GetHorizontalPaneCount(); hpIndex < hpCount; hpIndex++) {
								var viewport = GetPane(vpIndex, hpIndex).Viewport;
								var hoverCellLayer = viewport.HoverCellLayer;
								if (hoverCellLayer != null) {
									hoverCellLayer.SuspendPaintHover = false;
									hoverCellLayer.UpdateHoverCell(Mouse.GetPosition(viewport), true);
								}
							}
						}
					}
				}
			}
		}

		#region events
		/// <summary>
		/// Occurs when creation of an object for the data item is complete.
		/// </summary>
		public event DataItemCreatedEventHandler DataItemCreated
		{
			// Stored as a routed event handler, so it follows WPF routing rather than a plain
			// delegate field.
			add { AddHandler(DataItemCreatedEvent, value); }
			remove { RemoveHandler(DataItemCreatedEvent, value); }
		}

		/// <summary>
		/// Occurs when mouse's right button is clicked.
		/// </summary>
		public event BeforeRightClickEventHandler BeforeRightClick
		{
			add { AddHandler(BeforeRightClickEvent, value); }
			remove { RemoveHandler(BeforeRightClickEvent, value); }
		}

		/// <summary>
		/// Occurs when one cell enters another cell.
		/// </summary>
		public event EventHandler<EnterCellEventArgs> EnterCell
		{
			add { AddHandler(EnterCellEvent, value); }
			remove { RemoveHandler(EnterCellEvent, value); }
		}

		/// <summary>
		/// Occurs when one cell leaves another one.
		/// </summary>
		public event EventHandler<LeaveCellEventArgs> LeaveCell
		{
			add { AddHandler(LeaveCellEvent, value); }
			remove { RemoveHandler(LeaveCellEvent, value); }
		}

		/// <summary>
		/// Occurs when a command (an edit, a paste, a fill, a format, an undo or a redo), a dialog's
		/// change, or a sheet added or renamed on the sheet tabs, has changed the workbook.
		/// </summary>
		public event EventHandler WorkbookChanged;

		/// <summary>
		/// Raises WorkbookChanged; a change made outside the command manager calls it itself.
		/// </summary>
		internal void OnWorkbookChanged() {
			// Raised with empty arguments; handlers get no detail of what changed.
			WorkbookChanged?.Invoke(this, EventArgs.Empty);
		}
		#endregion

		/// <summary>
		/// Raises BeforeRightClick; handlers may swap the menu, and a cancelled event returns null
		/// so no menu is shown.
		/// </summary>
		internal ContextMenu OnBeforeRightClick(ContextMenu contextMenu) {
			BeforeRightClickEventArgs args = new BeforeRightClickEventArgs(
				this,
				contextMenu);
			RaiseEvent(args);
			return !args.Cancel ? args.ContextMenu : null;
		}

		/// <summary>
		/// Returns true when a handler cancelled leaving the current cell.
		/// </summary>
		internal bool OnLeaveCell(int row, int column, int newRow, int newColumn) {
			LeaveCellEventArgs args = new LeaveCellEventArgs(
				this,
				ActiveSheet,
				row,
				column,
				newRow,
				newColumn
				);
			RaiseEvent(args);
			return args.Cancel;
		}

		/// <summary>
		/// Raises EnterCell for the active sheet; handlers cannot cancel it.
		/// </summary>
		internal void OnEnterCell(int row, int column) {
			EnterCellEventArgs args = new EnterCellEventArgs(
				this,
				ActiveSheet,
				row,
				column
				);
			RaiseEvent(args);
		}

		/// <summary>
		/// 获取 SheetInfoCollection。
		/// </summary>
		[Category("Workbook")]
		public SheetInfoCollection Sheets
		{
			get
			{
				// The collection is created on first read and then reused. IsSheetsInitialized
				// checks this without creating it.
				if (_sheets == null)
				{
					_sheets = new SheetInfoCollection(this);
				}
				return _sheets;
			}
		}

		/// <summary>
		/// 获取 Sheets 是否已被初始化。
		/// </summary>
		internal bool IsSheetsInitialized() {
			return _sheets != null;
		}

		/// <summary>
		/// Gets the reference of CellStyleInfoCollection
		/// </summary>
		[Category("Workbook")]
		public CellStyleInfoCollection Styles
		{
			// Created on first read and then reused, like Sheets.
			get { return _styles == null ? (_styles = new CellStyleInfoCollection(this)) : _styles; }
		}

		#region ShowHorizontalScroll
		/// <summary>
		/// Gets or sets a value indicating whether to display the horizontal scroll bar.
		/// </summary>
		[Category("Workbook"), Bindable(true)]
		public bool ShowHorizontalScroll
		{
			get
			{
				// A null local value means the property was never set, so the workbook's own
				// setting is used.
				var value = (bool?)GetValue(ShowHorizontalScroll_Property);
				return value == null ? WorkbookInternal.ShowHorizontalScroll : (bool) value;
			}
			set
			{
				SetValue(ShowHorizontalScroll_Property, value);
			}
		}
		#endregion
		/// <summary>
		/// Moves the new row's active column one step left or right inside its selection, wrapping
		/// at both ends and skipping columns with no view position.
		/// </summary>
		internal void MoveNewRowAnchorColumn(GrapeCity.Spreadsheet.Direction direction) {
			var columnLayout = LayoutData.GetColumnLayoutModel(ViewportType.Cell);
			int column = _newRowAnchorColumn;
			switch (direction) {
				case GrapeCity.Spreadsheet.Direction.Left:
					--column;
					// Selection 2 to 5 with anchor 2 moving left gives 1, which wraps to 5.
					if (column < _newRowSelection.Column)
						column = _newRowSelection.Column2;
					var viewIndex = columnLayout.GetViewIndex(column);
					// A negative view index is the complement of the position where the column
					// would sit. Going left takes the position before it, or the last visible
					// column when none comes before.
					if (viewIndex < 0) {
						viewIndex = ~viewIndex - 1;
						if (viewIndex < 0)
							viewIndex = columnLayout.Count - 1;

						column = columnLayout.GetModelIndex(viewIndex);
					}
					break;
				case GrapeCity.Spreadsheet.Direction.Right:
					++column;
					if (column > _newRowSelection.Column2)
						column = _newRowSelection.Column;
					viewIndex = columnLayout.GetViewIndex(column);
					if (viewIndex < 0) {
						// Going right takes the position where the column would sit, or wraps to
						// the first visible column past the end.
						viewIndex = ~viewIndex;
						if (viewIndex > columnLayout.Count - 1)
							viewIndex = 0;

						column = columnLayout.GetModelIndex(viewIndex);
					}
					break;
				default:
					// Up, down and any other direction leave the anchor and the view unchanged.
					return; // do nothing

			}
			_newRowAnchorColumn = column;
			OnSelectionChanged(ActiveSheet);
			int paneRow, paneColumn;
			ActiveSheet.LayoutManager.GetActivePane(out paneRow, out paneColumn);
			// The scroll row passed is the sheet's row count, and the column is the new anchor.
			ScrollToCell(paneRow, paneColumn,
				ActiveSheet.RowCount, column, ScrollMode.Nearest,
				false, false);
			InvalidateSelections(false);
		}

		// Called after user modifying selection.
		// Let the anchor column in the new selection.
		internal void MoveNewRowAnchorColumn() {
			// Steps the anchor one column left after the selection changed, wrapping from the
			// first column to the last; a single-column selection keeps its anchor.
			var sel = _newRowSelection;
			if (sel.Column == sel.Column2) // single column selection
				return;

			var anchorColumn = _newRowAnchorColumn;
			// Selection 2 to 5 with anchor 4 gives 3; anchor 2 gives 5.
			if (anchorColumn == sel.Column)
				anchorColumn = sel.Column2;
			else
				anchorColumn -= 1;

			var columnLayout = LayoutData.GetColumnLayoutModel(ViewportType.Cell);
			var viewIndex = columnLayout.GetViewIndex(anchorColumn);
			// A column with no view position falls back to the previous visible one, or -1 when
			// none precedes it.
			if (viewIndex < 0) {
				viewIndex = ~viewIndex;
				anchorColumn = viewIndex == 0 ? -1 : columnLayout.GetModelIndex(viewIndex - 1);
				// If that fallback lands before the selection, the anchor wraps to the selection's
				// last column, or the visible column before it when that one is hidden.
				if (anchorColumn < sel.Column) {
					anchorColumn = sel.Column2;
					viewIndex = columnLayout.GetViewIndex(anchorColumn);
					if (viewIndex < 0)
						anchorColumn = columnLayout.GetModelIndex(~viewIndex - 1);
				}
			}
			_newRowAnchorColumn = anchorColumn;
			OnSelectionChanged(ActiveSheet);
			int paneRow, paneColumn;
			ActiveSheet.LayoutManager.GetActivePane(out paneRow, out paneColumn);
			ScrollToCell(paneRow, paneColumn,
				ActiveSheet.RowCount, anchorColumn,
				ScrollMode.Nearest, false, false);
			InvalidateSelections(false);
		}

		/// <summary>
		/// Selects new row data cells.
		/// 注意：此方法用作 DataGridView 的内部使用。
		/// </summary>
		/// <param name="anchorColumn">anchor column</param>
		[EditorBrowsable(EditorBrowsableState.Never)]
		public void SelectNewRow(int column, int column2, int anchorColumn = -1) {
			// A negative anchorColumn keeps the current anchor. Otherwise the anchor is stored,
			// and a change is noted so the formula bar can be refreshed at the end.
			bool anchorChanged;
			if (anchorColumn < 0) {
				anchorColumn = _newRowAnchorColumn;
				anchorChanged = false;
			}
			else if (anchorChanged = anchorColumn != _newRowAnchorColumn) {
				_newRowAnchorColumn = anchorColumn;
			}
			// True when the new row was not selected before this call.
			var oldSelected = !IsNewRowSelected;
			IsNewRowSelected = true;
			_newRowSelection = new Spreadsheet.Reference(2147483646, column, 2147483646, column2);
			// An anchor outside the new range resets to its first column. Old anchor 7 with
			// selection 2 to 4 gives anchor 2 and repaints columns 2 to 7.
			if (anchorColumn < column || anchorColumn > column2) {
				anchorChanged = true;
				var anchorColumnBak = _newRowAnchorColumn;
				_newRowAnchorColumn = column;
				if (_selectionStyle == SelectionStyle.Both || _selectionStyle == SelectionStyle.Color) {
					Invalidate(ActiveSheet, 2147483646,
						Math.Min(anchorColumnBak, _newRowSelection.Column), 2147483646,
						Math.Max(anchorColumnBak, _newRowSelection.Column2),
						true, ActionCategory.Selection | ActionCategory.Unspecified); // also redraw selection
				}
				else {
					// Without color selection, the change is only raised when the new row has just
					// become selected.
					if (oldSelected)
						OnSelectionChanged(ActiveSheet);
					InvalidateSelections(false);
				}
			}
			else {
				OnSelectionChanged(ActiveSheet);
				InvalidateSelections(false);
			}
			if (anchorChanged)
				FormulaBar?.UpdateCellText();
		}

		/// <summary>
		/// Deselect new row data cells. Use the internal only.
		/// </summary>
		[EditorBrowsable(EditorBrowsableState.Never)]
		public void DeselectNewRow() {
			IsNewRowSelected = false;
			CommitNewRow();
			FormulaBar?.UpdateCellText();
		}

		/// <summary>
		/// A filled new data row becomes an item of the bound source and a row of the sheet (the
		/// engine asks the view for the item); the new row is then empty for the next one.
		/// </summary>
		internal void CommitNewRow() {
			// The values are copied out, so the bound source receives a plain array even after
			// _newRowData is cleared.
			RowData data = _newRowData;
			Worksheet sheet = ActiveSheet;
			// Nothing happens with no pending data, no values, no sheet, or a sheet that is not
			// bound to data.
			if (data == null || data.DataLength == 0 || sheet == null || !sheet.IsBindingData())
				return;
			var values = new object[data.Length];
			for (int i = 0; i < data.Length; i++)
				values[i] = data[i]?.Value;
			// If AddNewItem fails, the pending values stay so the row can be committed again.
			if (sheet.DataManager.AddNewItem(values)) {
				// The panes stay (a press may be under way); the sheet's new row count is laid out.
				_newRowData = null;
				InvalidateLayout();
			}
		}

		/// <summary>
		/// Indicates the column is which column of the __NEW__ row active cell is in. This is an internal member.
		/// </summary>
		/// <param name="column">Column index.</param>
		/// <returns>True if the specified column is active.</returns>
		[EditorBrowsable(EditorBrowsableState.Never)]
		public bool IsActiveNewCell(int column) {
			// A column is active only while the new row is selected and the column equals its
			// anchor.
			return _isNewRowSelected && _newRowAnchorColumn == column;
		}

		#region ShowVerticalScroll
		/// <summary>
		/// Gets or sets a value indicating whether to display the vertical scroll bar.
		/// </summary>
		[Category("Workbook"), Bindable(true)]
		public bool ShowVerticalScroll
		{
			get
			{
				// Falls back to the workbook's setting when the property has no local value, as
				// ShowHorizontalScroll does.
				var value = (bool?)GetValue(ShowVerticalScroll_Property);
				return value == null ? WorkbookInternal.ShowVerticalScroll : (bool)value;
			}
			set
			{
				SetValue(ShowVerticalScroll_Property, value);
			}
		}
		#endregion
		#region ShowSheetTabs
		/// <summary>
		/// Gets or sets a value indicating whether to display sheet tabs.
		/// </summary>
		[Category("Workbook"), Bindable(true)]
		public bool ShowSheetTabs
		{
			get {
				// Same fallback to the workbook setting when no local value is set.
				var value = (bool?)GetValue(ShowSheetTabs_Property);
				return value == null ? WorkbookInternal.ShowSheetTabs : (bool)value;
			}
			set
			{
				SetValue(ShowSheetTabs_Property, value);
			}
		}
		#endregion
		#region UpdateLinks
		/// <summary>
		/// Gets or sets a value indicating when the links should be updated.
		/// </summary>
		[Category("Workbook")]
		public UpdateLinks UpdateLinks
		{
			get { return WorkbookInternal.UpdateLinks; }
			set { WorkbookInternal.UpdateLinks = value; }
		}
		#endregion
		#region SaveLinkValues
		/// <summary>
		/// Gets or sets a value indicating whether to save values or only the reference.
		/// </summary>
		[Category("Workbook")]
		public bool SaveLinkValues
		{
			get { return WorkbookInternal.SaveLinkValues; }
			set { WorkbookInternal.SaveLinkValues = value; }
		}
		#endregion
		#region Date1904
		/// <summary>
		/// Gets or sets a value indicating whether dates should be interpreted as a number of days from January 1, 1904 (as opposed to January 1, 1900).
		/// </summary>
		[Category("Workbook")]
		public bool Date1904
		{
			get { return WorkbookInternal.Date1904; }
			set { WorkbookInternal.Date1904 = value; }
		}
		#endregion
		#region WorkbookName
		/// <summary>
		/// Gets or sets the workbook name.
		/// </summary>
		[Category("Workbook")]
		public string WorkbookName
		{
			get { return WorkbookInternal.Name; }
			set { WorkbookInternal.Name = value; }
		}
		#endregion
		#region Features
		[Category("Workbook")]
		public FeaturesInfo Features
		{
			// Each read returns a new wrapper over the workbook's features, so changes made
			// through it go back to this control.
			get { return new FeaturesInfo(this); }
			set {
				// 这里与设计器相关，如果不创建临时 FeatureInfo，则对 "此工作簿拥有自动格式化的 Features"
				// 的修改在设计器界面上无法同步，原因是 ResetContent 之后视图（尤其是属性面板）没有
				// 被触发更新。
				if (value == null) {
					// Null restores auto formatting to on; a value copies its flag and ties the
					// wrapper to this control.
					WorkbookInternal.Features.AutoFormatting = true;
				}
				else {
					WorkbookInternal.Features.AutoFormatting = value.AutoFormatting;
					value.Spread = this;
				}
			}
		}
		#endregion

		#region Colors
		/// <summary>
		/// Gets or sets workbook-level colors.
		/// </summary>
		[Category("Workbook")]
		[Browsable(false)]
		internal IColorPalette Colors
		{
			// Reads and writes go through the IWorkbook interface of the inner workbook.
			get { return ((IWorkbook)WorkbookInternal).Colors; }
			set { ((IWorkbook)WorkbookInternal).Colors = value; }
		}
		#endregion

		#region Names
		/// <summary>
		/// Gets the collection of defined names available.
		/// </summary>
		[Category("Workbook")]
		public NameInfoCollection Names
		{
			// Created on first read and then reused.
			get { return _names == null ? (_names = new NameInfoCollection(this)) : _names; }
		}
		#endregion

		#region Document Properties
		/// <summary>
		/// Gets the collection of document properties.
		/// </summary>
		[Category("Workbook")]
		internal DocumentProperties BuiltinDocumentProperties
		{
			get { return WorkbookInternal.BuiltinDocumentProperties; }
			set { WorkbookInternal.BuiltinDocumentProperties = value; }
		}
		#endregion
		/// <summary>
		/// 刷新表格内容的显示。
		/// </summary>
		public void Refresh() {
			// Repaints the content with both flags false; it does not recalculate the layout.
			Invalidate(false, false);
		}
		#region CreateEditCommand
		/// <summary>
		/// 创建一个单元格编辑命令。
		/// </summary>
		/// <param name="value">单元格的值。</param>
		/// <param name="formula">指示公式或简单文本。如果指定了简单文本，使用数组常数，否则认为是公式。</param>
		public Command CreateCellEditCommand(object value, string formula = null) {
			// A null or empty formula edits with the value; any other text is taken as a formula
			// and the value is not used.
			return CreateCellEditCommand(string.IsNullOrEmpty(formula) ? EditingData.FromValue(value) : EditingData.FromFormula(formula));
		}
		/// <summary>
		/// Creates the cell edit command of an edit read from text, with the number format the text implied.
		/// </summary>
		internal Command CreateCellEditCommand(EditingData data) {
			int column;
			// While the new row is selected, the edit goes to its anchor column, not to the
			// sheet's active cell.
			if (_isNewRowSelected) {
				column = _newRowAnchorColumn;
				return new NewDataRowCellEditCommand(
					(WpfWorksheet)ActiveSheet,
					column, column,
					data);
			}
			var view = ActiveSheet;
			int row;
			view.View.GetActiveCell(out row, out column);
			// Otherwise the cell type at the active cell builds the command, and it may change
			// data through the ref parameter.
			return CellTypeBase.GetEditingCommand(view, row, column, false, ref data);
		}
		#endregion
		#region GetActiveCell
		/// <summary>
		/// 获取活动单元格位置，该单元格可能在 new row 中。此方法仅用于内部。
		/// </summary>
		/// <param name="paneRow">面板在包含的面板数组中的行位置。</param>
		/// <param name="paneColumn">面板在包含的面板数组中的列位置。</param>
		/// <param name="activeRow">活动单元格所在行，如果在 NEW ROW 则返回 -1 或 RowCount。</param>
		/// <param name="activeColumn">活动单元格所在列。</param>
		internal void GetActiveCell(out int paneRow, out int paneColumn, out int activeRow, out int activeColumn) {
			var view = ActiveSheet;
			view.LayoutManager.GetActivePane(out paneRow, out paneColumn);
			if (_isNewRowSelected) {
				// A new row placed first reports row -1; otherwise it reports the row count, one
				// past the last row.
				activeRow = view.DataManager.NewRowPosition == NewRowPosition.First ? -1 : view.RowCount;
				activeColumn = _newRowAnchorColumn;
				return;
			}
			var worksheetView = view.View;
			worksheetView.GetActiveCell(out activeRow, out activeColumn);
		}
		#endregion
		#region RefreshVolatileCells
		internal void RefreshVolatileCells(int paneRow, int paneColumn) {
			// Until the pane controls exist, volatile cells are recalculated by the engine alone.
			if (ControlsCreated)
				GetPane(paneRow, paneColumn).RefreshVolatileCells();
			else {
				WorkbookInternal.WorkbookSet.CalculationEngine.TriggerVolatileCells();
			}
		}
		#endregion

		#region Dpi

		/// <summary>
		/// 获取当前的 DPI。
		/// </summary>
		internal double DpiX
		{
			get
			{
				var v = _dpiX;
				// NaN marks a DPI not yet read; once read, the value is reused while it stays set.
				if (Double.IsNaN(v)) {
					SynchronizeDpi();
					return _dpiX;
				}
				return v;
			}
		}

		private void SynchronizeDpi() {
			// The device transform of the presentation source gives the scale. M11 of 1.25 gives
			// 120 DPI.
			var source = PresentationSource.FromVisual(this);
			if (source != null) {
				var matrix = source.CompositionTarget.TransformToDevice;
				_dpiX = 96 * matrix.M11;
			}
			else {
				// A control not yet in a visual tree gets 96, and that value is stored like a
				// measured one.
				_dpiX = 96;
			}
		}



		#endregion
	}
}
