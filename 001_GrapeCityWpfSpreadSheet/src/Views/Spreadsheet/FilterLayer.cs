using System.Collections.Generic;
using System.Windows;
using GrapeCity.Spreadsheet;

namespace GrapeCity.Wpf.SpreadSheet.Views.Spreadsheet
{
	/// <summary>
	/// Shows the filter buttons over a viewport's cells: one <see cref="AutoFilterControl"/> for
	/// the worksheet's auto filter and one for each table showing its filter, rebuilt on a redraw,
	/// moved along on a scroll and placed over the filter's header row.
	/// </summary>
	internal sealed class FilterLayer : UILayer
	{
		private readonly List<AutoFilterControl> _controls = new List<AutoFilterControl>();

		public FilterLayer(Viewport viewport) : base(viewport)
		{
		}

		/// <summary>
		/// Whether the sheet column <paramref name="column"/> of <paramref name="autoFilter"/> is
		/// filtered, and whether (and which way) the filter's sort is on that column; the filter
		/// button shows both.
		/// </summary>
		internal static void GetFilteringAndSortingMode(AutoFilter autoFilter, int column, out bool isFiltering, out bool sortingButtonVisible, out SortOrder sortOrder)
		{
			isFiltering = false;
			sortingButtonVisible = false;
			sortOrder = SortOrder.Ascending;
			if (autoFilter == null)
				return;
			Reference range = autoFilter.Range;
			int index = column - range.Column;
			if (index >= 0 && column <= range.Column2)
			{
				isFiltering = autoFilter[index].ActiveFilter != null;
			}
			Sort sort = autoFilter.Sort;
			if (sort == null)
				return;
			foreach (SortField field in ((ISort)sort).SortFields)
			{
				if (field.Column == column)
				{
					sortingButtonVisible = true;
					sortOrder = field.Order;
					return;
				}
			}
		}

		public override void Clear(int row, int column, int row2, int column2)
		{
			Children.Clear();
			_controls.Clear();
		}

		public override void Draw(PaintingContext context, int row, int column, int row2, int column2, Size availableSize)
		{
			Children.Clear();
			_controls.Clear();
			Worksheet worksheet = Worksheet;
			if (worksheet == null)
				return;
			AddControl(worksheet.AutoFilter);
			foreach (ITable table in worksheet.Tables)
			{
				if (table is Table t && t.ShowAutoFilter)
				{
					AddControl(t.AutoFilter);
				}
			}
		}

		private void AddControl(AutoFilter autoFilter)
		{
			if (autoFilter == null)
				return;
			var control = new AutoFilterControl(autoFilter, Viewport);
			_controls.Add(control);
			Children.Add(control);
		}

		public override void Scroll(PaintingContext context, int oldIndex, int oldIndex2, int newIndex, int newIndex2, bool isHorizontal, double offset = 0)
		{
			if (_controls.Count > 0)
			{
				foreach (AutoFilterControl control in _controls)
				{
					control.OnScrolled();
				}
				InvalidateArrange();
			}
			else
			{
				base.Scroll(context, oldIndex, oldIndex2, newIndex, newIndex2, isHorizontal, offset);
			}
		}

		/// <summary>
		/// A control lays its buttons out from its filter's first column and header row, so it is
		/// put where that row shows in the viewport; a hidden header row puts it nowhere.
		/// </summary>
		protected override Size ArrangeOverride(Size finalSize)
		{
			LayoutData layoutData = Spread.LayoutData;
			LayoutModel rows = layoutData.GetRowLayoutModel(Viewport.ViewportType);
			LayoutModel columns = layoutData.GetColumnLayoutModel(Viewport.ViewportType);
			foreach (AutoFilterControl control in _controls)
			{
				Reference range = control.AutoFilter.Range;
				int row = range.Row, row2 = range.Row, column = range.Column, column2 = range.Column2;
				if (row >= 0 && rows.GetViewIndexes(ref row, ref row2) && columns.GetViewIndexes(ref column, ref column2))
				{
					control.Arrange(Viewport.GetRangeBounds(new Reference(row, column, row2, column2), false));
				}
				else
				{
					control.Arrange(new Rect());
				}
			}
			return finalSize;
		}
	}
}
