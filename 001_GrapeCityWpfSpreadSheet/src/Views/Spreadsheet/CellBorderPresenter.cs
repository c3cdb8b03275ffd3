using System.Windows;
using System.Windows.Controls;
using GrapeCity.Spreadsheet;

namespace GrapeCity.Wpf.SpreadSheet.Views.Spreadsheet
{
    /// <summary>
    /// The lines a line layer draws for one cell: its four edges and two diagonals, each a
    /// <see cref="ComboLine"/> that starts at this cell. The lines are its children, laid out from
    /// the cell's top-left corner.
    /// </summary>
    internal sealed class CellBorderPresenter : Canvas
    {
        // DiagonalDown (5) to EdgeRight (10) are the six lines a cell can own.
        private const int FirstIndex = (int)BordersIndex.DiagonalDown;
        private const int LineCount = (int)BordersIndex.EdgeRight - FirstIndex + 1;

        private readonly ComboLine[] _lines = new ComboLine[LineCount];

        internal CellBorderPresenter()
        {
            IsHitTestVisible = false;
        }

        /// <summary>
        /// The view column of the cell.
        /// </summary>
        internal int Column { get; set; }

        /// <summary>
        /// Gets or sets the line of one edge; setting replaces the child that drew the old line.
        /// </summary>
        internal ComboLine this[BordersIndex index]
        {
            get
            {
                int i = (int)index - FirstIndex;
                return i >= 0 && i < LineCount ? _lines[i] : null;
            }
            set
            {
                int i = (int)index - FirstIndex;
                if (i < 0 || i >= LineCount)
                {
                    return;
                }
                ComboLine old = _lines[i];
                if (ReferenceEquals(old, value))
                {
                    return;
                }
                if (old != null)
                {
                    Children.Remove(old);
                }
                _lines[i] = value;
                if (value != null)
                {
                    if (value.Parent is Panel owner)
                    {
                        owner.Children.Remove(value);
                    }
                    Children.Add(value);
                }
            }
        }

        /// <summary>
        /// Gets whether the cell has any line left.
        /// </summary>
        internal bool IsNotEmpty()
        {
            for (int i = 0; i < LineCount; i++)
            {
                if (_lines[i] != null)
                {
                    return true;
                }
            }
            return false;
        }

        /// <summary>
        /// Makes every line read the borders around it, so its ends meet its neighbours.
        /// </summary>
        internal void GetBorderInformation(PaintingContext context)
        {
            for (int i = 0; i < LineCount; i++)
            {
                _lines[i]?.GetBorderInformation(context);
            }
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
            Viewport viewport = ((Parent as FrameworkElement)?.Parent as UILayer)?.Viewport;
            for (int i = 0; i < LineCount; i++)
            {
                ComboLine line = _lines[i];
                if (line == null)
                {
                    continue;
                }
                if (viewport != null)
                {
                    line.Layout(viewport, viewport.OffsetX, viewport.OffsetY);
                }
                line.Arrange(new Rect(arrangeSize));
            }
            return arrangeSize;
        }
    }
}
