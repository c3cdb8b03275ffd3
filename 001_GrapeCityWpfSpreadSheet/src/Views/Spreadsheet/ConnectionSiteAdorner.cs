using System.Windows;
using System.Windows.Media;
using GrapeCity.Spreadsheet.Drawing;

namespace GrapeCity.Wpf.SpreadSheet.Views.Spreadsheet
{
    /// <summary>
    /// Marks one connection site of a shape (a point connectors can attach to) while a connector
    /// is being drawn or moved; it is shown only on request.
    /// </summary>
    internal class ConnectionSiteAdorner : BaseAdornerElement
    {
        private readonly int _index;

        internal ConnectionSiteAdorner(ShapeAdorner shapeAdorner, int index)
            : base(shapeAdorner)
        {
            _index = index;
        }

        /// <summary>
        /// The shape's site with this index; null once the shape no longer has it.
        /// </summary>
        private ConnectionSite Site
        {
            get
            {
                var sites = GcShape.ConnectionSites;
                for (int i = 0; i < sites.Count; i++)
                {
                    if (sites[i].Index == _index)
                    {
                        return sites[i];
                    }
                }
                return null;
            }
        }

        /// <summary>
        /// Centred on the site; its position is in the shape's units from its top-left corner and
        /// is scaled by the zoom.
        /// </summary>
        protected internal override Rect Bounds
        {
            get
            {
                var site = Site;
                if (site == null)
                {
                    return Rect.Empty;
                }
                double zoom = ShapesLayer.ZoomScale;
                var center = new Point(site.Position.X * zoom, site.Position.Y * zoom);
                return new Rect(center.X - GRIP_RADIUS + 1, center.Y - GRIP_RADIUS + 1, GRIP_RADIUS * 2 - 2, GRIP_RADIUS * 2 - 2);
            }
        }

        protected override void OnRender(DrawingContext drawingContext)
        {
            if (!Visible || Site == null)
            {
                return;
            }
            var bounds = Bounds;
            drawingContext.DrawEllipse(Brushes.Gray, new Pen(Brushes.White, 1), new Point(bounds.Width / 2, bounds.Height / 2),
                bounds.Width / 2, bounds.Height / 2);
        }
    }
}
