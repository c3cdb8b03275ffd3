using System.Windows;
using System.Windows.Controls;

namespace GrapeCity.Wpf.SpreadSheet.Views.Spreadsheet
{
    /// <summary>
    /// Holds the <see cref="CellBorderPresenter"/>s of one view row of a line layer, sorted by
    /// Column. The layer arranges it at the row's place; it places each cell presenter at its
    /// column, counted from the viewport's first column.
    /// </summary>
    internal sealed class RowBorderPresenter : Canvas
    {
        internal RowBorderPresenter(int rowIndex)
        {
            RowIndex = rowIndex;
            IsHitTestVisible = false;
        }

        /// <summary>
        /// The view row; int.MaxValue - 1 for the new data row.
        /// </summary>
        internal int RowIndex { get; }

        /// <summary>
        /// Set when cell presenters changed since the row was last arranged.
        /// </summary>
        internal bool IsDirty { get; set; }

        /// <summary>
        /// Binary search by Column: the index of the presenter of that column, or the bitwise
        /// complement of where it would go.
        /// </summary>
        internal int FindCellPresenterIndex(int column)
        {
            UIElementCollection children = Children;
            int first = 0;
            int last = children.Count - 1;
            while (first <= last)
            {
                int middle = (first + last) >> 1;
                int value = ((CellBorderPresenter)children[middle]).Column;
                if (value < column)
                {
                    first = middle + 1;
                }
                else if (value > column)
                {
                    last = middle - 1;
                }
                else
                {
                    return middle;
                }
            }
            return ~first;
        }

        protected override Size MeasureOverride(Size constraint)
        {
            foreach (UIElement child in Children)
            {
                child.Measure(constraint);
            }
            return new Size(0, 0);
        }

        protected override Size ArrangeOverride(Size arrangeSize)
        {
            Viewport viewport = (Parent as UILayer)?.Viewport;
            if (viewport == null)
            {
                return base.ArrangeOverride(arrangeSize);
            }
            LayoutModel columnLayoutModel = viewport.Spread.LayoutData.GetColumnLayoutModel(viewport.ViewportType);
            double origin = viewport.Column >= 0 && viewport.Column < columnLayoutModel.Count
                ? columnLayoutModel.GetStartPostion(viewport.Column)
                : 0;
            foreach (UIElement child in Children)
            {
                var cell = (CellBorderPresenter)child;
                double x = columnLayoutModel.GetStartPostion(cell.Column, out double width) - origin;
                cell.Arrange(new Rect(x, 0, width, arrangeSize.Height));
            }
            IsDirty = false;
            return arrangeSize;
        }
    }
}
