using System.Windows;
using GrapeCity.Spreadsheet;

namespace GrapeCity.Wpf.SpreadSheet.Views.Spreadsheet
{
	/// <summary>
	/// Shows the filter buttons of the worksheet's auto filter over a viewport's cells: one
	/// <see cref="AutoFilterControl"/>, rebuilt on a redraw and moved along on a scroll.
	/// </summary>
	internal sealed class FilterLayer : UILayer
	{
		private AutoFilterControl _control;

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
			_control = null;
		}

		public override void Draw(PaintingContext context, int row, int column, int row2, int column2, Size availableSize)
		{
			Children.Clear();
			_control = null;
			AutoFilter autoFilter = Worksheet?.AutoFilter;
			if (autoFilter == null)
				return;
			_control = new AutoFilterControl(autoFilter, Viewport);
			Children.Add(_control);
		}

		public override void Scroll(PaintingContext context, int oldIndex, int oldIndex2, int newIndex, int newIndex2, bool isHorizontal, double offset = 0)
		{
			if (_control != null)
			{
				_control.OnScrolled();
				InvalidateArrange();
			}
			else
			{
				base.Scroll(context, oldIndex, oldIndex2, newIndex, newIndex2, isHorizontal, offset);
			}
		}
	}
}
