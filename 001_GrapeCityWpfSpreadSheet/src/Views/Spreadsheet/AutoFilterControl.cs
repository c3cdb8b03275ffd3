/*
 * Hosts one FilterButton for each visible column of an auto-filter range and places each button in
 * the bottom-right corner of its header cell. Init works out the visible column span, creates the
 * buttons for it and records that span. OnScrolled rebuilds the children only when the span
 * changes. MeasureOverride sizes the panel to the filter columns and header rows, and
 * ArrangeAutoFilter passes the first header row's height to ArrangeFilterButtons. Subclasses can
 * use the parameterless constructor, override the model-index members and GetModelRange, and then
 * call Init themselves.
 */
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using GrapeCity.Wpf.SpreadSheet.Controls;
using GrapeCity.Spreadsheet;

namespace GrapeCity.Wpf.SpreadSheet.Views.Spreadsheet
{
	internal class AutoFilterControl : Panel
	{
		/// <summary>
		/// Column view-index span the current buttons were built for; OnScrolled compares the new
		/// painting range against it. An empty range is stored as 0..-1.
		/// </summary>
		int _displayViewIndex, _displayViewIndex2;

		Viewport _viewport;
		internal virtual AutoFilter AutoFilter { get; }

		/// <summary>
		/// Returns -1 when there is no AutoFilter, which MeasureOverride and ArrangeAutoFilter
		/// treat as nothing to lay out.
		/// </summary>
		internal virtual int RowModelIndex
		{
			get
			{
				if (AutoFilter == null)
					return -1;

				return AutoFilter.Range.Row;
			}
		}

		/// <summary>
		/// The base class uses a single header row, so the row span is
		/// RowModelIndex..RowModelIndex.
		/// </summary>
		internal virtual int RowModelIndex2
		{
			get
			{
				return RowModelIndex;
			}
		}

		internal virtual int ColumnModelIndex
		{
			get
			{
				if (AutoFilter == null)
					return -1;
				return AutoFilter.Range.Column;
			}
		}

		internal virtual int ColumnModelIndex2
		{
			get
			{
				if (AutoFilter == null)
					return -1;
				return AutoFilter.Range.Column2;
			}
		}

		/// <summary>
		/// Loads the header rows as model indexes, then lets rowLayout convert them to view indexes
		/// in place and returns its result.
		/// </summary>
		internal virtual bool GetDisplayingRowViewIndexes(LayoutModel rowLayout, ref int rvi1, ref int rvi2)
		{
			rvi1 = RowModelIndex;
			rvi2 = RowModelIndex2;
			return rowLayout.GetViewIndexes(ref rvi1, ref rvi2);
		}

		internal AutoFilterControl(AutoFilter autoFilter, Viewport viewport)
		{
			// AutoFilter must be set before Init, because GetPaintingRange reads AutoFilter.Range
			// through GetModelRange.
			AutoFilter = autoFilter;
			Init(autoFilter, viewport);
		}

		private protected AutoFilterControl()
		{ }

		private protected void Init(AutoFilter autoFilter, Viewport viewport)
		{
			_viewport = viewport;

			if (autoFilter != null)
			{
				GetPaintingRange(out int columnViewIndex1, out int columnViewIndex2);

				_displayViewIndex = columnViewIndex1;
				_displayViewIndex2 = columnViewIndex2;

				var row = autoFilter.Range.Row;
				// Column model indexes always come from the Cell column layout, whatever type this
				// viewport is.
				var colLayout = _viewport.Spread.LayoutData.GetColumnLayoutModel(ViewportType.Cell);
				for (int c = columnViewIndex1; c <= columnViewIndex2; c++)
				{
					int colModel = colLayout.GetModelIndex(c);

					FilterLayer.GetFilteringAndSortingMode(autoFilter, colModel, out bool isFiltering, out bool sortingButtonVisible, out SortOrder sortOrder);
					FilterButton br = new FilterButton(viewport.Spread, viewport.Worksheet, autoFilter, row, colModel, isFiltering, sortingButtonVisible, sortOrder);
					Children.Add(br);
				}
			}
		}

		/// <summary>
		/// If the visible span is unchanged, only a re-arrange is needed because scrolling just
		/// moves the buttons. For example, a span of 3..7 that becomes 4..8 clears the children and
		/// recreates five buttons.
		/// </summary>
		internal void OnScrolled()
		{
			int startViewIndex, endViewIndex;
			GetPaintingRange(out startViewIndex, out endViewIndex);
			if (startViewIndex != _displayViewIndex || endViewIndex != _displayViewIndex2)
			{
				Children.Clear();
				this.Init(AutoFilter, _viewport);
				InvalidateMeasure();
			}

			InvalidateArrange();
		}

		private protected virtual Reference GetModelRange()
		{
			return AutoFilter.Range;
		}

		/// <summary>
		/// Converts both axes of the model range to view indexes for this viewport's type. If
		/// either conversion reports failure, it returns Reference.Empty.
		/// </summary>
		private protected Reference GetViewRange()
		{
			var modelRange = GetModelRange();
			var layoutData = _viewport.Spread.LayoutData;
			var viewportType = _viewport.ViewportType;

			int fromColumn = modelRange.Column;
			int toColumn = modelRange.Column2;
			int fromRow = modelRange.Row;
			int toRow = modelRange.Row2;

			if (layoutData.GetColumnLayoutModel(viewportType).GetViewIndexes(ref fromColumn, ref toColumn) && layoutData.GetRowLayoutModel(viewportType).GetViewIndexes(ref fromRow, ref toRow))
			{
				return new Reference(fromRow, fromColumn, toRow, toColumn);
			}

			return Reference.Empty;
		}

		/// <summary>
		/// Intersects the viewport's columns with the filter's view columns; a viewport that is not
		/// Cell borrows its pane's main viewport columns. Example: viewport 2..10 and range 5..12
		/// give start 5 and end 10. An empty view range yields 0..-1, so callers' loops run zero
		/// times.
		/// </summary>
		private protected void GetPaintingRange(out int start, out int end)
		{
			int col1, col2;

			if (_viewport.ViewportType == ViewportType.Cell)
			{
				col1 = _viewport.Column;
				col2 = _viewport.Column2;
			}
			else
			{
				col1 = _viewport.Pane.Viewport.Column;
				col2 = _viewport.Pane.Viewport.Column2;
			}

			var r = GetViewRange();

			if (r.IsEmpty())
			{
				start = 0;
				end = -1;
			}
			else
			{
				start = System.Math.Max(col1, r.Column);
				end = System.Math.Min(col2, r.Column2);
			}
		}

		/// <summary>
		/// Width covers all filter columns and height covers the header rows, both in view
		/// coordinates. Size.Empty is returned when there is no filter or a mapping fails.
		/// </summary>
		protected override Size MeasureOverride(Size availableSize)
		{
			var viewport = _viewport;
			var rowLayout = viewport.Spread.LayoutData.GetRowLayoutModel(viewport.ViewportType);
			var colLayout = viewport.Spread.LayoutData.GetColumnLayoutModel(viewport.ViewportType);
			int rowViewIndex1 = RowModelIndex;
			int rowViewIndex2 = RowModelIndex2;
			int columnViewIndex1 = ColumnModelIndex;
			int columnViewIndex2 = ColumnModelIndex2;
			if (RowModelIndex >= 0 && rowLayout.GetViewIndexes(ref rowViewIndex1, ref rowViewIndex2) && colLayout.GetViewIndexes(ref columnViewIndex1, ref columnViewIndex2))
			{
				return new Size(colLayout.GetSize(columnViewIndex1, columnViewIndex2), rowLayout.GetSize(rowViewIndex1, rowViewIndex2));
			}
			else
			{
				return Size.Empty;
			}
		}

		/// <summary>
		/// x is GetSize from the first filter column through this button's column, which is the
		/// column's right edge, minus the button side and 1. The side is min(column width, row
		/// height, 17). y sits 2 above the row bottom and is clamped at 0. Example: a column 64
		/// wide and a row 20 high give side 17 and y = 20-17-2 = 1.
		/// </summary>
		protected void ArrangeFilterButtons(LayoutModel colLayout, double firstRowHeight)
		{
			var viewport = _viewport;
			var viewportColumn1 = viewport.Column;
			var viewportColumn2 = viewport.Column2;

			int columnViewIndex1 = ColumnModelIndex;
			int columnViewIndex2 = ColumnModelIndex2;
			if (colLayout.GetViewIndexes(ref columnViewIndex1, ref columnViewIndex2))
			{
				int rightMargin = 1;
				int topMargin = FilterButton.BUTTON_AWAY_BOTTOM + 1;

				foreach (var element in Children)
				{
					var bt = element as FilterButton;

					if (bt != null)
					{
						int viewColumnIndex = colLayout.GetViewIndex(bt.ColumnModelIndex);

						// Buttons whose column is outside the viewport's columns are not
						// re-arranged here.
						if (viewColumnIndex >= 0 && viewColumnIndex >= viewportColumn1 && viewColumnIndex <= viewportColumn2)
						{
							double buttonsize = System.Math.Min(System.Math.Min(colLayout.GetEndPostion(viewColumnIndex) - colLayout.GetStartPostion(viewColumnIndex), FilterButton.BUTTON_WIDTH), System.Math.Min(firstRowHeight, FilterButton.BUTTON_HEIGHT));
							bt.Arrange(new Rect(colLayout.GetSize(columnViewIndex1, viewColumnIndex) - buttonsize - rightMargin, System.Math.Max(firstRowHeight - buttonsize - topMargin, 0), buttonsize, buttonsize));
						}
					}
				}
			}
		}

		protected override Size ArrangeOverride(Size finalSize)
		{
			return ArrangeAutoFilter(finalSize);
		}

		/// <summary>
		/// Only the first header row's height is used, since both row indexes start as
		/// RowModelIndex. finalSize is returned unchanged.
		/// </summary>
		protected Size ArrangeAutoFilter(Size finalSize)
		{
			var viewport = _viewport;
			var rowLayout = viewport.Spread.LayoutData.GetRowLayoutModel(viewport.ViewportType);
			var colLayout = viewport.Spread.LayoutData.GetColumnLayoutModel(viewport.ViewportType);
			int rowViewIndex1 = RowModelIndex;
			int rowViewIndex2 = RowModelIndex;
			int columnViewIndex1 = ColumnModelIndex;
			int columnViewIndex2 = ColumnModelIndex2;
			if (rowViewIndex1 >= 0 && rowLayout.GetViewIndexes(ref rowViewIndex1, ref rowViewIndex2) && colLayout.GetViewIndexes(ref columnViewIndex1, ref columnViewIndex2))
			{
				ArrangeFilterButtons(colLayout, rowLayout.GetSize(rowViewIndex1));
			}

			return finalSize;
		}

		private void ClearFilterButtons()
		{
			var count = this.Children.Count;
			// Runs backwards so that RemoveAt does not shift indexes that are still to be visited.
			for (int i = count - 1; i >= 0; i--)
			{
				if (this.Children[i] is FilterButton)
					this.Children.RemoveAt(i);
			}
		}

		/// <summary>
		/// When AutoFilter is null, it removes only the FilterButton children. Otherwise it appends
		/// a button for each painting-range column, using RowModelIndex as the row where Init uses
		/// Range.Row.
		/// </summary>
		internal void UpdateFilterButtonsCollection()
		{
			if (AutoFilter == null)
				ClearFilterButtons();
			else
			{
				int vc1, vc2;
				GetPaintingRange(out vc1, out vc2);

				var colLayout = this._viewport.Spread.LayoutData.GetColumnLayoutModel(ViewportType.Cell);
				for (int c = vc1; c <= vc2; c++)
				{
					int colModel = colLayout.GetModelIndex(c);
					FilterLayer.GetFilteringAndSortingMode(AutoFilter, colModel, out bool isFiltering, out bool sortingButtonVisible, out SortOrder sortOrder);
					FilterButton br = new FilterButton(this._viewport.Spread, this._viewport.Worksheet, AutoFilter, this.RowModelIndex,
						colModel, isFiltering, sortingButtonVisible, sortOrder);
					Children.Add(br);
				}
			}
		}
	}
}
