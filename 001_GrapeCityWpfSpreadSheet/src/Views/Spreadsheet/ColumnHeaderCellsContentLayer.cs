using System.Collections.Generic;
using System.Windows;

namespace GrapeCity.Wpf.SpreadSheet.Views.Spreadsheet
{
    /// <summary>
    /// The content of a column header. While columns are dragged, the captions of the dragged
    /// columns in the caption row are hidden.
    /// </summary>
    internal sealed class ColumnHeaderCellsContentLayer : CellsContentLayer
    {
        private readonly List<UIElement> _hidden = new List<UIElement>();

        public ColumnHeaderCellsContentLayer(Viewport viewport) : base(viewport)
        {
        }

        /// <summary>
        /// Hides the captions of view columns column..column2 in the given header row.
        /// </summary>
        internal void HideColumnHeader(int row, int column, int column2)
        {
            ShowColumnHeader(row);
            for (int c = column; c <= column2; c++)
            {
                UIElement content = GetContent(row, c);
                if (content != null && content.Visibility == Visibility.Visible)
                {
                    content.Visibility = Visibility.Hidden;
                    _hidden.Add(content);
                }
            }
        }

        /// <summary>
        /// Shows every caption hidden before.
        /// </summary>
        internal void ShowColumnHeader(int row)
        {
            foreach (UIElement content in _hidden)
            {
                content.Visibility = Visibility.Visible;
            }
            _hidden.Clear();
        }
    }
}
