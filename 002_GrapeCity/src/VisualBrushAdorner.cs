/*
 * Paints a live copy of another visual over a CellEditorVisual through the adorner layer.
 * SetBrushVisual and SetRenderOffset each first attach the adorner to the element's current layer,
 * then store the source visual or offset and invalidate, so OnRender redraws a rectangle of the
 * element's size at that offset. Hit tests never find this adorner.
 */
using System.Collections.Generic;
using System.Windows.Media;
using System.Windows;
using System.Windows.Documents;

class VisualBrushAdorner : Adorner
{
    public VisualBrushAdorner(CellEditorVisual adornedElement) : base(adornedElement)
    {
        this.SnapsToDevicePixels = true;
        this.Focusable = false;//adorner无法获取焦点
    }

    /// <summary>
    /// Runs on every setter call because the element's adorner layer can change or disappear; when
    /// switching layers the adorner is removed from the old one first, so it is never in two
    /// layers.
    /// </summary>
    private void UpdateAdornerLayer()
    {
        AdornerLayer adornerLayer = AdornerLayer.GetAdornerLayer(this.AdornedElement);
        if (adornerLayer != null)
        {
            if (adornerLayer != m_adornerLayer)
            {
                if (m_adornerLayer != null)
                {
                    m_adornerLayer.Remove(this);
                }
                m_adornerLayer = adornerLayer;
                m_adornerLayer.Add(this);
            }
        }
        else if (m_adornerLayer != null)
        {
            m_adornerLayer.Remove(this);
            m_adornerLayer = null;
        }
    }

    internal void SetBrushVisual(Visual visual)
    {
        UpdateAdornerLayer();
        // The brush is created on first use; Stretch.None with top-left alignment draws the source
        // at its natural size from the rectangle's corner.
        if (m_visualBrush == null)
        {
            m_visualBrush = new VisualBrush();
            m_visualBrush.AlignmentX = AlignmentX.Left;
            m_visualBrush.AlignmentY = AlignmentY.Top;
            m_visualBrush.Stretch = Stretch.None;
            m_visualBrush.TileMode = TileMode.None;
        }
        m_visualBrush.Visual = visual;
        InvalidateVisual();
    }
    internal void SetRenderOffset(Point point)
    {
        UpdateAdornerLayer();
        m_translatePoint = point;
        InvalidateVisual();
    }
    protected override void OnRender(DrawingContext drawingContext)
    {
        // Nothing is drawn while the element has no visual parent or no source visual has been
        // set.
        Visual parent = VisualTreeHelper.GetParent(AdornedElement) as Visual;
        if (parent != null && m_visualBrush != null && m_visualBrush.Visual != null)
        {
            // With offset (10,5) and a 100x20 element, this fills the rectangle from (10,5) to
            // (110,25).
            drawingContext.DrawRectangle(m_visualBrush, null, new Rect(m_translatePoint, AdornedElement.RenderSize));
        }
    }
    protected override System.Windows.Media.HitTestResult HitTestCore(PointHitTestParameters hitTestParameters)
    {
        return null;
    }
    private VisualBrush m_visualBrush;
    private Point m_translatePoint;
    /// <summary>
    /// The layer this adorner is currently added to, or null when it is detached.
    /// </summary>
    private AdornerLayer m_adornerLayer;
}
