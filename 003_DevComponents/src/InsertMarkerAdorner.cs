/*
 * Adorner that draws a small arrow on a SuperTabItem, at its start or its end as IsFlipped
 * chooses. ArrangeOverride rebuilds the arrow geometry from the arranged size and the tab's strip
 * placement. OnRender fills the arrow with MarkerBrush, which comes from the SuperTabItem
 * InsertMarker resource.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Media;
using DevComponents.WpfEditors;

/// <summary>
/// Renders insert marker next to the adorned element.
/// </summary>
internal class InsertMarkerAdorner:Adorner
{
	private PathGeometry _MarkerGeometry;
	private bool _Start;
	/// <summary>
	/// Identifies the MarkerBrush dependency property
	/// </summary>
	public static readonly DependencyProperty MarkerBrushProperty =
		DependencyProperty.Register("MarkerBrush", typeof(Brush), typeof(InsertMarkerAdorner),
			new FrameworkPropertyMetadata((Brush)null, FrameworkPropertyMetadataOptions.AffectsRender));

	/// <summary>
	/// Gets or sets the Brush used to paint insert marker.
	/// </summary>
	public Brush MarkerBrush
	{
		get { return (Brush)GetValue(MarkerBrushProperty); }
		set { SetValue(MarkerBrushProperty, value); }
	}

	public InsertMarkerAdorner(SuperTabItem item):base(item)
	{
		_MarkerGeometry=new PathGeometry();
		// The brush is a resource reference, so it updates when that resource changes; if it
		// resolves to null, nothing is drawn.
		SetResourceReference(MarkerBrushProperty, new ComponentResourceKey(typeof(SuperTabItem), "InsertMarker"));
	}

	/// <summary>
	/// Renders insert marker.
	/// </summary>
	/// <param name="drawingContext"></param>
	protected override void OnRender(DrawingContext drawingContext)
	{
		if(_MarkerGeometry!=null && MarkerBrush!=null)
			drawingContext.DrawGeometry(MarkerBrush, null, _MarkerGeometry);
		base.OnRender(drawingContext);
	}

	protected override Size ArrangeOverride(Size finalSize)
	{
		// For Top or Bottom strips the marker is a 10x10 downward arrow placed 3 pixels from the
		// left, or 11 pixels from the right so it ends 1 pixel inside the edge. For example, width
		// 80 gives an offset of 69, so the arrow spans x 69–79 with its tip at 74,10.
		Point offset = _Start ? new Point(3, 0) : new Point(finalSize.Width-11, 0);
		_MarkerGeometry=new PathGeometry();
		var tab = SuperTabItem;
		if(tab.TabStripPlacement==Dock.Top || tab.TabStripPlacement==Dock.Bottom)
		{
			_MarkerGeometry.Figures.Add(new PathFigure(new Point(offset.X + 3, offset.Y + 0),
													   new PathSegment[] {
															new LineSegment(new Point(offset.X + 3, offset.Y + 5), true),
															new LineSegment(new Point(offset.X + 0, offset.Y + 5), true),
															new LineSegment(new Point(offset.X + 5, offset.Y + 10), true),
															new LineSegment(new Point(offset.X + 10, offset.Y + 5), true),
															new LineSegment(new Point(offset.X + 7, offset.Y + 5), true),
															new LineSegment(new Point(offset.X + 7, offset.Y + 0), true)
														}, true));
		}
		else
		{
			// For Left or Right strips the arrow points right and is placed vertically. The start
			// form spans y -3 to 7, partly above the tab. The end form at height 24 spans y 19 to
			// 29, with its tip at 10,24.
			offset = _Start ? new Point(0, -3) : new Point(0, finalSize.Height-5);
			_MarkerGeometry.Figures.Add(new PathFigure(new Point(offset.X + 0, offset.Y + 3),
													   new PathSegment[] {
															new LineSegment(new Point(offset.X + 5, offset.Y + 3), true),
															new LineSegment(new Point(offset.X + 5, offset.Y + 0), true),
															new LineSegment(new Point(offset.X + 10, offset.Y + 5), true),
															new LineSegment(new Point(offset.X + 5, offset.Y + 10), true),
															new LineSegment(new Point(offset.X + 5, offset.Y + 7), true),
															new LineSegment(new Point(offset.X + 0, offset.Y + 7), true)
														}, true));
		}
		return base.ArrangeOverride(finalSize);
	}

	public SuperTabItem SuperTabItem { get { return (SuperTabItem)AdornedElement; } }

	/// <summary>
	/// Gets or sets whether marker is displayed in beginning of adorned element.
	/// </summary>
	public bool IsFlipped
	{
		get { return _Start; }
		set
		{
			// Only a real change invalidates arrange, which rebuilds the geometry on the new side,
			// and the visual, which repaints it.
			if (_Start != value)
			{
				_Start = value;
				InvalidateArrange();
				InvalidateVisual();
			}
		}
	}
}
