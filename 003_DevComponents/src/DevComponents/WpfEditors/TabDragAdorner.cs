/*
 * Draws a preview of a dragged tab in the adorner layer over a SuperTabControl. The adorner hosts
 * the preview as its only visual child and sizes itself to the preview's natural size. It places
 * the preview by adding a translation to the transform WPF asks it for. UpdatePosition stores a
 * new offset and asks the adorner layer to apply that transform again.
 */
using System.Windows;
using System.Windows.Documents;
using System.Windows.Media;

namespace DevComponents.WpfEditors
{
    /// <summary>
    /// Shows a preview of the dragged tab (a TabDragPreview) under the pointer while tabs are reordered.
    /// </summary>
    public class TabDragAdorner : Adorner
    {
        private readonly TabDragPreview _preview;
        private Point _position;

        public TabDragAdorner(SuperTabControl owner, SuperTabItem item)
            : base(owner)
        {
            // Turning off hit testing on both the adorner and the preview keeps the preview under
            // the pointer from becoming the hit target. Mouse and drop events therefore still
            // reach the elements beneath it.
            IsHitTestVisible = false;
            _preview = new TabDragPreview();
            _preview.DragTab = item;
            _preview.IsHitTestVisible = false;
            // AddVisualChild works together with the VisualChildrenCount and GetVisualChild
            // overrides. Without all three, the preview is neither rendered nor laid out.
            AddVisualChild(_preview);
        }

        /// <summary>
        /// Moves the preview to position (owner coordinates).
        /// </summary>
        public void UpdatePosition(Point position)
        {
            _position = position;
            // Parent is null until the adorner has been added to a layer. In that case the
            // position is only stored, and it takes effect at the layer's next update.
            AdornerLayer layer = Parent as AdornerLayer;
            if (layer != null)
                layer.Update(AdornedElement);
        }

        protected override int VisualChildrenCount
        {
            get { return 1; }
        }

        protected override Visual GetVisualChild(int index)
        {
            return _preview;
        }

        protected override Size MeasureOverride(Size constraint)
        {
            // Measuring with infinite space gives the preview its natural size, not bounded by the
            // owner's size.
            _preview.Measure(new Size(double.PositiveInfinity, double.PositiveInfinity));
            return _preview.DesiredSize;
        }

        protected override Size ArrangeOverride(Size finalSize)
        {
            _preview.Arrange(new Rect(_preview.DesiredSize));
            return finalSize;
        }

        public override GeneralTransform GetDesiredTransform(GeneralTransform transform)
        {
            GeneralTransformGroup group = new GeneralTransformGroup();
            group.Children.Add(base.GetDesiredTransform(transform));
            // The translation is applied after the base transform, so the position is an offset
            // from the owner's top-left corner. For example, (30, 5) draws the preview 30 units
            // right of and 5 units below that corner.
            group.Children.Add(new TranslateTransform(_position.X, _position.Y));
            return group;
        }
    }
}
