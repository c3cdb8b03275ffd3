using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Media;

namespace DevComponents.WpfEditors
{
    /// <summary>
    /// Marks where a dragged tab will be dropped: a line at the leading (IsBefore) or trailing edge of
    /// the tab under the pointer.
    /// </summary>
    public class TabDropIndicatorAdorner : Adorner
    {
        private static readonly Pen IndicatorPen = CreatePen();
        private bool _isBefore;

        public TabDropIndicatorAdorner(SuperTabItem item)
            : base(item)
        {
            SuperTabItem = item;
            IsHitTestVisible = false;
        }

        /// <summary>
        /// The tab the drop is placed next to.
        /// </summary>
        public SuperTabItem SuperTabItem { get; private set; }

        /// <summary>
        /// True to drop before the tab, false after it.
        /// </summary>
        public bool IsBefore
        {
            get { return _isBefore; }
            set
            {
                if (_isBefore != value)
                {
                    _isBefore = value;
                    InvalidateVisual();
                }
            }
        }

        protected override void OnRender(DrawingContext drawingContext)
        {
            Size size = AdornedElement.RenderSize;
            TabControl owner = ItemsControl.ItemsControlFromItemContainer(SuperTabItem) as TabControl;
            bool vertical = owner != null && (owner.TabStripPlacement == Dock.Left || owner.TabStripPlacement == Dock.Right);
            if (vertical)
            {
                double y = IsBefore ? 1 : size.Height - 1;
                drawingContext.DrawLine(IndicatorPen, new Point(0, y), new Point(size.Width, y));
            }
            else
            {
                double x = IsBefore ? 1 : size.Width - 1;
                drawingContext.DrawLine(IndicatorPen, new Point(x, 0), new Point(x, size.Height));
            }
        }

        private static Pen CreatePen()
        {
            Pen pen = new Pen(Brushes.Black, 2);
            pen.Freeze();
            return pen;
        }
    }
}
