/*
 * Adorner that draws tree root lines for one AdvTreeNode. It draws a horizontal line to each
 * laid-out visible child container and a vertical line down from the node's expander. Construction
 * picks and freezes the pens, then queues Attach on the dispatcher at Input priority. Attach adds
 * the adorner to the layer and redraws when the parent table scrolls; Detatch undoes both.
 * OnRender recomputes every position on each pass, in the node's own coordinates.
 */
using System;
using System.ComponentModel;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Media;
using System.Windows.Threading;

namespace DevComponents.WPF.Controls
{
    [DesignTimeVisible(false)]
    public class RootLineAdorner : Adorner, IRootLineAdorner
    {
        public static readonly DependencyProperty VerticalPenProperty = DependencyProperty.Register(
            "VerticalPen", typeof(Pen), typeof(RootLineAdorner), new UIPropertyMetadata(null));

        public static readonly DependencyProperty HorizontalPenProperty = DependencyProperty.Register(
            "HorizontalPen", typeof(Pen), typeof(RootLineAdorner), new UIPropertyMetadata(null));

        private readonly AdvTreeNode _anchor;

        private AdornerLayer _adornerLayer;

        public RootLineAdorner(AdvTreeNode adornedNode) : base(adornedNode)
        {
            // Hit testing is off so the lines never take mouse input away from the node beneath
            // them.
            this.IsHitTestVisible = false;
            _anchor = adornedNode;
            this.CreatePens();   
            this.Dispatcher.BeginInvoke(new Action(this.Attach), DispatcherPriority.Input);
        }

        public Pen VerticalPen
        {
            get { return (Pen) GetValue(VerticalPenProperty); }
            set { SetCurrentValue(VerticalPenProperty, value); }
        }

        public Pen HorizontalPen
        {
            get { return (Pen) GetValue(HorizontalPenProperty); }
            set { SetCurrentValue(HorizontalPenProperty, value); }
        }

        protected virtual void CreatePens()
        {
            // Each pen falls back to a 1-pixel black pen when no Pen resource is found under its
            // key.
            this.VerticalPen = _anchor.TryFindResource(AdvTreeNode.HorizontalRootLinePenKey) as Pen;
            if (this.VerticalPen is null)
                this.VerticalPen= new Pen(Brushes.Black, 1);

            this.HorizontalPen = _anchor.TryFindResource(AdvTreeNode.VerticalRootLinePenKey) as Pen;
            if (this.HorizontalPen is null)
                this.HorizontalPen = new Pen(Brushes.Black, 1);
            
            // Freezing makes both pens read-only, so changing a line's look means assigning a new
            // pen rather than editing this one.
            this.VerticalPen.Freeze();
            this.HorizontalPen.Freeze();
        }

        public virtual void Attach()
        {
            // The layer and scroll handler are added only once, so repeated calls just redraw. If
            // no adorner layer is found, _adornerLayer stays null and a later Attach tries again.
            if (_adornerLayer is null)
            {
                _adornerLayer = AdornerLayer.GetAdornerLayer(_anchor);
                if (_adornerLayer is not null)
                {
                    _adornerLayer.Add(this);
                    _anchor.ParentTable.ScrollViewer.ScrollChanged += this.HandleScrollChanged;
                }
            }
            
            this.InvalidateVisual();
        }

        /// <summary>
        /// Does nothing when not attached. Clearing _adornerLayer lets a later Attach add the
        /// adorner again.
        /// </summary>
        public virtual void Detatch()
        {
            if (this._adornerLayer is not null)
            {
                this._adornerLayer.Remove(this);
                _anchor.ParentTable.ScrollViewer.ScrollChanged -= this.HandleScrollChanged;
                _adornerLayer = null;
            }
        }

        public virtual void Refresh()
        {
            this.InvalidateVisual();
        }

        protected override void OnRender(DrawingContext drawingContext)
        {
            // Don't draw if node is hidden or no expander (rowPresenter is presumably not ready yet)
            if (!_anchor.IsVisible || _anchor.Expander is null)
                return;

            // calculate and draw the vertical line
            // from the root node through to the last descendant.
            var verticalLineBottom = _anchor.Expander.TranslatePoint(
                new Point(
                    _anchor.Expander.ActualWidth / 2.0,
                    _anchor.Expander.ActualHeight + 2.0),
                _anchor);
            // The starting top is the node's bottom edge. Each child that passes the width check
            // overwrites it.
            var verticalLineTop = new Point(0, _anchor.ActualHeight);
            AdvTreeNode lastNode = null;
            GuidelineSet guidLines = new GuidelineSet();  
            
            foreach (AdvTreeNode node in _anchor.ItemContainerManager.VisibleContainers)
            {
                if (node.ActualWidth == 0) //Node was not yet updated.
                    continue;

                // Gets the position of the expand/collapse toggle button.
                if (node.HasItems && node.Expander is not null)
                {
                    verticalLineTop = node.Expander.TranslatePoint(new Point(
                        0.0,
                        node.Expander.ActualHeight / 2.0),
                        _anchor);
                }
                else
                {
                    verticalLineTop = node.TranslatePoint(new Point(
                        0.0,
                        node.HeaderHeight / 2.0),
                        _anchor);
                }

                // For a child without items, the horizontal line starts further right by its
                // Indent; with a top X of 0 and an Indent of 19, it starts at 19. Every horizontal
                // line ends at the vertical line's X.
                Point middleOfNodeLeft = new Point(node.HasItems ? verticalLineTop.X : verticalLineTop.X + node.Indent, verticalLineTop.Y);
                Point middleOfNodeRight = new Point(verticalLineBottom.X, verticalLineTop.Y);
                // A Y guideline at half the pen thickness snaps the line to device pixels; a
                // 1-pixel pen at Y 10 gets a guideline at 10.5. The same set collects guidelines
                // for all children.
                guidLines.GuidelinesY.Add(middleOfNodeLeft.Y + this.HorizontalPen.Thickness / 2d);
                drawingContext.PushGuidelineSet(guidLines);
                drawingContext.DrawLine(this.HorizontalPen, middleOfNodeLeft, middleOfNodeRight);
                drawingContext.Pop(); 

                lastNode = node;
            }
            // Two conditions must both hold here. First, the last drawn child's line is above the
            // node's bottom. Second, that child is not the last item, for example child 5 of 10
            // items. The vertical line is then extended to the node's bottom edge so it continues
            // past the drawn children.
            if (lastNode is not null && verticalLineTop.Y < _anchor.ActualHeight
                && _anchor.ItemContainerManager.IndexFromContainer(lastNode) <
                _anchor.ItemContainerManager.ItemCount - 1)
                verticalLineTop = new Point(verticalLineBottom.X, _anchor.ActualHeight);

            // The vertical line starts 2 pixels below the expander's bottom, at its horizontal
            // centre, and ends at the Y of the last horizontal line or of the extended end.
            var anchor = new Point(verticalLineBottom.X, verticalLineTop.Y);
            guidLines.GuidelinesX.Add(verticalLineBottom.X + this.VerticalPen.Thickness / 2d);
            drawingContext.PushGuidelineSet(guidLines);
            drawingContext.DrawLine(this.VerticalPen, verticalLineBottom, anchor);
            drawingContext.Pop();
        }

        private void HandleScrollChanged(object sender, RoutedEventArgs args)
        {
            // The redraw is queued at Send, the highest dispatcher priority, and OnRender
            // recomputes all positions against the new scroll state.
            this.Dispatcher.BeginInvoke(new Action(this.InvalidateVisual), DispatcherPriority.Send);
        }
    }
}
