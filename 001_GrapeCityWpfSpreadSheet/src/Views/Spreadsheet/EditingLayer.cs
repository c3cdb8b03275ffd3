using System.Windows;
using Size = System.Windows.Size;

namespace GrapeCity.Wpf.SpreadSheet.Views.Spreadsheet
{
    /// <summary>
    /// Holds the cell editor of its viewport, placed over the edited cell (or the merged range the
    /// cell belongs to).
    /// </summary>
    internal sealed class EditingLayer : UILayer
    {
        private FrameworkElement _editor;
        private int _row;
        private int _column;

        public EditingLayer(Viewport viewport) : base(viewport)
        {
        }

        /// <summary>
        /// Puts an editor over a view cell, replacing any earlier one.
        /// </summary>
        internal void AttachEditingControl(FrameworkElement editor, int viewRow, int viewColumn)
        {
            if (_editor != null && !ReferenceEquals(_editor, editor))
            {
                Children.Remove(_editor);
            }
            _editor = editor;
            _row = viewRow;
            _column = viewColumn;
            if (editor != null && !Children.Contains(editor))
            {
                Children.Add(editor);
            }
            InvalidateMeasure();
            InvalidateArrange();
        }

        /// <summary>
        /// Takes the editor out of the layer, for instance to move it while another sheet is shown.
        /// </summary>
        internal void DetachEditingControl(FrameworkElement editor)
        {
            if (editor != null)
            {
                Children.Remove(editor);
                if (ReferenceEquals(editor, _editor))
                {
                    _editor = null;
                }
            }
        }

        public override void Clear(int row, int column, int row2, int column2)
        {
        }

        /// <summary>
        /// The editor is not drawn from the sheet; nothing to draw.
        /// </summary>
        public override void Draw(PaintingContext context, int row, int column, int row2, int column2, Size availableSize)
        {
        }

        /// <summary>
        /// Keeps the editor through refreshes; only its place is worked out again.
        /// </summary>
        internal override void Refresh()
        {
            InvalidateMeasure();
            InvalidateArrange();
        }

        private Rect GetEditorBounds()
        {
            Viewport viewport = Viewport;
            Rect bounds = viewport.GetRangeBounds(new GrapeCity.Spreadsheet.Reference(_row, _column, _row, _column), false);
            GrapeCity.Spreadsheet.Reference merged = GrapeCity.Spreadsheet.Reference.Empty;
            if (viewport.TryGetMergedCell(_row, _column, true, ref merged))
            {
                bounds = viewport.GetRangeBounds(merged, false);
            }
            return bounds;
        }

        protected override Size MeasureOverride(Size availableSize)
        {
            if (_editor != null)
            {
                Rect bounds = GetEditorBounds();
                _editor.Measure(new Size(bounds.Width, bounds.Height));
            }
            return new Size(
                double.IsInfinity(availableSize.Width) ? 0 : availableSize.Width,
                double.IsInfinity(availableSize.Height) ? 0 : availableSize.Height);
        }

        protected override Size ArrangeOverride(Size finalSize)
        {
            _editor?.Arrange(GetEditorBounds());
            return finalSize;
        }
    }
}
