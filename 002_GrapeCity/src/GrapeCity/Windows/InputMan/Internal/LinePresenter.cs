/*
 * Draws straight lines on a Canvas from a reusable pool and clips them to a bounds rectangle that
 * can have rectangular holes cut out of it. A caller runs one pass as BeginRefresh, then
 * SetBounds, AddLine and AddClipOutRegion in any mix, then EndRefresh. BeginRefresh must come
 * first, because it creates the clip-out group that AddClipOutRegion and EndRefresh use. AddLine
 * takes the next pooled LineElement, and LinePool grows on demand. EndRefresh shows the used
 * lines, collapses the rest and builds the Clip. LineElement wraps a WPF Line and passes a value
 * on only when it differs from the cached one.
 */
using System;
using System.Collections.Generic;
using System.Linq;

using System.Windows.Controls;
using System.Windows.Shapes;
using System.Windows.Media;
using System.Windows;
using GrapeCity.Wpf.SpreadSheet.CellType.Editors;

namespace GrapeCity.Windows.InputMan.Internal
{
	internal class LinePresenter : Canvas
	{
		/// <summary>
		/// Every element in the pool is a child of this canvas; the pool never shrinks, and lines
		/// left over from a pass are collapsed instead of removed.
		/// </summary>
		private LinePool _lines;

		/// <summary>
		/// Count of pooled lines claimed since BeginRefresh, which is also the index of the line
		/// the next AddLine call takes.
		/// </summary>
		private int _usedLines = 0;
		private bool _isRefreshing = false;

		/// <summary>
		/// Null until the first BeginRefresh; replaced with an empty group on each pass so holes
		/// from the previous pass are dropped.
		/// </summary>
		private GeometryGroup _clipOutRegions;

		private Rect _bounds;

		public LinePresenter()
		{
			this._lines = new LinePool(this);
		}

		public void BeginRefresh()
		{
			_isRefreshing = true;
			_usedLines = 0;
			_clipOutRegions = new GeometryGroup();
		}

		public void EndRefresh()
		{
			// Lines at index _usedLines or beyond stay in Children but are collapsed, so they do
			// not render and can be reused on the next pass.
			for (int i = 0; i < _lines.Count; i++)
			{
				if (i < _usedLines)
					_lines[i].Visibility = Visibility.Visible;
				else
					_lines[i].Visibility = Visibility.Collapsed;
			}

			var rectGeometry = new RectangleGeometry() { Rect = _bounds };

			if (_clipOutRegions.Children.Count > 0)
			{
				GeometryGroup gg = new GeometryGroup();
				// With EvenOdd, a point inside the bounds and also inside a hole is covered twice
				// and so drops out of the clip, leaving the holes empty.
				gg.FillRule = FillRule.EvenOdd;
				gg.Children.Add(rectGeometry);
				gg.Children.Add(_clipOutRegions);
				this.Clip = gg;
			}
			else
			{
				// Without holes the clip is just the bounds; a default Rect here clips everything
				// away.
				this.Clip = rectGeometry;
			}

			_isRefreshing = false;
		}

		public void SetBounds(Rect bounds)
		{
			this._bounds = bounds;
		}

		public void AddLine(double x, double y, double length, Orientation orientation, Brush brush, LineStyle style)
		{
			// Half the stroke thickness that LineElement.Style sets (2 for Thick, 1 otherwise), so
			// the stroke edge sits on the rounded coordinate; e.g. Single at y=10.4 rounds to 10
			// and is drawn centred at 10.5, filling exactly 10 to 11.
			double halfStrokeThickness = (style == LineStyle.Thick) ? 1 : 0.5;
			x = Math.Round(x);
			y = Math.Round(y);
			// The post-increment claims a slot; the pool indexer creates any lines still missing
			// up to that index.
			var line = this._lines[this._usedLines++];
			if (orientation == Orientation.Horizontal)
			{
				line.X1 = x;
				line.Y1 = y + halfStrokeThickness;
				line.X2 = x + length;
				line.Y2 = y + halfStrokeThickness;
			}
			else
			{
				line.X1 = x + halfStrokeThickness;
				line.Y1 = y;
				line.X2 = x + halfStrokeThickness;
				line.Y2 = y + length;
			}
			line.Stroke = brush;
			line.Style = style;
		}

		public void AddClipOutRegion(Rect region)
		{
			var geometry = new RectangleGeometry();
			geometry.Rect = region;

			this._clipOutRegions.Children.Add(geometry);
		}
	}
}

/// <summary>
/// Lazy store of LineElements; each new element's Line is added to the owner canvas at creation, so
/// it is laid out and rendered by that canvas.
/// </summary>
internal class LinePool
{
	private GrapeCity.Windows.InputMan.Internal.LinePresenter _owner;

	private List<LineElement> _lines = new List<LineElement>();

	public LinePool(GrapeCity.Windows.InputMan.Internal.LinePresenter owner)
	{
		this._owner = owner;
	}

	public int Count
	{
		get { return _lines.Count; }
	}

	public LineElement this[int index]
	{
		get
		{
			// Creates every missing element up to the index; e.g. with Count 2, index 4 creates
			// three lines.
			while (index >= _lines.Count)
			{
				CreateLine();
			}
			return _lines[index];
		}
	}

	private void CreateLine()
	{
		var line = new LineElement();
		_lines.Add(line);
		this._owner.Children.Add(line.LineShape);
	}
}


/// <summary>
/// Caches each value it last set, so reassigning an unchanged value during a refresh does not touch
/// the Line's dependency properties.
/// </summary>
internal class LineElement
{
	private Line _baseLine = new Line();
	/// <summary>
	/// ThreadStatic gives each thread its own cache, and the null checks in the getters build each
	/// pattern once per thread.
	/// </summary>
	[ThreadStatic]
	static private DoubleCollection _dottedDash, _dashedDash, _dashDotDash, _dashDotDotDash, _hairDash;

	public Line LineShape
	{
		get { return _baseLine; }
	}

	/// <summary>
	/// Starts at the enum default Visible, which matches a new Line, so an initial Visible
	/// assignment is skipped.
	/// </summary>
	private Visibility _visibility;
	public Visibility Visibility
	{
		set
		{
			if (value != _visibility)
			{
				_visibility = value;
				_baseLine.Visibility = value;
			}
		}
		get { return _visibility; }
	}

	private double _x1;
	public double X1
	{
		set
		{
			if (value != _x1)
			{
				_x1 = value;
				_baseLine.X1 = value;
			}
		}
		get { return _x1; }
	}

	private double _x2;
	public double X2
	{
		set
		{
			if (value != _x2)
			{
				_x2 = value;
				_baseLine.X2 = value;
			}
		}
		get { return _x2; }
	}

	private double _y1;
	public double Y1
	{
		set
		{
			if (value != _y1)
			{
				_y1 = value;
				_baseLine.Y1 = value;
			}

		}
		get { return _y1; }
	}

	private double _y2;
	public double Y2
	{
		set
		{
			if (value != _y2)
			{
				_y2 = value;
				_baseLine.Y2 = value;
			}
		}
		get { return _y2; }
	}

	private Brush _stroke;
	public Brush Stroke
	{
		set
		{
			if (value != _stroke)
			{
				_stroke = value;
				_baseLine.Stroke = value;
			}

		}
		get { return _stroke; }
	}

	/// <summary>
	/// The thickness is set only through Style; until then the Line keeps its own default.
	/// </summary>
	private double _strokeThickness;
	private double StrokeThickness
	{
		set
		{
			if (value != _strokeThickness)
			{
				_strokeThickness = value;
				_baseLine.StrokeThickness = value;
			}

		}
		get { return _strokeThickness; }
	}

	/// <summary>
	/// Starting at Single means a first Single assignment is skipped, leaving the Line's default
	/// thickness and solid stroke in place.
	/// </summary>
	private LineStyle _lineStyle = LineStyle.Single;
	public LineStyle Style
	{
		set
		{
			if (value != _lineStyle)
			{
				_lineStyle = value;
				// Keeps the thickness in step with the half-thickness offset AddLine applies.
				StrokeThickness = (_lineStyle == LineStyle.Thick) ? 2 : 1;
				// Styles without a pattern get null, which leaves the stroke solid.
				_baseLine.StrokeDashArray = GetDashArray(_lineStyle);
			}
		}
		get { return _lineStyle; }
	}

	/// <summary>
	/// WPF measures StrokeDashArray entries in multiples of the stroke thickness, so 1,1 gives one
	/// unit on and one unit off.
	/// </summary>
	private static DoubleCollection DottedDash
	{
		get
		{
			if (_dottedDash == null)
			{
				var result = new DoubleCollection();
				result.Add(1);
				result.Add(1);
				_dottedDash = result;
			}
			return _dottedDash;
		}
	}

	private static DoubleCollection DashedDash
	{
		get
		{
			if (_dashedDash == null)
			{
				var result = new DoubleCollection();
				result.Add(3);
				result.Add(1);
				_dashedDash = result;
			}
			return _dashedDash;
		}
	}

	private static DoubleCollection DashDotDash
	{
		get
		{
			if (_dashDotDash == null)
			{
				var result = new DoubleCollection();
				result.Add(3);
				result.Add(1);
				result.Add(1);
				result.Add(1);
				_dashDotDash = result;
			}
			return _dashDotDash;
		}
	}

	private static DoubleCollection DashDotDotDash
	{
		get
		{
			if (_dashDotDotDash == null)
			{
				var result = new DoubleCollection();
				result.Add(3);
				result.Add(1);
				result.Add(1);
				result.Add(1);
				result.Add(1);
				result.Add(1);
				_dashDotDotDash = result;
			}
			return _dashDotDotDash;
		}
	}

	private static DoubleCollection HairDash
	{
		get
		{
			if (_hairDash == null)
			{
				var result = new DoubleCollection();
				result.Add(2);
				result.Add(2);
				_hairDash = result;
			}
			return _hairDash;
		}
	}

	/// <summary>
	/// Returns a fresh copy each call so every Line owns its own collection and never shares the
	/// cached one; returns null for any style not listed.
	/// </summary>
	static private DoubleCollection GetDashArray(LineStyle style)
	{
		DoubleCollection dashArray = null;
		switch (style)
		{
			case LineStyle.DashDot:
				dashArray = DashDotDash;
				break;
			case LineStyle.DashDotDot:
				dashArray = DashDotDotDash;
				break;
			case LineStyle.Dashed:
				dashArray = DashedDash;
				break;
			case LineStyle.Dotted:
				dashArray = DottedDash;
				break;
			case LineStyle.Hair:
				dashArray = HairDash;
				break;
		}

		DoubleCollection result = null;
		if (dashArray != null)
		{
			result = new DoubleCollection();
			foreach (var d in dashArray)
				result.Add(d);
		}
		return result;
	}
}
