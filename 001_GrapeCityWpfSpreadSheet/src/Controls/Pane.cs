using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Input;

namespace GrapeCity.Wpf.SpreadSheet.Controls
{
    /// <summary>
    /// Represents the common features for the panes in a <see cref="FarPoint.Wpf.Spread.Worksheet"/>.
    /// </summary>
    internal abstract class Pane : Panel
    {
        /// <summary>
        /// Tracks the adorners added through AddAdorner, so ClearAdorners can remove exactly those
        /// from the shared layer and leave others in place.
        /// </summary>
        private System.Collections.Generic.List<Adorner> _adorners;

        /// <summary>
        /// Initializes a new <see cref="FarPoint.Wpf.Spread.Pane"/> instance.
        /// <param name="type">The pane type.</param>
        /// <param name="spread">The owning spreadsheet control.</param>
        /// </summary>
        protected Pane(PaneType type, BelnoRex spread)
        {
            this.PaneType = type;
            Spread = spread;
            // Clipping stops cell content and editors from drawing over the neighbouring panes.
            this.ClipToBounds = true;
            _adorners = new System.Collections.Generic.List<Adorner>();
        }

        internal bool IsHorizontalScrollable
        {
            get
            {
                BelnoRex Spread = this.Spread;
                // A pane scrolls sideways unless it is the leftmost pane of a frozen split. With
                // FreezePanes on and SplitColumn 2, pane column 0 is fixed while pane column 1
                // scrolls.
                return this.PaneColumn > 0 || Spread.ActiveSheet.View.SplitColumn == 0 || !Spread.ActiveSheet.View.FreezePanes;
            }
        }

        internal bool IsVerticalScrollable
        {
            get
            {
                BelnoRex Spread = this.Spread;
                return this.PaneRow > 0 || Spread.ActiveSheet.View.SplitRow == 0 || !Spread.ActiveSheet.View.FreezePanes;
            }
        }

        /// <summary>
        /// Gets or sets the X-coordinate of this pane relative to the View. This is a dependency property.
        /// </summary>
        public double X
        {
            // X and Y are stored in the Canvas attached properties, so they only position the pane
            // when its parent lays children out by Canvas.Left and Canvas.Top.
            get { return (double)GetValue(Canvas.LeftProperty); }
            set { SetValue(Canvas.LeftProperty, value); }
        }

        /// <summary>
        /// Gets or sets the Y-coordinate of this pane relative to the View. This is a dependency property.
        /// </summary>
        public double Y
        {
            get { return (double)GetValue(Canvas.TopProperty); }
            set { SetValue(Canvas.TopProperty, value); }
        }

        /// <summary>
        /// Gets or sets the column index of the first visible unfrozen column relative to this pane.
        /// </summary>
        public int PaneColumn { get; set; }

        /// <summary>
        /// Gets or sets the row index of the first visible unfrozen row relative to this pane.
        /// </summary>
        public int PaneRow { get; set; }

        /// <summary>
        /// By default the split point is just the mouse coordinate on the split axis; derived panes
        /// can snap it, for example to a cell border.
        /// </summary>
        internal virtual double RefineSplitingPoint(bool isHorizontal, Point position)
        {
            if (!isHorizontal)
            {
                return position.Y;
            }
            
            return position.X;
        }

        protected internal abstract bool Scroll(bool isHorizontal, ref int newViewIndex, ref double offset, ScrollMode scrollMode = ScrollMode.TopLeft);

        /// <summary>
        /// Gets the pane type.
        /// </summary>
        protected internal PaneType PaneType { get; }

        internal abstract bool StartEditing(object parameter);

        internal abstract StopEditingResult StopEditing(bool cancel, bool changeSelections, bool arrayFormula);

        internal abstract void Refresh();

        protected internal BelnoRex Spread { get; }

        internal abstract bool IsGrayArea(MouseEventArgs e);

        /// <summary>
        /// Adds the specified adorner for this pane.
        /// <param name="adorner">An adorner.</param>
        /// </summary>
        public void AddAdorner(Adorner adorner)
        {
            // GetAdornerLayer returns null when no ancestor provides an adorner layer, in which
            // case this throws before the adorner is tracked.
            AdornerLayer layer = AdornerLayer.GetAdornerLayer(this);
            layer.Add(adorner);

            _adorners.Add(adorner);
        }

        /// <summary>
        /// Removes the specified adorner from this pane.
        /// <param name="adorner">An adorner.</param>
        /// </summary>
        public void RemoveAdorner(Adorner adorner)
        {
            AdornerLayer layer = AdornerLayer.GetAdornerLayer(this);
            layer.Remove(adorner);

            // The adorner is removed from the layer before it leaves the list; List.Remove ignores
            // an adorner that was never added.
            _adorners.Remove(adorner);
        }

        /// <summary>
        /// Clear all previously added adorners from this pane.
        /// </summary>
        public void ClearAdorners()
        {
            var list = this._adorners;
            int count = list.Count;
            if (count != 0)
            {
                // The layer is fetched only when there is something to remove, and it is the
                // current layer, so adorners added under a different layer are not removed from
                // that one.
                AdornerLayer layer = AdornerLayer.GetAdornerLayer(this);
                for (int index = 0; index < count; ++index)
                {
                    layer.Remove(list[index]);
                }

                list.Clear();
            }
        }

        /// <summary>
        /// Recalculates the heights of the rows in this pane (if needed) after all other elements arrange.
        /// </summary>        
        internal abstract void OnAfterArranged();

        internal abstract double CalculatePaneHeight(double worksheetHeight);

        internal abstract double CalculatePaneWidth(double worksheetWidth);

        internal virtual void HideToolTip()
        {
        }

        internal abstract void RefreshVolatileCells();

        protected internal abstract bool IsPreventCancellingAction();

        internal virtual void ReShowTooltip()
        {
        }

        internal abstract void ProcessPreviewKeyDown(KeyEventArgs e);

        internal abstract void ProcessPreviewKeyUp(KeyEventArgs e);

        internal abstract bool InsideEditingArea(MouseEventArgs mouseEvent);
    }
}
