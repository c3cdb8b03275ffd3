using System.Windows;
using System.Windows.Media;
using System.Windows.Controls.Primitives;
using System.Windows.Controls;

namespace DevComponents.WPF.Controls
{
    /// <summary>
    ///  Represents row panel that serves as a container for <see cref="AdvCell"/> elements.
    /// </summary>
    [System.ComponentModel.DesignTimeVisibleAttribute(false)]
    public class AdvGridCellPanel : AdvCellPanel
    {
        /// <summary>
        /// Gets the geometry used to define the outline of the contents of a <see cref="Panel"/>
        /// </summary>
        /// <param name="layoutSlotSize"></param>
        /// <returns>The combined geometry</returns>
        protected override Geometry GetLayoutClip(Size layoutSlotSize)
        {
            Rect rect = new Rect(layoutSlotSize);
            // Growing one unit on each side keeps edge borders visible: a 100x20 slot clips to
            // 102x22 from (-1,-1).
            rect.Inflate(1, 1);
            ScrollViewer viewer = this.ParentRow.ParentTable.ScrollViewer;
            // When content is scrolled horizontally, the left edge moves back to x=0 so nothing
            // shows past the panel's left side.
            if (viewer != null && viewer.CanContentScroll && viewer.HorizontalOffset > 0)
                rect.X += 1;
            
            return new RectangleGeometry(rect);
        }
    }
}
