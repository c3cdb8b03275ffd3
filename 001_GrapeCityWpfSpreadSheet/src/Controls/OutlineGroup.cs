using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using GrapeCity.Wpf.SpreadSheet.Views;
using GrapeCity.Wpf.SpreadSheet.Views.Spreadsheet;

namespace GrapeCity.Wpf.SpreadSheet.Controls
{
	/// <summary>
	/// One group of the outline bar: a bracket line over the grouped rows or columns, a dot at
	/// its far end and an expand/collapse button on the summary line. Nested groups are its
	/// <see cref="Panel.Children"/>; the button is kept apart from them, so Children holds only
	/// groups.
	/// </summary>
	/// <remarks>
	/// The outline bar builds groups with model indexes; <see cref="ConvertToViewIndexes"/> then
	/// turns <see cref="Index"/> and <see cref="Index2"/> into view indexes, while
	/// <see cref="ModelIndex"/> and <see cref="ModelIndex2"/> keep the model range the commands
	/// work on.
	/// </remarks>
	internal sealed class OutlineGroup : Panel
	{
		private readonly Outline _owner;
		private readonly Button _button;
		private bool _collapsed;
		private bool _horizontal;
		private bool _summaryAtEnd;

		internal OutlineGroup(Outline owner, int start, int end, int level, bool collapsed, bool horizontal, bool summaryAtEnd, LayoutData layoutData)
		{
			_owner = owner;
			_button = new Button { Focusable = false };
			AddVisualChild(_button);
			AddLogicalChild(_button);
			SetData(start, end, level, collapsed, horizontal, summaryAtEnd, layoutData, true);
		}

		/// <summary>First position of the group: a model index, a view index after conversion.</summary>
		internal int Index { get; set; }

		/// <summary>Last position of the group: a model index, a view index after conversion.</summary>
		internal int Index2 { get; set; }

		/// <summary>First model row or column of the group.</summary>
		internal int ModelIndex { get; set; }

		/// <summary>Last model row or column of the group.</summary>
		internal int ModelIndex2 { get; set; }

		/// <summary>Outline level of the group, 1 for the outermost.</summary>
		internal int Level { get; private set; }

		/// <summary>
		/// First model index the group occupies on screen, its summary line included: the line
		/// before the group when summaries come first.
		/// </summary>
		internal int DisplayIndex => _summaryAtEnd ? ModelIndex : ModelIndex - 1;

		/// <summary>
		/// Last model index the group occupies on screen, its summary line included: the line
		/// after the group when summaries come last.
		/// </summary>
		internal int DisplayIndex2 => _summaryAtEnd ? ModelIndex2 + 1 : ModelIndex2;

		/// <summary>Gets or sets whether the group is shown collapsed (its button shows "+").</summary>
		internal bool Collapsed
		{
			get => _collapsed;
			set
			{
				_collapsed = value;
				_button.Content = value ? "+" : "-";
			}
		}

		/// <summary>Set when the button would sit on the same line as another group's button.</summary>
		internal bool HideButton { get; set; }

		/// <summary>Set when the bracket line would cover another group's line.</summary>
		internal bool HideLine { get; set; }

		/// <summary>Set when the end dot would sit where a nested group draws its own.</summary>
		internal bool HideDot { get; set; }

		/// <summary>Whether the group belongs to the column outline (laid out left to right).</summary>
		internal bool IsHorizontalOutline() => _horizontal;

		/// <summary>
		/// Points the group at a new block; <paramref name="reset"/> also clears the hide flags, as
		/// for a group reused from a block that scrolled out of view.
		/// </summary>
		internal void SetData(int start, int end, int level, bool collapsed, bool horizontal, bool summaryAtEnd, LayoutData layoutData, bool reset)
		{
			Index = ModelIndex = start;
			Index2 = ModelIndex2 = end;
			Level = level;
			Collapsed = collapsed;
			_horizontal = horizontal;
			_summaryAtEnd = summaryAtEnd;
			if (reset)
			{
				HideButton = HideLine = HideDot = false;
			}
			InvalidateMeasure();
			InvalidateVisual();
		}

		/// <summary>
		/// Turns the model indexes of <paramref name="groups"/> and all nested groups into view
		/// indexes. A hidden first line moves on to the next visible one, a hidden last line back
		/// to the previous one.
		/// </summary>
		internal static void ConvertToViewIndexes(UIElementCollection groups, LayoutData layoutData, bool horizontal)
		{
			LayoutModel layoutModel = horizontal ? layoutData.GetColumnLayoutModel(ViewportType.Cell)
				: layoutData.GetRowLayoutModel(ViewportType.Cell);
			ConvertToViewIndexes(groups, layoutModel);
		}

		private static void ConvertToViewIndexes(UIElementCollection groups, LayoutModel layoutModel)
		{
			foreach (UIElement element in groups)
			{
				if (!(element is OutlineGroup group))
					continue;
				group.Index = ToViewIndex(layoutModel, group.ModelIndex, false);
				group.Index2 = ToViewIndex(layoutModel, group.ModelIndex2, true);
				ConvertToViewIndexes(group.Children, layoutModel);
			}
		}

		/// <summary>
		/// The view index of <paramref name="modelIndex"/>; for a hidden line the next visible one,
		/// or with <paramref name="backward"/> the previous one.
		/// </summary>
		internal static int ToViewIndex(LayoutModel layoutModel, int modelIndex, bool backward)
		{
			if (modelIndex < 0)
				return backward ? -1 : 0;
			int index = layoutModel.GetViewIndex(modelIndex);
			if (index >= 0)
				return index;
			return backward ? ~index - 1 : ~index;
		}

		#region visual children: nested groups plus the button

		protected override int VisualChildrenCount => base.VisualChildrenCount + 1;

		protected override Visual GetVisualChild(int index)
		{
			int count = base.VisualChildrenCount;
			if (index == count)
				return _button;
			return base.GetVisualChild(index);
		}

		protected override System.Collections.IEnumerator LogicalChildren
		{
			get
			{
				var inner = base.LogicalChildren;
				while (inner != null && inner.MoveNext())
					yield return inner.Current;
				yield return _button;
			}
		}

		#endregion

		#region layout

		/// <summary>
		/// Groups are arranged by their container in container coordinates, so a group measures
		/// its children against the same space it was given.
		/// </summary>
		protected override Size MeasureOverride(Size availableSize)
		{
			_button.Measure(availableSize);
			foreach (UIElement child in Children)
				child.Measure(availableSize);
			return new Size(0, 0);
		}

		/// <summary>
		/// A group covers the whole container; the button goes on the summary line in the
		/// group's level slot, nested groups cover the same area.
		/// </summary>
		protected override Size ArrangeOverride(Size finalSize)
		{
			Rect button = GetButtonBounds(out _);
			if (HideButton || button.IsEmpty)
			{
				_button.Visibility = Visibility.Collapsed;
				_button.Arrange(new Rect(0, 0, 0, 0));
			}
			else
			{
				_button.Visibility = Visibility.Visible;
				_button.Arrange(button);
			}
			foreach (UIElement child in Children)
				child.Arrange(new Rect(finalSize));
			return finalSize;
		}

		/// <summary>
		/// Bounds of the button in container coordinates; empty when the summary line is not laid
		/// out. <paramref name="slot"/> is the button side.
		/// </summary>
		private Rect GetButtonBounds(out double slot)
		{
			slot = 0;
			var container = OutlineGroupContainer.GetContainer(this);
			if (container == null)
				return Rect.Empty;
			LayoutModel layoutModel = container.GetLayoutModel();
			_owner.GetOutlineButtonSize(_horizontal, out slot, out _);
			int summary = _summaryAtEnd ? Index2 + 1 : Index - 1;
			if (summary < 0 || summary >= layoutModel.Count)
				return Rect.Empty;
			double start = layoutModel.GetStartPostion(summary, out double size) - container.Offset;
			double across = (Level - 1) * slot;
			double side = Math.Min(slot, Math.Max(0, size));
			// The button is centred on the summary line and inset by two pixels like the level
			// buttons.
			double along = start + (size - side) / 2;
			Rect r = _horizontal ? new Rect(along, across, side, slot) : new Rect(across, along, slot, side);
			r.Inflate(-2, -2);
			return r.Width > 0 && r.Height > 0 ? r : Rect.Empty;
		}

		/// <summary>
		/// Draws the bracket: a line along the group in the level slot, closed by a short tick
		/// toward the button, and a dot over each line of the group that holds no nested group.
		/// </summary>
		protected override void OnRender(DrawingContext dc)
		{
			var container = OutlineGroupContainer.GetContainer(this);
			if (container == null || Index2 < Index)
				return;
			LayoutModel layoutModel = container.GetLayoutModel();
			_owner.GetOutlineButtonSize(_horizontal, out double slot, out _);
			if (slot <= 0 || layoutModel.Count == 0)
				return;
			var pen = new Pen(Brushes.Black, 1);
			pen.Freeze();
			double first = layoutModel.GetStartPostion(Math.Max(0, Index)) - container.Offset;
			double last = layoutModel.GetEndPostion(Math.Min(layoutModel.Count - 1, Index2)) - container.Offset;
			double across = (Level - 1) * slot + slot / 2;

			if (!Collapsed && !HideLine && last > first)
			{
				Point a, b;
				if (_horizontal)
				{
					a = new Point(first + 0.5, across + 0.5);
					b = new Point(last - 0.5, across + 0.5);
				}
				else
				{
					a = new Point(across + 0.5, first + 0.5);
					b = new Point(across + 0.5, last - 0.5);
				}
				dc.DrawLine(pen, a, b);
				// The tick at the end away from the summary line marks where the group starts.
				Point tickFrom = _summaryAtEnd ? a : b;
				Vector tick = _horizontal ? new Vector(0, slot / 4) : new Vector(slot / 4, 0);
				dc.DrawLine(pen, tickFrom, tickFrom + tick);
			}

			if (!Collapsed && !HideDot)
			{
				// Lines of the next level are marked with a dot in the following slot when no
				// nested group covers them.
				double dotAcross = Level * slot + slot / 2;
				for (int i = Math.Max(0, Index); i <= Index2 && i < layoutModel.Count; i++)
				{
					if (IsCoveredByChild(i))
						continue;
					double s = layoutModel.GetStartPostion(i, out double size) - container.Offset;
					if (size <= 0)
						continue;
					double mid = s + size / 2;
					Point c = _horizontal ? new Point(mid, dotAcross) : new Point(dotAcross, mid);
					dc.DrawRectangle(Brushes.Black, null, new Rect(c.X - 1, c.Y - 1, 2, 2));
				}
			}
		}

		private bool IsCoveredByChild(int viewIndex)
		{
			foreach (UIElement element in Children)
			{
				if (element is OutlineGroup child && viewIndex >= child.Index && viewIndex <= child.Index2)
					return true;
			}
			return false;
		}

		#endregion
	}

	/// <summary>
	/// Holds the top-level groups of an outline bar. Its coordinate 0 is the first row or column
	/// of the pane, so groups subtract <see cref="Offset"/> from layout-model positions.
	/// </summary>
	internal sealed class OutlineGroupContainer : Panel
	{
		private readonly Outline _outline;

		internal OutlineGroupContainer(Outline outline)
		{
			_outline = outline;
		}

		internal Outline Outline => _outline;

		/// <summary>Position, in the layout model, of the pane's first row or column.</summary>
		internal double Offset { get; private set; }

		internal LayoutModel GetLayoutModel()
		{
			LayoutData layoutData = _outline.Spread.LayoutData;
			return _outline.IsHorizonal ? layoutData.GetColumnLayoutModel(ViewportType.Cell)
				: layoutData.GetRowLayoutModel(ViewportType.Cell);
		}

		/// <summary>The container a group (at any depth) belongs to, or null.</summary>
		internal static OutlineGroupContainer GetContainer(OutlineGroup group)
		{
			DependencyObject parent = VisualTreeHelper.GetParent(group);
			while (parent != null && !(parent is OutlineGroupContainer))
				parent = VisualTreeHelper.GetParent(parent);
			return parent as OutlineGroupContainer;
		}

		private void UpdateOffset()
		{
			LayoutModel layoutModel = GetLayoutModel();
			SpreadsheetPane pane = _outline.Pane;
			int first = _outline.IsHorizonal ? layoutModel.GetLeftColumnViewIndex(pane.PaneColumn)
				: layoutModel.GetTopRowViewIndex(pane.PaneRow);
			Offset = layoutModel.Count == 0 ? 0 : layoutModel.GetStartPostion(Math.Min(first, layoutModel.Count - 1));
		}

		protected override Size MeasureOverride(Size availableSize)
		{
			UpdateOffset();
			foreach (UIElement child in Children)
				child.Measure(availableSize);
			double w = double.IsInfinity(availableSize.Width) ? 0 : availableSize.Width;
			double h = double.IsInfinity(availableSize.Height) ? 0 : availableSize.Height;
			return new Size(w, h);
		}

		protected override Size ArrangeOverride(Size finalSize)
		{
			foreach (UIElement child in Children)
				child.Arrange(new Rect(finalSize));
			return finalSize;
		}
	}
}
