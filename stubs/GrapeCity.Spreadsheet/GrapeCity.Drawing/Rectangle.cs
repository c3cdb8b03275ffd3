// Stands in for the spreadsheet engine, which can't be had: only the members the parts use.
namespace GrapeCity.Drawing
{
    /// <summary>An axis-aligned rectangle given by its four edges.</summary>
    public partial struct Rectangle
    {
        public static readonly Rectangle Empty = new Rectangle();

        public Rectangle(double left, double top, double right, double bottom)
        {
            Left = left;
            Top = top;
            Right = right;
            Bottom = bottom;
        }

        public Rectangle(Point location, Size size)
            : this(location.X, location.Y, location.X + size.Width, location.Y + size.Height)
        {
        }

        public double Left { get; set; }

        public double Top { get; set; }

        public double Right { get; set; }

        public double Bottom { get; set; }

        public double X
        {
            get { return Left; }
        }

        public double Y
        {
            get { return Top; }
        }

        public double Width
        {
            get { return Right - Left; }
        }

        public double Height
        {
            get { return Bottom - Top; }
        }

        public bool IsEmpty
        {
            get { return Width <= 0 || Height <= 0; }
        }

        /// <summary>Moving the location keeps the size.</summary>
        public Point Location
        {
            get { return new Point(Left, Top); }
            set
            {
                double width = Width;
                double height = Height;
                Left = value.X;
                Top = value.Y;
                Right = value.X + width;
                Bottom = value.Y + height;
            }
        }

        /// <summary>Setting the size keeps the top-left corner.</summary>
        public Size Size
        {
            get { return new Size(Width, Height); }
        }

        /// <summary>Moves the rectangle by the point's coordinates.</summary>
        public void Offset(Point offset)
        {
            Left += offset.X;
            Right += offset.X;
            Top += offset.Y;
            Bottom += offset.Y;
        }
    }
}
