/*
 * Lays out 142 cells on a Canvas as a hexagonal comb of 127 hue and tint cells plus 15 grey cells,
 * and keeps a single selected cell in step with a two-way `SelectedColor`. The cells are created
 * once in the constructor and repositioned and recolored on each render size change. Selected and
 * unselected events from the children are caught by class handlers and routed through a private
 * selection manager. The manager uses a nesting counter to tell its own echoed events from new
 * ones. Setting `SelectedColor` selects the first cell with exactly that color or clears the
 * selection, and then raises the bubbling `SelectedColorChanged` event.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Media;
using Selector = System.Windows.Controls.Primitives.Selector;

namespace DevComponents.WpfEditors
{
    /// <summary>
    /// Provides a color comb for selecting colors.
    /// </summary>
    [DesignTimeVisible(false)]
    public class ColorComb : Canvas
    {
        #region SelectedColor Dependency Property

        /// <summary>
        /// Registered in the static constructor, null by default and two-way by default.
        /// </summary>
        public static readonly DependencyProperty SelectedColorProperty;

        private static void OnSelectedColorChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            ColorComb cp = d as ColorComb;
            if (cp != null)
            {
                cp.OnSelectedColorChanged((Color?) e.OldValue, (Color?) e.NewValue);
            }
        }

        /// <summary>
        /// Called when the SelectedColor property value has changed.
        /// </summary>
        /// <param name="oldValue">Old value.</param>
        /// <param name="newValue">New value.</param>
        protected virtual void OnSelectedColorChanged(Color? oldValue, Color? newValue)
        {
            // The search stops at the first cell whose ARGB equals the new color; any color
            // without an exact match, or null, clears the selection.
            bool selectedCell = false;
        
            if (newValue.HasValue)
            {
                foreach (UIElement uiElement in Children)
                {
                    CombCell cell = uiElement as CombCell;
                    if (cell != null)
                    {
                        if (cell.Color.Equals(newValue))
                        {
                            cell.IsSelected = true;
                            selectedCell = true;
                            break;
                        }
                    }
                }
            }

            // Invalidate the selection
            if (!selectedCell)
                Selection.ClearSelection();

            OnSelectedColorChanged();
        }

        /// <summary>
        /// Gets or sets the SelectedColor property.
        /// </summary>
        [Category("Appearance")]
        public Color? SelectedColor
        {
            get { return (Color?) GetValue(SelectedColorProperty); }
            set { SetValue(SelectedColorProperty, value); }
        }
        #endregion

        #region Events

        /// <summary>
        /// SelectedColorChanged event
        /// </summary>
        public static readonly RoutedEvent SelectedColorChangedEvent;

        /// <summary>
        /// SelectedColorChanged event
        /// </summary>
        public event RoutedEventHandler SelectedColorChanged
        {
            add { AddHandler(SelectedColorChangedEvent, value); }
            remove { RemoveHandler(SelectedColorChangedEvent, value); }
        }

        /// <summary>
        /// Raises SelectedColorChanged event
        /// </summary>
        protected virtual void OnSelectedColorChanged()
        {
            RoutedEventArgs e = new RoutedEventArgs(SelectedColorChangedEvent);
            RaiseEvent(e);
        }

        /// <summary>
        /// Vertical step between the two grey rows, the same factor the row offsets below use.
        /// </summary>
        private const float RowOffsetFactor = 0.68f;

        /// <summary>
        /// Per-side X and Y steps, as fractions of a cell size, for walking around one hexagonal
        /// ring; entry i is used for side i.
        /// </summary>
        private float[] _pointOffsetsX = new float[] {-0.5f, -1, -0.5f, 0.5f, 1, 0.5f};
        private float[] _pointOffsetsY = new float[] {.68f, 0, -.68f, -.68f, 0, .68f};
        /// <summary>
        /// Center plus six rings; the comb spans 2*7-1 = 13 cells across, which `CalculateCellSize`
        /// divides by.
        /// </summary>
        private int _combRowCellCount = 7;

#endregion

        /// <summary>
        /// 142 = 1 center + 6*(1+2+...+6) = 126 ring cells + 15 greys, exactly the indices
        /// `OnHalfBoundsChanged` fills.
        /// </summary>
        public ColorComb()
        {
            for(int i = 0; i < 142; i++)
            {
                Children.Add(new CombCell());
            }
        }

        /// <summary>
        /// The class handlers see `Selector` selected and unselected events bubbling from any child
        /// before instance handlers do.
        /// </summary>
        static ColorComb()
        {
            SelectedColorProperty = DependencyProperty.Register(
                "SelectedColor",
                typeof (Color?),
                typeof (ColorComb),
                new FrameworkPropertyMetadata(null,
                    FrameworkPropertyMetadataOptions.BindsTwoWayByDefault,
                    OnSelectedColorChanged));

            SelectedColorChangedEvent = EventManager.RegisterRoutedEvent(
                "SelectedColorChanged",
                RoutingStrategy.Bubble,
                typeof (RoutedEventHandler),
                typeof (ColorComb));

            EventManager.RegisterClassHandler(typeof (ColorComb), Selector.SelectedEvent, new RoutedEventHandler(OnSelected));
            EventManager.RegisterClassHandler(typeof (ColorComb), Selector.UnselectedEvent, new RoutedEventHandler(OnUnselected));
        }

        /// <summary>
        /// Explicit Width or Height wins, and a single one makes the comb square; otherwise the
        /// size depends on which constraint is infinite.
        /// </summary>
        protected override Size MeasureOverride(Size constraint)
        {
            // Layout child items before using their values
            base.MeasureOverride(constraint);

            // Has predefined value?
            if (!double.IsNaN(Width))
            {
                if (!double.IsNaN(Height))
                {
                    return new Size(Width, Height);
                }
                return new Size(Width, Width);
            }

            if (!double.IsNaN(Height))
            {
                return new Size(Height, Height);
            }

            // Fill all available size?
            if (constraint.Width == double.PositiveInfinity &&
                constraint.Height == double.PositiveInfinity)
            {
                // Default when nothing limits the size.
                return new Size(164, 164);
            }

            // One of the constraint value available
            if (double.IsPositiveInfinity(constraint.Width))
            {
                // Height-bound: cell size is Height/13, and the width is 7 cells, e.g. 130 high
                // gives 10 and a 70-wide comb.
                double size = CalculateCellSize(constraint.Height);
                return new Size(_combRowCellCount*size, constraint.Height);
            }
            if (double.IsPositiveInfinity(constraint.Height))
            {
                // Width-bound: cell size is Width/13, and the height is 14 cells.
                double halfSizeOfHeight = (CalculateCellSize(constraint.Width))*2; // one column = 2 cells size
                return new Size(constraint.Width, halfSizeOfHeight*_combRowCellCount);
            }

            // Both bounded: the largest square that fits.
            return new Size(Math.Min(constraint.Width, constraint.Height), Math.Min(constraint.Width, constraint.Height));
        }

        protected override Size ArrangeOverride(Size arrangeSize)
        {
            return base.ArrangeOverride(arrangeSize);
        }

        /// <summary>
        /// Every size change relays out all cells; it does not change which cell is selected.
        /// </summary>
        protected override void OnRenderSizeChanged(SizeChangedInfo sizeInfo)
        {
            OnHalfBoundsChanged(new Rect(RenderSize));
            base.OnRenderSizeChanged(sizeInfo);
        }

        /// <summary>
        /// Divides by 13, the cells across the comb, with a floor of 1: 158 gives about 12.15.
        /// </summary>
        private double CalculateCellSize(double size)
        {
            double result = size/((_combRowCellCount*2) - 1);

            return Math.Max(1, result);
        }

        /// <summary>
        /// Cast access that relies on every child being a `CombCell`.
        /// </summary>
        private CombCell this[int index]
        {
            get { return (CombCell) Children[index]; }
        }

        private static void AllocateCell(CombCell cell, Color color, double size, double left, double top)
        {
            cell.Color = color;
            cell.Width = size;
            cell.Height = size;

            Canvas.SetTop(cell, top);
            Canvas.SetLeft(cell, left);
        }

        /// <summary>
        /// Fills indices 0 to 141 in order: center, ring 1 to ring 6, then greys.
        /// </summary>
        private void OnHalfBoundsChanged(Rect availableRect)
        {
            Rect pathRect = availableRect;

            // Cut a reasonable boarder
            pathRect.Inflate(-3.0, -3.0);

            // Select the smallest rectangle
            if (pathRect.Height < pathRect.Width)
            {
                // Shrinks the longer side equally on both ends so the comb fits a centered square.
                pathRect.Inflate(-(pathRect.Width - pathRect.Height)/2.0, 0);
            }
            else
            {
                pathRect.Inflate(0, -(pathRect.Height - pathRect.Width)/2.0);
            }

            // Minimun size is 1x1 pixel
            double size = CalculateCellSize(Math.Min(pathRect.Height, pathRect.Width));
            double left = pathRect.Left + pathRect.Width/2.0 - size/2;
            // Vertical center of the comb, e.g. size 12.15 gives 7*8.1 = 56.7.
            double top = _combRowCellCount*(size/1.5f);

            CombCell cell = this[0];

            // Center - White color
            AllocateCell(cell, Colors.White, size, left, top);

            // For each corner
            int index = 1;

            // Ring k starts k cells to the right of the center and has six sides of k cells, 6k in
            // all.
            for (int corner = 1; corner < _combRowCellCount; corner++)
            {
                double currentLeft = left + size*corner;
                double currentTop = top;

                for (int lineIndex = 0; lineIndex < _combRowCellCount - 1; lineIndex++)
                {
                    // Calculate offsets
                    double offsetLeft = size*_pointOffsetsX[lineIndex];
                    double offsetTop = size*_pointOffsetsY[lineIndex];

                    // Each cell's hue is its angle from the center in degrees. The tint, used as
                    // luminance, is 0.936*(7-k)/7 + 0.12, about 0.92 on ring 1 and 0.25 on ring 6,
                    // so outer rings are darker.
                    for (int cellNr = 0; cellNr < corner; cellNr++)
                    {
                        // Get the hue from the angle
                        float refValue = GetReferenceOfAngle(currentLeft - left, currentTop - top);

                        // Calculate the contrast value
                        double contrast = 0.936*(_combRowCellCount - corner)/
                                          _combRowCellCount + 0.12;


                        cell = this[index];
                        // Allocate cell
                        AllocateCell(
                            cell,
                            MidTintColorToColor(refValue, contrast, 1.0),
                            size,
                            currentLeft,
                            currentTop);

                        index++;

                        // Move to next location
                        currentLeft += offsetLeft;
                        currentTop += offsetTop;
                    }
                }
            }

            // Grey Gradient
            int step = 15;
            // Greys run 240, 225, ..., down to 30 in steps of 15.
            int greyColorValue = (255 - step);
            left = pathRect.X + size*2.5f;
            top = _combRowCellCount*(size*1.5f);

            // Eight greys in the first row, starting 2.5 cells in; after the eighth, seven more in
            // a second row shifted half a cell right and 0.68 of a cell down.
            for (int gray = 0; gray < 15; gray++)
            {
                Color color = Color.FromArgb(255, (byte) greyColorValue, (byte) greyColorValue, (byte) greyColorValue);
                cell = this[index];

                // Allocate cell
                AllocateCell(cell, color, size, left, top);

                left += size;

                index++;

                if (gray == 7)
                {
                    left = pathRect.X + size*3.0f;
                    top += size*RowOffsetFactor;
                }

                greyColorValue -= step;
            }
        }

        /// <summary>
        /// Converts hue, luminance and saturation to RGB. Hue 0 with luminance 0.92 gives M2 1 and
        /// M1 0.84, hence (255, 215, 215).
        /// </summary>
        private Color MidTintColorToColor(double hue, double luminance, double saturation)
        {
            double r, g, b;

            // The callers here always pass saturation 1.0, so this grey branch is not reached from
            // this class.
            if (saturation == 0)
            {
                int minmax = (int) (luminance*255.0);

                r = minmax;
                g = minmax;
                b = minmax;
            }
            else
            {
                float M1, M2;

                // With saturation 1, M2 is 2L up to 0.5 and 1 above it.
                if (luminance <= .5)
                {
                    M2 = (float) (luminance + luminance*saturation);
                }
                else
                {
                    M2 = (float) (luminance + saturation - luminance*saturation);
                }

                M1 = (float) (2.0*luminance - M2);

                r = GetColorComponent(M1, M2, (float) (hue + 120.0));
                g = GetColorComponent(M1, M2, (float) (hue));
                b = GetColorComponent(M1, M2, (float) (hue - 120.0));
            }

            return Color.FromArgb(255, (byte) r, (byte) g, (byte) b);
        }

        /// <summary>
        /// Atan2 gives (-180, 180] degrees; Y grows downward, so angles run clockwise on screen.
        /// </summary>
        private float GetReferenceOfAngle(double x, double y)
        {
            double angle = Math.Atan2(y, x);
            return (float) (angle*180.0/Math.PI);
        }

        /// <summary>
        /// One 360 correction suffices: with hue in (-180, 180], the +120 and -120 offsets stay
        /// within (-300, 300]. Hues from 240 up keep M1.
        /// </summary>
        private int GetColorComponent(float nm1, float nm2, float hue)
        {
            if (hue > 360.0f)
            {
                hue = hue - 360.0f;
            }
            else if (hue < 0.0f)
            {
                hue = hue + 360.0f;
            }

            if (hue < 60.0f)
            {
                nm1 = (float) (nm1 + (nm2 - nm1)*hue/60.0f);
            }
            else if (hue < 180.0f)
            {
                nm1 = nm2;
            }
            else if (hue < 240.0f)
            {
                nm1 = (float) (nm1 + (nm2 - nm1)*(240.0f - hue)/60.0f);
            }

            return (int) (nm1*255.0f);
        }

#region Selection

        /// <summary>
        /// Both class handlers forward to the instance with the event's original source and
        /// direction.
        /// </summary>
        private static void OnSelected(object sender, RoutedEventArgs e)
        {
            ColorComb colorComb = (ColorComb) sender;
            colorComb.HandleSelectionChange(e.OriginalSource as FrameworkElement, true, e);
        }

        private static void OnUnselected(object sender, RoutedEventArgs e)
        {
            ColorComb colorComb = (ColorComb) sender;
            colorComb.HandleSelectionChange(e.OriginalSource as FrameworkElement, false, e);
        }

        /// <summary>
        /// Outside a manager operation, the event goes through `Select` or `Deselect`. Events
        /// echoed while the manager sets `IsSelected` arrive with `IsSelecting` true and are left
        /// alone. Both paths mark the event handled, so it stops bubbling here.
        /// </summary>
        internal void HandleSelectionChange(FrameworkElement selectedElement, bool isSelected, RoutedEventArgs routedEventArgs)
        {
            // Should we respond to the selection event?
            if (!Selection.IsSelecting && selectedElement != null)
            {
                // Selection is up to us -- find out whether item is being selected or unselected.
                if (isSelected)
                {
                    Selection.Select(selectedElement);
                }
                else
                {
                    Selection.Deselect(selectedElement);
                }

                // Mark the event as handled. Don't want any one else messing
                // with our Multiple-selection, availability...
                routedEventArgs.Handled = true;
            }
            else
            {
                // Don't interfere with the selection...but stop the bubbling.
                routedEventArgs.Handled = true;
            }

            // Runs for selection events, including echoed ones, and takes the color of
            // the event's source.
            if (isSelected)
                OnSelectionChanged(selectedElement, isSelected);
        }

        /// <summary>
        /// Takes the color of the source cell, or null when the source is not a `CombCell`.
        /// </summary>
        protected virtual void OnSelectionChanged(FrameworkElement selectedElement, bool isSelected)
        {
            CombCell cell = selectedElement as CombCell;
            SelectedColor = cell != null
                ? cell.Color
                : (Color?) null;
        }

        /// <summary>
        /// Tracks selected elements and the `IsSelected` values it sets. Each public change runs
        /// between `BeginSelection` and `EndSelection`, so nested calls count up.
        /// </summary>
        private class SelectionManager
        {
            /// <summary>
            /// True while any manager operation is running, including nested ones such as
            /// `ClearSelection` inside `Select`.
            /// </summary>
            public bool IsSelecting
            {
                get { return _recordSelection > 0; }
            }

            public bool SingleSelectionMode
            {
                get { return _allowsMultiple; }
                set { _allowsMultiple = value; }
            }

            public void Deselect(FrameworkElement element)
            {
                BeginSelection();
                try
                {
                    bool currentlySelected = (bool) element.GetValue(Selector.IsSelectedProperty);
                    if (currentlySelected)
                    {
                        element.SetValue(Selector.IsSelectedProperty, false);
                    }

                    if (_elements.Contains(element))
                    {
                        _elements.Remove(element);
                    }
                }
                finally
                {
                    EndSelection();
                }
            }

            public void Select(FrameworkElement element)
            {
                BeginSelection();
                try
                {
                    // `_allowsMultiple` stays false unless set, so each `Select` clears the
                    // previous selection first.
                    if (!_allowsMultiple)
                    {
                        ClearSelection();
                    }

                    bool currentlySelected = (bool) element.GetValue(Selector.IsSelectedProperty);
                    if (!currentlySelected)
                    {
                        element.SetValue(Selector.IsSelectedProperty, true);
                    }

                    if (!_elements.Contains(element))
                    {
                        _elements.Add(element);
                    }
                }
                finally
                {
                    EndSelection();
                }
            }

            /// <summary>
            /// Resets `IsSelected` on every tracked element, then forgets them all.
            /// </summary>
            public void ClearSelection()
            {
                BeginSelection();
                try
                {
                    foreach (FrameworkElement element in _elements)
                    {
                        element.SetValue(Selector.IsSelectedProperty, false);
                    }

                    _elements.Clear();
                }
                finally
                {
                    EndSelection();
                }
            }

            private void BeginSelection()
            {
                _recordSelection++;
            }

            /// <summary>
            /// Throws when calls are unbalanced, leaving the counter negative.
            /// </summary>
            private void EndSelection()
            {
                _recordSelection--;
                if (_recordSelection < 0)
                {
                    throw new InvalidOperationException("EndSelection called without corresponding BeginSelection");
                }
            }

            /// <summary>
            /// Returns a snapshot, so later selection changes do not alter it.
            /// </summary>
            public FrameworkElement[] ToArray()
            {
                FrameworkElement[] elements = new FrameworkElement[_elements.Count];
                _elements.CopyTo(elements);
                return elements;
            }

            private int _recordSelection;
            private bool _allowsMultiple;
            private List<FrameworkElement> _elements = new List<FrameworkElement>();
        }

        private SelectionManager Selection
        {
            get { return _selection; }
        }

#endregion

        private SelectionManager _selection = new SelectionManager();
    }
}
