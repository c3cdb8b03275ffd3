/*
 * Wraps a single child and, while the pointer is over it, paints a hover brush beneath the child
 * across the whole render area. Mouse enter and leave either report to an IBackgroundHoverManager,
 * or with no manager switch the highlight directly. The isHighlighted flag, changed only through
 * SetHighlighted, is what OnRender reads. A null brush turns the whole behaviour off.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;

namespace GrapeCity.Wpf.SpreadSheet.CellType
{
    /// <summary>
    /// Holds a painted cell's content and paints the hover background behind it while the pointer
    /// is over the cell. Lighting goes through the hover manager, which clears the one lit
    /// before; the manager is handed on to a content that lights itself.
    /// </summary>
    internal class HoverBackgroundDecorator : Decorator, IBackgroundHoverSupport
    {
        private readonly Brush hoverBackground;

        private IBackgroundHoverManager hoverManager;

        private bool isHighlighted;

        internal HoverBackgroundDecorator(Brush hoverBackground)
        {
            this.hoverBackground = hoverBackground;
        }

        public IBackgroundHoverManager HoverManager
        {
            get
            {
                return this.hoverManager;
            }
            set
            {
                // Only the child present when the manager is assigned receives it; a child that
                // implements IBackgroundHoverSupport then reports to the same manager.
                this.hoverManager = value;
                IBackgroundHoverSupport child = (this.Child as IBackgroundHoverSupport);
                if ((child != null))
                {
                    child.HoverManager = value;
                }
            }
        }

        void IBackgroundHoverSupport.Highlight()
        {
            this.SetHighlighted(true);
        }

        void IBackgroundHoverSupport.Clear()
        {
            this.SetHighlighted(false);
        }

        private void SetHighlighted(bool highlighted)
        {
            // Skips InvalidateVisual when nothing changes, so repeated Highlight or Clear calls
            // cause no extra redraw.
            if ((this.isHighlighted != highlighted))
            {
                this.isHighlighted = highlighted;
                this.InvalidateVisual();
            }
        }

        protected override void OnMouseEnter(MouseEventArgs e)
        {
            base.OnMouseEnter(e);
            if ((this.hoverBackground == null))
            {
                return;
            }
            if ((this.hoverManager != null))
            {
                // The manager is given this decorator and decides the lighting; the decorator does
                // not set its own flag here.
                this.hoverManager.Highlight(this);
            }
            else
            {
                this.SetHighlighted(true);
            }
        }

        protected override void OnMouseLeave(MouseEventArgs e)
        {
            base.OnMouseLeave(e);
            if ((this.hoverBackground == null))
            {
                return;
            }
            if ((this.hoverManager != null))
            {
                // Highlight(null) tells the manager nothing is lit; the decorator then clears
                // itself directly, whether or not the manager calls Clear on it.
                this.hoverManager.Highlight(null);
            }
            this.SetHighlighted(false);
        }

        protected override void OnRender(DrawingContext drawingContext)
        {
            // Content drawn in OnRender sits beneath the element's visual children, so the brush
            // appears behind the child.
            if ((this.isHighlighted && (this.hoverBackground != null)))
            {
                // A null pen draws no outline, and RenderSize makes the fill cover the decorator's
                // whole area.
                drawingContext.DrawRectangle(this.hoverBackground, null, new Rect(this.RenderSize));
            }
        }
    }
}
