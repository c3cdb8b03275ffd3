/*
 * A WPF button that opens the filter drop-down for one auto-filter column. Filtering, sorting,
 * sort order and pressed state are kept in dependency properties on a type-keyed default style.
 * Built with a command, a mouse-up executes that command. Built with an AutoFilter, a mouse-down
 * runs DropDown, which fills a FilterContextMenu from the column's filter data through
 * AutoFilterHelper and opens it below the button. ContextMenuClosed resets Pressed and the cached
 * menu, so the next press builds a new one.
 */
using System;
using System.Windows;
using System.Windows.Input;
using System.Windows.Controls;
using System.Windows.Media;
using HorizontalAlignment = System.Windows.HorizontalAlignment;
using VerticalAlignment = System.Windows.VerticalAlignment;
using GrapeCity.Wpf.SpreadSheet.Controls;
using GrapeCity.Spreadsheet;
using GrapeCity.Wpf.SpreadSheet.Views.Spreadsheet;
using System.Windows.Threading;
using System.Linq;
using Helper = GrapeCity.Wpf.SpreadSheet;

namespace GrapeCity.Wpf.SpreadSheet.Views.Spreadsheet
{
	internal class FilterButton : Button
	{
		/// <summary>
		/// Passed to GetFilterData as its second argument when DropDown gathers the column's data.
		/// </summary>
		internal const int MAXIMUM_ITEMS = 1000;
		/// <summary>
		/// Caps the size in MeasureOverride and the square button side in
		/// AutoFilterControl.ArrangeFilterButtons.
		/// </summary>
		internal const int BUTTON_WIDTH = 17;
		internal const int BUTTON_HEIGHT = 17;
		/// <summary>
		/// Gap Layout keeps between the button and the row's bottom edge.
		/// </summary>
		internal const int BUTTON_AWAY_BOTTOM = 1;
		internal const int BUTTON_AWAY_RIGHT = 0;

		/// <summary>
		/// Non-null from DropDown until ContextMenuClosed; a DropDown call that finds it set clears
		/// it and returns without opening a menu.
		/// </summary>
		FilterContextMenu _contextMenu = null;
		BelnoRex _spread;
		Worksheet _worksheet;
		AutoFilter _autoFilter;
		CellData _filterHeaderCellData;
		/// <summary>
		/// When set, OnMouseDown returns before DropDown and OnMouseUp executes this command with
		/// the button as its parameter.
		/// </summary>
		internal System.Windows.Input.ICommand _dropdownCommand;

		internal bool IsSubtotalTable { get; set; } = false;

		public static readonly DependencyProperty IsFilteringProperty = DependencyProperty.Register("IsFiltering", typeof(bool), typeof(FilterButton));

		public bool IsFiltering
		{
			get { return (bool)GetValue(IsFilteringProperty); }
			set { SetValue(IsFilteringProperty, value); }
		}

		public static readonly DependencyProperty IsSortingProperty = DependencyProperty.Register("IsSorting", typeof(bool), typeof(FilterButton));

		public bool IsSorting
		{
			get { return (bool)GetValue(IsSortingProperty); }
			set { SetValue(IsSortingProperty, value); }
		}

		public static readonly DependencyProperty SortingOrderProperty = DependencyProperty.Register("SortingOrder", typeof(GrapeCity.Spreadsheet.SortOrder), typeof(FilterButton));

		public GrapeCity.Spreadsheet.SortOrder SortingOrder
		{
			get { return (GrapeCity.Spreadsheet.SortOrder)GetValue(SortingOrderProperty); }
			set { SetValue(SortingOrderProperty, value); }
		}

		public static readonly DependencyProperty PressedProperty = DependencyProperty.Register("Pressed", typeof(bool), typeof(FilterButton));
		public bool Pressed
		{
			get { return (bool)GetValue(PressedProperty); }
			set { SetValue(PressedProperty, value); }
		}

		static FilterButton()
		{
			// Makes WPF look up the default style keyed on FilterButton instead of Button's.
			DefaultStyleKeyProperty.OverrideMetadata(typeof(FilterButton), new FrameworkPropertyMetadata(typeof(FilterButton)));
		}

		public int ColumnModelIndex { get; set; }

		public int RowModelIndex { get; set; }

		/// <summary>
		/// Command mode: no AutoFilter is stored, which is safe only because OnMouseDown returns
		/// before DropDown whenever a command exists.
		/// </summary>
		public FilterButton(BelnoRex spread, Worksheet worksheet, System.Windows.Input.ICommand dropdownCommand)
		{
			_spread = spread;
			_worksheet = worksheet;
			_dropdownCommand = dropdownCommand;
		}

		public FilterButton(BelnoRex spread, Worksheet worksheet, AutoFilter autoFilter, int rowModelIndex, int columnModelIndex, bool isFiltering = false, bool isSorting = false, GrapeCity.Spreadsheet.SortOrder sortOrder = default(GrapeCity.Spreadsheet.SortOrder), CellData filterHeaderCellData = null)
		{
			_spread = spread;
			ColumnModelIndex = columnModelIndex;
			RowModelIndex = rowModelIndex;
			_worksheet = worksheet;
			_autoFilter = autoFilter;
			IsFiltering = isFiltering;
			IsSorting = isSorting;
			SortingOrder = sortOrder;
			_filterHeaderCellData = filterHeaderCellData;
		}

		/// <summary>
		/// Never larger than 17 by 17, and smaller if the constraint is smaller.
		/// </summary>
		protected override Size MeasureOverride(Size constraint)
		{
			return new Size(Math.Min(constraint.Width, BUTTON_WIDTH), Math.Min(constraint.Height, BUTTON_HEIGHT));
		}

		protected override void OnMouseUp(MouseButtonEventArgs e)
		{
			// During modeless selection, clicks are swallowed without opening anything.
			if (_spread != null && _spread.IsModelessSelecting)
			{
				ReleaseMouseCapture();
				e.Handled = true;
				return;
			}
			if (_dropdownCommand != null && _dropdownCommand.CanExecute(this))
			{
				ReleaseMouseCapture();
				_dropdownCommand.Execute(this);
				e.Handled = true;
			}
		}

		/// <summary>
		/// Order matters. Cell editing is stopped first; if that is cancelled, it skips straight to
		/// marking the event handled. Sheet-tab editing is stopped next, returning unhandled if
		/// that fails. Command mode or a busy spread then returns. Any shape selection in the
		/// active pane is cleared, and finally a left press opens the drop-down.
		/// </summary>
		protected override void OnMouseDown(MouseButtonEventArgs e)
		{
			if (_spread != null && _spread.IsModelessSelecting)
			{
				e.Handled = true;
				return;
			}
			var layer = Helper.TreeHelper.FindVisualParrent<UILayer>(this);
			if (_spread.StopCellEditing(false, false, false, false, true, false, true) != StopEditingResult.Cancel)
			{
				if (_spread.ProcessingAction == ProcessingAction.EditingTabStrip)
				{
					if (!_spread.StopSheetTabEditing(false, false))
					{
						return;
					}
				}
				if (_dropdownCommand != null || _spread.IsProcessing)
				{
					return;
				}
				var activeSheet = _spread.ActiveSheet;
				if (activeSheet.Drawing.ContainsSelectedDrawingObjects)
				{
					int vr, vc;
					activeSheet.LayoutManager.GetActivePane(out vr, out vc);
					if (_spread.GetPane(vr, vc) is SpreadsheetPane pane)
					{
						pane.Viewport.ShapesLayer?.DeselectAll();
					}
				}
				if (e.ChangedButton == MouseButton.Left && Mouse.LeftButton == MouseButtonState.Pressed)
				{
					if (this.RowModelIndex >= 0 || _worksheet.RowCount > 0)
					{
						FilterButton sender = null;
						// Inside a BelnoRex tree the button opens its own menu. Otherwise it finds
						// the BelnoRex above the UILayer and, at ContextIdle priority, opens the
						// button with the same AutoFilter, row and column among that layer's
						// AutoFilterControls.
						var SpreadSheet = Helper.TreeHelper.FindVisualParrent<BelnoRex>(this);
						if (SpreadSheet != null)
						{
							sender = this;
						}
						else if (layer != null)
						{
							SpreadSheet = Helper.TreeHelper.FindVisualParrent<BelnoRex>(layer);
							if (SpreadSheet != null)
							{
								layer.Dispatcher.Invoke(() =>
								{
									foreach (var child in layer.Children)
									{
										var control = child as AutoFilterControl;
										if (control != null && control.AutoFilter == _autoFilter)
										{
											foreach (var control1 in control.Children)
											{
												var button = control1 as FilterButton;
												if (button != null && button.RowModelIndex == RowModelIndex && button.ColumnModelIndex == ColumnModelIndex)
												{
													button.Pressed = true;
													button.DropDown();
												}
											}
											// Stops after the first AutoFilterControl bound to the
											// same AutoFilter.
											return;
										}
									}
								}, DispatcherPriority.ContextIdle);
							}
						}
						if (sender != null)
						{
							sender.Pressed = true;
							sender.DropDown();
						}
					}
				}
			}
			e.Handled = true;
		}

		/// <summary>
		/// Bold, non-clickable header item, shifted 25 pixels left.
		/// </summary>
		private static MenuItem GenerateSubMenuItemHeader()
		{
			var subMenuItem = new MenuItem();
			subMenuItem.Margin = new Thickness(-25, 0, 0, 0);
			subMenuItem.HorizontalAlignment = HorizontalAlignment.Left;
			subMenuItem.HorizontalContentAlignment = HorizontalAlignment.Left;
			subMenuItem.FontWeight = FontWeights.Bold;
			subMenuItem.IsHitTestVisible = false;
			return subMenuItem;
		}

		/// <summary>
		/// Only the last fill is examined; its index is returned if it is no-fill, otherwise -1.
		/// Example: three fills ending in no-fill give 2.
		/// </summary>
		private int GetNoFillIndex(Fill[] fills)
		{
			if (fills != null)
			{
				var noFillIndex = -1;
				var filterCounts = fills.Length;
				if (filterCounts > 0)
				{
					var f = filterCounts - 1;
					if (fills[f].IsNoFill())
					{
						noFillIndex = f;
					}
				}
				return noFillIndex;
			}
			return -1;
		}

		/// <summary>
		/// Like GetNoFillIndex, but checks whether the last font color is the auto color.
		/// </summary>
		private int GetEmptyColorIndex(GrapeCity.Spreadsheet.Color[] fontColors)
		{
			var emptyColorIndex = -1;
			var filterCounts = fontColors?.Length ?? 0;
			if (fontColors != null && filterCounts > 0)
			{
				var f = filterCounts - 1;
				if (fontColors[f].IsAutoColor())
				{
					emptyColorIndex = f;
				}
			}

			return emptyColorIndex;
		}

		/// <summary>
		/// Unlike the fill and color checks, this searches every icon and returns the first NoIcon
		/// position.
		/// </summary>
		private int GetNoIconIndex(CfIcon[] icons)
		{
			if (icons != null)
			{
				for (int i = 0, count = icons.Length; i < count; i++)
				{
					CfIcon icon = icons[i];
					if (icon == CfIcon.NoIcon)
					{
						return i;
					}
				}
			}
			return -1;
		}

		private void DropDown()
		{
			var autoFilter = _autoFilter;
			if (_contextMenu != null)
			{
				_contextMenu = null;
				return;
			}
			// Column offset inside the filter range. Example: a range starting at column 3 and a
			// button at column 5 give 2.
			var columnModelIndex = ColumnModelIndex - autoFilter.Range.Column;
			var column = autoFilter[ColumnModelIndex - autoFilter.Range.Column];
			var dataList = column.GetFilterData(false, MAXIMUM_ITEMS);
			var times = dataList.DateValues;
			var filter = column.ActiveFilter;
			var fills = dataList.Fills;
			var fontColors = dataList.FontColors;
			var icons = dataList.Icons;
			var noFillIndex = GetNoFillIndex(fills);
			var emptyColorIndex = GetEmptyColorIndex(fontColors);
			var noIconIndex = GetNoIconIndex(icons);
			var dataType = dataList.Type;

			_contextMenu = new FilterContextMenu();
			var spread = _spread;
			var worksheet = spread.ActiveSheet;
			AutoFilterHelper.AddSortItem(worksheet, autoFilter, dataList, _contextMenu, columnModelIndex, false);
			var sharedObjects = spread.SharedObjects;
			AutoFilterHelper.AddColorItem(false, worksheet, autoFilter, _contextMenu, columnModelIndex, fills, noFillIndex, fontColors, emptyColorIndex, icons, noIconIndex, spread, autoFilter.Container);
			((ItemCollection)_contextMenu.Items).Add(new System.Windows.Controls.Separator());
			var row = autoFilter.Range.Row;
			string columnTitle;
			// A negative range row takes its title from the header text helper using the stored
			// header cell data. Otherwise the header cell's text is used, falling back to the
			// parenthesised header title when that text is empty.
			if (row < 0)
			{
				columnTitle = HeaderText.GetColumnFilterTitle(worksheet, this.ColumnModelIndex, _filterHeaderCellData);
			}
			else
			{
				columnTitle = worksheet.Cells[row, this.ColumnModelIndex].Text;
				if (string.IsNullOrEmpty(columnTitle))
				{
					columnTitle = "(" + HeaderText.GetColumnFilterTitle(worksheet, this.ColumnModelIndex, null) + ")";
				}
			}
			AutoFilterHelper.AddClearFilter(autoFilter, _contextMenu, columnModelIndex, columnTitle);
			AutoFilterHelper.AddColorItem(true, worksheet, autoFilter, _contextMenu, columnModelIndex, fills, noFillIndex, fontColors, emptyColorIndex, icons, noIconIndex, spread, _autoFilter.Container);
			var autoFilterEditor = new AutoFilterEditor(spread);
			// Fills the editor from dataList, which is passed by ref; the type-specific filters
			// below read the editor's IsChecked.
			AutoFilterHelper.AddAutoFilter(worksheet, ref dataList, autoFilterEditor, autoFilter[columnModelIndex]);
			// Other data types add no type-specific filter submenu.
			switch (dataType)
			{
				case FilterDataType.Text:
					AutoFilterHelper.AddTextFilter(worksheet, autoFilter, _contextMenu, columnModelIndex, columnTitle, filter, autoFilterEditor.IsChecked);
					break;
				case FilterDataType.Number:
					AutoFilterHelper.AddNumberFilter(worksheet, autoFilter, _contextMenu, columnModelIndex, columnTitle, filter, autoFilterEditor.IsChecked);
					break;
				case FilterDataType.DateTime:
					AutoFilterHelper.AddDateFilter(worksheet, autoFilter, _contextMenu, columnModelIndex, columnTitle, filter, autoFilterEditor.IsChecked);
					break;
			}
			((ItemCollection)_contextMenu.Items).Add(new System.Windows.Controls.Separator());
			var autoFilterSearch = new SearchMenuItem();
			// The search editor's command filters the same relative column.
			autoFilterEditor.Command = new RangeFilterCommand(autoFilter, columnModelIndex, false);
			autoFilterSearch.Header = autoFilterEditor;
			((ItemCollection)_contextMenu.Items).Add(autoFilterSearch);
			_contextMenu.Width = 275;
			ContextMenu = _contextMenu;
			_contextMenu.PlacementTarget = this;
			_contextMenu.Placement = System.Windows.Controls.Primitives.PlacementMode.Bottom;
			_contextMenu.Closed += this.ContextMenuClosed;
			_contextMenu.IsOpen = true;
		}

		/// <summary>
		/// Bottom-aligns the button with a 1-pixel gap when the row has room, otherwise fills the
		/// row. Example: rowY 100, rowHeight 20 and desired height 17 give y 102 and height 17;
		/// rowHeight 15 gives y 100 and height 15.
		/// </summary>
		internal void Layout(double rowY, double rowHeight, out double y, out double height)
		{
			height = DesiredSize.Height;
			if (rowHeight >= height + BUTTON_AWAY_BOTTOM)
			{
				y = rowY + rowHeight - height - BUTTON_AWAY_BOTTOM;
			}
			else
			{
				height = rowHeight;
				y = rowY;
			}
		}

		void ContextMenuClosed(object sender, RoutedEventArgs e)
		{
			Pressed = false;
			_contextMenu = null;
			// Also asks the spread, if present, to refresh its drag-drop selection visuals.
			_spread?.InvalidateSelections4DragDrop();
		}
	}
}
