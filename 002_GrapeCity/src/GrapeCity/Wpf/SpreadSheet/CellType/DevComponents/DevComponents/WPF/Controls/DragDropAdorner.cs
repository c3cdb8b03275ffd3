/*
 * Base adorner that shows one visual child, supplied by a subclass, over an element during
 * drag-drop. It adds itself to the element's adorner layer when built and removes itself on
 * Detach. SetPosition stores a point and asks the layer to update, which reapplies
 * GetDesiredTransform and moves the child by Position plus PositionOffset. It ignores hit tests,
 * so it doesn't block the element beneath the cursor.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Media;

namespace DevComponents.WPF.Controls
{
    /// <summary>
    /// Provides an adorner layer element used to show drop targets during drag-drop.
    /// </summary>
    public abstract class DragDropAdorner : Adorner, IDragDropAdorner
    {
        protected DragDropAdorner(UIElement adornedElement) : base(adornedElement)
        {
            // Without an adorner layer above the element, the adorner is never shown, and Detach
            // and SetPosition skip the layer.
            AdornerLayer = AdornerLayer.GetAdornerLayer(adornedElement);
            if (AdornerLayer != null)
                AdornerLayer.Add(this);
            IsHitTestVisible = false;
        }

        protected Point Position { get; set; }
        protected AdornerLayer AdornerLayer { get; private set; }
        protected abstract UIElement VisualChild { get; }

        public Point PositionOffset { get; set; }

        public void Detach()
        {
            if (AdornerLayer != null)
                AdornerLayer.Remove(this);
        }

        public virtual void SetPosition(Point position)
        {
            Position = position;
            if (AdornerLayer != null)
                AdornerLayer.Update(AdornedElement);
        }

        protected override Visual GetVisualChild(int index)
        {
            return VisualChild;
        }

        protected override int VisualChildrenCount
        {
            get { return 1; }
        }

        /// <summary>
        /// Sized by its child, or zero when there is none.
        /// </summary>
        protected override Size MeasureOverride(Size constraint)
        {
            if (VisualChild != null)
            {
                VisualChild.Measure( constraint );
                return VisualChild.DesiredSize;
            }

            return new Size();
        }

        protected override Size ArrangeOverride(Size finalSize)
        {
            if (VisualChild != null)
                VisualChild.Arrange(new Rect(finalSize));
            return finalSize;
        }

        /// <summary>
        /// Appends a translation after the layer's own transform. For example, Position (100, 40)
        /// with the offset (2, 15) that DragHandler uses draws the child at (102, 55).
        /// </summary>
        public override GeneralTransform GetDesiredTransform(GeneralTransform transform)
        {
            GeneralTransformGroup group = new GeneralTransformGroup();
            group.Children.Add(base.GetDesiredTransform(transform));
            group.Children.Add(new TranslateTransform(Position.X + PositionOffset.X, Position.Y + PositionOffset.Y));
            return group;
        }

        /// <summary>
        /// Maps the interface size onto the element's own Height, so a drop handler can fix the
        /// adorner's height.
        /// </summary>
        double IDragDropAdorner.Height
        {
            get { return Height; }
            set { Height = value; }
        }

        double IDragDropAdorner.Width
        {
            get { return Width; }
            set { Width = value; }
        }
    }
}
