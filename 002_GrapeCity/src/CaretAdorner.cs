/*
 * Draws a copy of a supplied visual over a CellEditorVisual through WPF's adorner layer, at an
 * anchor point the caller sets. SetVisual attaches the adorner to the element's current layer and
 * points a shared VisualBrush at the visual. SetAnchor, Show and Hide then control where and
 * whether OnRender paints it, and Refresh asks the layer to lay out and redraw. The adorner
 * ignores hit tests and borrows the editor's cursor.
 */
using System.Windows;
using System.Windows.Documents;
using System.Windows.Input;
using System.Windows.Media;
using GrapeCity.Windows.Views;

internal class CaretAdorner : Adorner
{
    /// <summary>
    /// Top-left corner of the painted rectangle. An X of exactly 0 switches OnRender to its
    /// right-aligned branch.
    /// </summary>
    private Point _anchor;
    private FieldsEditor _editor;
    private AdornerLayer _layer;
    private VisualBrush _brush;

    public CaretAdorner(CellEditorVisual adornedElement, FieldsEditor editor) : base(adornedElement)
    {
        this._editor = editor;
        base.Focusable = false;
    }
    /// <summary>
    /// Keeps _layer in step with the layer that now hosts the adorned element. It moves the adorner
    /// if the layer changed, re-adds it if the layer dropped it, and clears _layer when there is no
    /// layer. The GetAdorners scan stops the adorner from being added twice to the same layer.
    /// </summary>
    private void AttachToLayer()
    {
        AdornerLayer layer = AdornerLayer.GetAdornerLayer(base.AdornedElement);
        if (layer != null)
        {
            if (layer != this._layer)
            {
                if (this._layer != null)
                {
                    this._layer.Remove(this);
                }
                this._layer = layer;
                this._layer.Add(this);
                return;
            }
            Adorner[] adorners = layer.GetAdorners(base.AdornedElement);
            if (adorners == null)
            {
                layer.Add(this);
                return;
            }
            bool found = false;
            foreach (Adorner adorner in adorners)
            {
                if (adorner == this)
                {
                    found = true;
                }
            }
            if (!found)
            {
                layer.Add(this);
                return;
            }
        }
        else if (this._layer != null)
        {
            this._layer.Remove(this);
            this._layer = null;
        }
    }
    internal void Show()
    {
        if (base.Visibility != Visibility.Visible)
        {
            base.Visibility = Visibility.Visible;
        }
        base.InvalidateVisual();
    }
    internal void Hide()
    {
        if (base.Visibility != Visibility.Hidden)
        {
            base.Visibility = Visibility.Hidden;
        }
        base.InvalidateVisual();
    }
    internal void SetAnchor(Point anchor)
    {
        this._anchor = anchor;
    }
    internal void SetVisual(Visual visual)
    {
        this.AttachToLayer();
        // The brush is created once with top-left alignment and no stretch, so the visual paints
        // at its own size. Later calls only swap its Visual.
        if (this._brush == null)
        {
            this._brush = new VisualBrush();
            this._brush.AlignmentY = AlignmentY.Top;
            this._brush.Stretch = Stretch.None;
            this._brush.AlignmentX = AlignmentX.Left;
        }
        this._brush.Visual = visual;
    }
    protected override HitTestResult HitTestCore(PointHitTestParameters hitTestParameters)
    {
        // Returning null makes the adorner invisible to hit testing, so mouse input reaches the
        // elements beneath it.
        return null;
    }
    protected override void OnRender(DrawingContext drawingContext)
    {
        if (base.AdornedElement != null && this._brush != null && this.Visibility == Visibility.Visible)
        {
            double actualWidth = (base.AdornedElement as FrameworkElement).ActualWidth;
            double actualHeight = (base.AdornedElement as FrameworkElement).ActualHeight;
            // A zero-width element would paint nothing, so the system caret width is used instead.
            if (actualWidth == 0)
            {
                actualWidth = SystemParameters.CaretWidth;
            }
            // Drawing a clone keeps the AlignmentX change below off the shared brush.
            VisualBrush brush = this._brush.Clone();
            // At X = 0 the rectangle is shifted left so its right edge sits at CaretWidth, and the
            // content hugs that edge. For example, width 10 and caret width 1 give origin X -9,
            // spanning -9 to 1.
            if (this._anchor.X == 0)
            {
                brush.AlignmentX = AlignmentX.Right;
                Point origin = new Point((SystemParameters.CaretWidth - actualWidth), this._anchor.Y);
                RectangleGeometry shiftedArea = new RectangleGeometry(new Rect(origin, new Size(actualWidth, actualHeight)));
                drawingContext.DrawGeometry(brush, null, shiftedArea);
                return;
            }
            RectangleGeometry area = new RectangleGeometry(new Rect(this._anchor, new Size(actualWidth, actualHeight)));
            drawingContext.DrawGeometry(brush, null, area);
        }
    }
    protected override void OnQueryCursor(QueryCursorEventArgs e)
    {
        if (this._editor != null)
        {
            e.Cursor = ((FrameworkElement)this._editor.UiScope).Cursor;
        }
    }
    internal void Refresh()
    {
        AdornerLayer layer = this._layer;
        if (layer != null)
        {
            // Updates only while this adorner is still registered for the element in the cached
            // layer.
            Adorner[] adorners = layer.GetAdorners(base.AdornedElement);
            if (adorners != null)
            {
                for (int i = 0; i < adorners.Length; i++)
                {
                    if (adorners[i] == this)
                    {
                        layer.Update(base.AdornedElement);
                        layer.InvalidateVisual();
                        return;
                    }
                }
            }
        }
        return;
    }
    protected override void OnVisualParentChanged(DependencyObject oldParent)
    {
        base.OnVisualParentChanged(oldParent);
        this._layer = AdornerLayer.GetAdornerLayer(base.AdornedElement);
    }
}
