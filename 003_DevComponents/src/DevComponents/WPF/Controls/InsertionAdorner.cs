using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Shapes;

namespace DevComponents.WPF.Controls
{
    [System.ComponentModel.DesignTimeVisibleAttribute(false)]
    public class InsertionAdorner : DragDropAdorner
    {
        #region Private Variables
        private Grid _container;
        private Rectangle _mainLine;
        private Orientation _orientation;
        private InsertionAdornerMode _mode;
        private PathGeometry _lineCap;
        private InsertionAdornerLineCapPosition _lineCapPosition;
        private Brush _insertionBrush;
        private Brush _highlightBrush;
        private Brush _highlightBorder;
        private UIElement _referenceElement;
        private double _insertionLineWidth;
        private static PathGeometry s_TriangleGeometry;
        #endregion // Private Variables

        #region Constructors

        /// <summary>
        /// Creates an adorner instance
        /// </summary>
        /// <param name="adornedElement">Element to adorn.</param>
        /// <param name="orientation">Orientation of adorner.</param>
        public InsertionAdorner(UIElement adornedElement, Orientation orientation)
            : base(adornedElement)
        {
            // Initialize fields to default
            this.InsertionBrush = Brushes.Black;
            this.HighlightBrush = Brushes.Black;
            this.HighlightBorder = Brushes.Black;
            this.LineCapPosition = InsertionAdornerLineCapPosition.Both;
            this.InsertionLineWidth = 2;
            _orientation = orientation;

            // Build visual branch:
            //   [_containerElement] -> _mainLine, [0-2] LinecapPath
            _container = new Grid();

            // The container's first child must be this line; BuildAdornerCorner clears only the
            // elements after index 0.
            _mainLine = new Rectangle() { SnapsToDevicePixels = true };
            _container.Children.Add(_mainLine);
        }
        #endregion // Constructors

        #region Public Properties
        /// <summary>
        /// Gets or sets the brush used to draw insertion point.
        /// </summary>
        public Brush InsertionBrush
        {
            get { return _insertionBrush; }
            set { _insertionBrush = value; }
        }

        /// <summary>
        /// Gets or sets the brush used to draw highlight effect for InsertInto location.
        /// </summary>
        public Brush HighlightBrush
        {
            get { return _highlightBrush; }
            set { _highlightBrush = value; }
        }

        /// <summary>
        /// Gets or sets the brush used to draw border to highlight effect for InsertInto location.
        /// </summary>
        public Brush HighlightBorder
        {
            get { return _highlightBorder; }
            set { _highlightBorder = value; }
        }

        /// <summary>
        /// Gets or sets reference element.
        /// </summary>
        public UIElement ReferenceElement
        {
            get { return _referenceElement; }
            set { _referenceElement = value; }
        }

        /// <summary>
        /// Gets or sets width of the insertion line.
        /// </summary>
        public double InsertionLineWidth
        {
            get { return _insertionLineWidth; }
            set { _insertionLineWidth = value; }
        }

        /// <summary>
        /// Gets or sets mode of the adorner.
        /// </summary>
        public InsertionAdornerMode Mode
        {
            get { return _mode; }
            set { _mode = value; }
        }

        /// <summary>
        /// Gets or sets shape of the line cap
        /// </summary>
        public PathGeometry LineCap
        {
            get
            {
                // The default cap is created on first read, so a LineCap set to null falls back to
                // the shared triangle.
                if (_lineCap == null)
                    _lineCap = GetDefaultLineCap();

                return _lineCap;
            }
            set { _lineCap = value; }
        }

        /// <summary>
        /// Gets or sets line cap position
        /// </summary>
        public InsertionAdornerLineCapPosition LineCapPosition
        {
            get { return _lineCapPosition; }
            set { _lineCapPosition = value; }
        }
        #endregion // Public properties

        #region Public Methods
        /// <summary>
        /// Sets the drop location.
        /// </summary>
        /// <param name="position">The position.</param>
        public override void SetPosition(Point position)
        {
            // Reset adorner state
            this.ResetState();
            // ResetState must run first because BuildAdornerCorner reads the Mode and margin
            // values it sets.
            this.BuildAdornerCorner();

            // Position it
            base.SetPosition(position);
        }
        #endregion // Public Methods

        #region Protected Properties

        /// <summary>
        /// Returns visual child
        /// </summary>
        protected override UIElement VisualChild
        {
            get { return _container; }
        }
        #endregion

        #region Private Methods

        /// <summary>
        /// Builds the adorner corner.
        /// </summary>
        private void BuildAdornerCorner()
        {
            // 1. Cleanup the layout (remove all elements apart from the first one, which is
            //    the main line)
            if (_container.Children.Count > 1)
                this._container.Children.RemoveAt(1);

            // Runs twice because the main line plus at most two caps means at most two children
            // follow index 0; removing index 1 each time clears both caps and keeps the main line
            // first.
            if (_container.Children.Count > 1)
                this._container.Children.RemoveAt(1);

            // InsertInto shows only the shaded box, so no caps are added and only the main line
            // remains.
            if (Mode != InsertionAdornerMode.InsertInto)
            {
                // 2.0 Add left/top corner
                if (_lineCapPosition == InsertionAdornerLineCapPosition.Both ||
                    _lineCapPosition == InsertionAdornerLineCapPosition.Start)
                {
                    Path path = new Path() { Fill = this.InsertionBrush, Data = this.LineCap, SnapsToDevicePixels = true, Margin = new Thickness(0) };

                    if (_orientation == System.Windows.Controls.Orientation.Vertical)
                    {
                        path.HorizontalAlignment = HorizontalAlignment.Left;
                    }
                    else
                    {
                        path.VerticalAlignment = VerticalAlignment.Top;
                        // The default cap points along +X, so turning it 90 degrees makes it point
                        // down from the top edge onto a vertical line.
                        path.RenderTransform = new RotateTransform(90);
                    }

                    _container.Children.Add(path);
                }
            }

            if (Mode != InsertionAdornerMode.InsertInto)
            {
                // 2.1 Add right/bottom corner
                if (_lineCapPosition == InsertionAdornerLineCapPosition.Both ||
                    _lineCapPosition == InsertionAdornerLineCapPosition.End)
                {
                    Path path = new Path() { Fill = this.InsertionBrush, Data = this.LineCap, SnapsToDevicePixels = true };

                    if (_orientation == System.Windows.Controls.Orientation.Vertical)
                    {
                        path.HorizontalAlignment = HorizontalAlignment.Right;
                        // Rotating 180 degrees about the top centre flips the arrow to point left
                        // at the right end; with the -InsertionLineWidth / 2 top margin the line
                        // is centred on the same top edge.
                        path.RenderTransformOrigin = new Point(.5, 0);
                        path.RenderTransform = new RotateTransform(180);
                    }
                    else
                    {
                        path.VerticalAlignment = VerticalAlignment.Bottom;
                        // The horizontal end cap turns about its own centre, so -90 makes it point
                        // up from the bottom edge.
                        path.RenderTransformOrigin = new Point(.5, .5);
                        path.RenderTransform = new RotateTransform(-90);
                    }
                    _container.Children.Add(path);
                }
            }

            // 3. If there is no item at drop location, adjust insertion line style.
            //    It makes it consistent with centering of the lines when drop location target is an item.
            if (Mode == InsertionAdornerMode.InsertInto)
                _mainLine.Margin = new Thickness(0, _mainLine.Margin.Top, 0, _mainLine.Margin.Bottom);
        }

        /// <summary>
        /// Resets the state of the adorner so its elements could be reused.
        /// </summary>
        private void ResetState()
        {
            _mainLine.VerticalAlignment = VerticalAlignment.Top;
            _mainLine.HorizontalAlignment = HorizontalAlignment.Left;

            if (_orientation == System.Windows.Controls.Orientation.Vertical)
            {
                // A zero Width or Height falls back to the reference element, then to the adorned
                // element, so the line spans the item's full render size. For example, with a 120
                // px wide item, a vertical layout gets a line 120 px wide.
                _mainLine.Width = Width;
                if (_mainLine.Width == 0)
                    _mainLine.Width = (this.ReferenceElement != null) ? this.ReferenceElement.RenderSize.Width : this.AdornedElement.RenderSize.Width;
            }
            else
            {
                _mainLine.Height = Height;
                if (_mainLine.Height == 0)
                    _mainLine.Height = (this.ReferenceElement != null) ? this.ReferenceElement.RenderSize.Height : this.AdornedElement.RenderSize.Height;
            }

            if (Mode == InsertionAdornerMode.InsertAfter || Mode == InsertionAdornerMode.InsertBefore)
            {
                // For insert before/after we just draw an insertion line
                _mainLine.Fill = this.InsertionBrush;
                _mainLine.StrokeThickness = 0;

                _container.Opacity = 1;
                if (_orientation == System.Windows.Controls.Orientation.Vertical)
                {
                    _mainLine.Height = InsertionLineWidth;
                    // A negative margin of half the thickness centres the line on the item edge.
                    // With InsertionLineWidth 2 the offset is -1, so one pixel falls on each side
                    // of the boundary.
                    _mainLine.Margin = new Thickness(_mainLine.Margin.Left, -InsertionLineWidth / 2, _mainLine.Margin.Right, _mainLine.Margin.Bottom);
                }
                else
                {
                    _mainLine.Width = InsertionLineWidth;
                    _mainLine.Margin = new Thickness(-InsertionLineWidth / 2, _mainLine.Margin.Top, _mainLine.Margin.Right, _mainLine.Margin.Bottom);
                }
            }
            else
            {
                // For in point drop we draw highlight brush for the entire area
                _mainLine.Fill = this.HighlightBrush;
                // Only this branch sets Stroke; the before/after branch sets StrokeThickness to 0,
                // so a leftover stroke from here is not drawn.
                _mainLine.Stroke = this.HighlightBorder;
                _mainLine.StrokeThickness = 1;
                // The whole container is made translucent, so the box, border and any children
                // show at 30% over the item below.
                _container.Opacity = 0.3;
                if (_orientation == System.Windows.Controls.Orientation.Vertical)
                {
                    _mainLine.Height = Height;
                    if (_mainLine.Height == 0)
                        _mainLine.Height = (this.ReferenceElement != null) ? this.ReferenceElement.RenderSize.Height : this.AdornedElement.RenderSize.Height;
                }
                else
                {
                    _mainLine.Width = Width;
                    if (_mainLine.Width == 0)
                        _mainLine.Width = (this.ReferenceElement != null) ? this.ReferenceElement.RenderSize.Width : this.AdornedElement.RenderSize.Width;
                }
            }
        }

        /// <summary>
        /// Returns default insertion line cap.
        /// </summary>
        private static PathGeometry GetDefaultLineCap()
        {
            // Built lazily and frozen once; frozen geometry cannot change, so every adorner can
            // share this one instance.
            if (s_TriangleGeometry == null)
            {
                // The triangle runs from its tip at (5,0) to (0,-5) and (0,5), an arrow 5 wide and
                // 10 tall pointing toward +X. Passing false leaves these segments unstroked, so
                // only the fill is drawn.
                LineSegment segment1 = new LineSegment(new Point(0, -5), false);
                segment1.Freeze();

                LineSegment segment2 = new LineSegment(new Point(0, 5), false);
                segment2.Freeze();

                PathFigure figure = new PathFigure() { StartPoint = new Point(5, 0) };

                figure.Segments.Add(segment1);
                figure.Segments.Add(segment2);
                figure.Freeze();

                s_TriangleGeometry = new PathGeometry();
                s_TriangleGeometry.Figures.Add(figure);
                s_TriangleGeometry.Freeze();
            }

            return s_TriangleGeometry;
        }
        #endregion
    }
}
