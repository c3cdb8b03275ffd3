/*
 * Shows a rainbow color map that the user picks a color from with the left mouse button, and
 * exposes the pick as a two-way `SelectedColor`. On each render size change the map is redrawn
 * into a bitmap of the control's size and set on the template's image part. A press or drag stores
 * the pointer position: it is clamped to the control, the marker part is moved there, and the
 * pixel under it is read back as the color. Setting `SelectedColor` raises the bubbling
 * `SelectedColorChanged` event, and setting it to null hides the marker and resets the stored
 * point to the (-1,-1) "no selection" value.
 */
using System;
using System.ComponentModel;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Media.Imaging;

namespace DevComponents.WpfEditors
{
    /// <summary>
    /// Provides a color control that is representing all possible colors in a rainbow selection.
    /// </summary>
    [DesignTimeVisible(false)]
    public class ColorBlender : Control
    {
        #region SelectedColor Dependency Property

        /// <summary>
        /// Null by default and two-way by default, so a binding receives each color picked with the
        /// mouse; every change runs the instance callback through the static handler below.
        /// </summary>
        public static readonly DependencyProperty SelectedColorProperty = DependencyProperty.Register("SelectedColor",
            typeof(Color?),
            typeof(ColorBlender),
            new FrameworkPropertyMetadata(null, FrameworkPropertyMetadataOptions.BindsTwoWayByDefault,
                new PropertyChangedCallback(OnSelectedColorChanged)));

        private static void OnSelectedColorChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            ColorBlender cp = d as ColorBlender;
            if (cp != null)
            {
                cp.OnSelectedColorChanged((Color?)e.OldValue, (Color?)e.NewValue);
            }
        }

        /// <summary>
        /// Called when the SelectedColor property value has changed.
        /// </summary>
        /// <param name="oldValue">Old value.</param>
        /// <param name="newValue">New value.</param>
        protected virtual void OnSelectedColorChanged(Color? oldValue, Color? newValue)
        {
            // Only null moves the marker here: the point resets to (-1,-1), which hides it. A
            // non-null color set from outside leaves the marker and stored point where they were.
            // The event below is raised for every change, whether it came from the mouse or from
            // outside.
            if (!newValue.HasValue)
            {
                _SelectedColor = new Point(-1, -1);
            }
            OnSelectedColorChanged();
        }

        /// <summary>
        /// Gets or sets the SelectedColor property.
        /// </summary>
        [Category("Appearance")]
        public Color? SelectedColor
        {
            get { return (Color?)GetValue(SelectedColorProperty); }
            set { SetValue(SelectedColorProperty, value); }
        }
        #endregion

        #region Events

        /// <summary>
        /// SelectedColorChanged event
        /// </summary>
        public static readonly RoutedEvent SelectedColorChangedEvent =
            EventManager.RegisterRoutedEvent("SelectedColorChanged", RoutingStrategy.Bubble,
                typeof(RoutedEventHandler), typeof(ColorBlender));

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
        #endregion

        /// <summary>
        /// Links the control to its theme style, whose template has to provide `PART_Image` and
        /// `PART_Marker` for the control to work.
        /// </summary>
        static ColorBlender()
        {
            DefaultStyleKeyProperty.OverrideMetadata(typeof (ColorBlender),
                new FrameworkPropertyMetadata(typeof(ColorBlender)));
        }
    
        /// <summary>
        /// A missing or mistyped part leaves its field null, which turns point changes into no-ops
        /// or skips marker moves. The old image's source is detached. The new image gets a bitmap
        /// only at the next render size change.
        /// </summary>
        public override void OnApplyTemplate()
        {
            base.OnApplyTemplate();

            // Clean up the image from memory before allocating a new one
            if (_img != null)
            {
                _img.Source = null;
            }
            
            _img = GetTemplateChild("PART_Image") as Image;
            _marker = GetTemplateChild("PART_Marker") as Border;
        }

        /// <summary>
        /// Positions are in control coordinates, which match bitmap pixels because `UpdateResource`
        /// builds the bitmap at `RenderSize` with one pixel per unit.
        /// </summary>
        protected override void OnMouseLeftButtonDown(MouseButtonEventArgs e)
        {
            Point point = e.GetPosition(this);

            _SelectedColor = point;

            base.OnMouseLeftButtonDown(e);
        }

        /// <summary>
        /// Only drags with the left button down change the selection; points past the edges are
        /// clamped by the setter.
        /// </summary>
        protected override void OnMouseMove(MouseEventArgs e)
        {
            if (e.LeftButton == MouseButtonState.Pressed)
            {
                Point point = e.GetPosition(this);

                _SelectedColor = point;
            }

            base.OnMouseMove(e);
        }

        private Point _SelectedColor
        {
            get { return _selectedColor; }
            // Returns without storing when there is no image, no bitmap yet, or the same point.
            // The stored point is written last, so the reentrant set of (-1,-1) that a null color
            // triggers through the property callback still sees the old point. In that case it
            // hides the marker and then stores (-1,-1) itself.
            set
            {
                // Image or avaiable is null or value unchanged?
                if (_img == null || (_selectedColor == value))
                {
                    return;
                }

                // Get the possible visible area
                Rect visibleArea = new Rect(RenderSize);

                // The m_image could be partial transparent.

                BitmapSource colorMap = _img.Source as BitmapSource;
                if (colorMap == null)
                {
                    return;
                }

                // (-1,-1) is the "no selection" value; it is tested before clamping, so it is
                // never pulled to (0,0).
                bool noValueSelected = (value.X == -1 && value.Y == -1);

                // Clamps into [0, size-1]; with a width of 200, X 199.4 gives Ceiling 200 >= 200
                // and becomes 199, while 198.7 stays and is truncated to pixel 198.
                if (!noValueSelected)
                {
                    // Bounds the point
                    if (Math.Ceiling(value.X) >= Math.Floor(visibleArea.Width))
                    {
                        value.X = visibleArea.Width - 1;
                    }

                    if (Math.Ceiling(value.Y) >= Math.Floor(visibleArea.Height))
                    {
                        value.Y = visibleArea.Height - 1;
                    }

                    if (value.X < 0)
                        value.X = 0;
                    if (value.Y < 0)
                        value.Y = 0;
                }

                // The marker is moved before the color is read, so it follows the pointer even
                // though the color is set after it.
                InvalidateMarker(value);

                Color? colorValue;

                if (noValueSelected)
                {
                    colorValue = null;
                }
                else
                {
                    byte[] pixel = new byte[4];
                    // Pbgra32 has 32 bits per pixel, so a 200-pixel-wide map gives (200*32+7)/8 =
                    // 800 bytes per row.
                    int stride = (colorMap.PixelWidth * colorMap.Format.BitsPerPixel + 7) / 8;

                    colorMap.CopyPixels(new Int32Rect((int) value.X, (int) value.Y, 1, 1), pixel, stride, 0);
                    // Pbgra32 bytes come in B, G, R, A order, hence the reversed indices; the
                    // premultiplied values equal the plain channels where alpha is 255, which is
                    // the alpha of the brushes the map is drawn with.
                    colorValue = Color.FromArgb(pixel[3], pixel[2], pixel[1], pixel[0]);
                }

                // Set the color value to the SelectedColor property.
                SelectedColor = colorValue;

                // Keep the current point
                _selectedColor = value;
            }
        }

        /// <summary>
        /// Places the marker's center on the point; the attached Canvas offsets take effect only
        /// when the marker sits in a Canvas.
        /// </summary>
        private void InvalidateMarker(Point point)
        {
            bool noValueSelected = (point.X == -1 && point.Y == -1);

            if (_marker != null)
            {
                if (noValueSelected)
                {
                    _marker.Visibility = Visibility.Hidden;
                }
                else
                {
                    Canvas.SetLeft(_marker, point.X - (_MarkerSize/2));
                    Canvas.SetTop(_marker, point.Y - (_MarkerSize/2));

                    if (_marker.Visibility != Visibility.Visible)
                    {
                        _marker.Visibility = Visibility.Visible;
                    }
                }
            }
        }

        /// <summary>
        /// Draws the map into a `DrawingVisual` and renders it to a Pbgra32 bitmap of the area's
        /// size, truncated to whole pixels, at the element's DPI.
        /// </summary>
        private void UpdateResource(Rect area)
        {
            // Render the visual object (rectangle for center area) to the render target.
            Point dpiInfo = DpiHelper.GetDotsPerInch(this);

            DrawingVisual drawingVisual = new DrawingVisual();

            // Retrieve the DrawingContext in order to create new drawing content.
            DrawingContext drawingContext = drawingVisual.RenderOpen();

            try
            {
                // Draw the color map on the DrawingContext.
                RenderColorMap(drawingContext, area);
            }
            finally
            {
                // Close the DrawingContext to persist changes to the DrawingVisual.

                drawingContext.Close();
            }

            RenderTargetBitmap bmp = new RenderTargetBitmap((int) area.Width,
                (int) area.Height,
                dpiInfo.X,
                dpiInfo.Y,
                PixelFormats.Pbgra32);

            bmp.Render(drawingVisual);

            _img.Source = bmp;
        }

        private void UpdateResource()
        {
            // Sizes of 1 or less are skipped, which also keeps the six-section map from being
            // drawn into an empty area.
            if (_img == null || base.RenderSize.Width <= 1 || base.RenderSize.Height <= 1)
            {
                return;
            }

            UpdateResource(new Rect(RenderSize));
        }

        /// <summary>
        ///   Overrides OnRenderSizeChanged that allow responding when the size of the control changes.
        /// </summary>
        /// <param name="sizeInfo">Details of old and new size involved in the change.</param>
        protected override void OnRenderSizeChanged(SizeChangedInfo sizeInfo)
        {
            // The map is rebuilt at every size change; the stored point and the marker are not
            // updated, so the current color stays as it was.
            UpdateResource();
            base.OnRenderSizeChanged(sizeInfo);
        }

        /// <summary>
        /// Splits the width into six equal sections, each ramping one channel across the hue wheel:
        /// red to yellow, yellow to green, green to cyan, cyan to blue, blue to magenta, magenta
        /// back to red. Each column then blends vertically toward grey 127.
        /// </summary>
        private void RenderColorMap(DrawingContext dc, Rect rect)
        {
            int sections = 6;
            double width = rect.Width/sections;
            int height = 127;

            double currentX = rect.X;
            for (int loop = 0; loop < sections; loop++)
            {
                double rHeight = 4;
                // Columns are 4 units wide, and a channel moves by `rStep` per column: a 600-wide
                // map gives 100-wide sections, 25 columns and rStep (int)(255/25) = 10. Sections
                // wider than 1020 switch to 255 thinner columns with step 1.
                int rStep = (int) (255/(width/rHeight));
                if (rStep < 1)
                {
                    rHeight = width/255;
                    rStep = 1;
                }

                // Rows are 4 units high, unless the height is above 508, where rows become
                // Height/127 high.
                double rWidth = 4;
                int step = (int) (height/(rect.Height/rWidth));
                if (step < 1)
                {
                    rWidth = rect.Height/height;
                    step = 1;
                }

                double currentLX = currentX;
                double currentLY = rect.Y;

                int R = 0;
                int G = 0;
                int B = 0;
                int valueR = 0;
                int valueG = 0;
                int valueB = 0;
                int dvalueR = 0;
                int dvalueG = 0;
                int dvalueB = 0;

                // Starting corner and rising or falling channel for each of the six sections.
                if (loop == 0)
                {
                    R = 255;
                    G = 0;
                    B = 0;

                    valueG = rStep;
                }
                else if (loop == 1)
                {
                    R = 255;
                    G = 255;
                    B = 0;

                    valueR = -rStep;
                }
                else if (loop == 2)
                {
                    R = 0;
                    G = 255;
                    B = 0;

                    valueB = rStep;
                }
                else if (loop == 3)
                {
                    R = 0;
                    G = 255;
                    B = 255;

                    valueG = -rStep;
                }
                else if (loop == 4)
                {
                    R = 0;
                    G = 0;
                    B = 255;

                    valueR = rStep;
                }
                else if (loop == 5)
                {
                    R = 255;
                    G = 0;
                    B = 255;
                    valueB = -rStep;
                }

                // One column per pass; the starting color advances by the section's step after
                // each column.
                for (double pos = 0; pos < width; pos += rHeight)
                {
                    int currentR = R;
                    int currentG = G;
                    int currentB = B;
                    dvalueR = 127 - R;
                    dvalueG = 127 - G;
                    dvalueB = 127 - B;

                    // Each row's color is computed after drawing with the current row's top, so
                    // the first two rows share the base color. With height 200, the last row draws
                    // at fraction 0.96: for R 255, that is 255 + (int)(-128*0.96) = 133.
                    for (double height1 = rect.Y; height1 < rect.Height; height1 += rWidth)
                    {
                        Color color = Color.FromArgb(255, (byte) currentR, (byte) currentG, (byte) currentB);
                        SolidColorBrush br = new SolidColorBrush(color);
                        Rect newRect = new Rect(currentLX, currentLY, rHeight, rWidth);
                        dc.DrawRectangle(br, null, newRect);

                        currentLY += rWidth;

                        currentR = R + (int) (dvalueR*((float) height1/(float) rect.Height));
                        currentG = G + (int) (dvalueG*((float) height1/(float) rect.Height));
                        currentB = B + (int) (dvalueB*((float) height1/(float) rect.Height));
                    }

                    currentLX += rHeight;
                    currentLY = rect.Y;

                    R += valueR;
                    G += valueG;
                    B += valueB;
                }

                // The next section starts where the last column ended, which can pass `loop*width`
                // when the columns don't divide the section evenly.
                currentX = currentLX;

                if (loop == 5)
                {
                    break;
                }
            }
        }

        /// <summary>
        /// Marker width in units; half of it centers the marker on the point.
        /// </summary>
        private const int _MarkerSize = 10;
        private Image _img;
        private Border _marker;
        /// <summary>
        /// Starts at the "no selection" value, so the first real point is always treated as a
        /// change.
        /// </summary>
        private Point _selectedColor = new Point(-1, -1);
    }
}
