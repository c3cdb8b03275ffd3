/*
 * Draws the grid lines of a GcListBox over its scroll content area, using three LinePresenter
 * layers for vertical, horizontal and highlight strokes. A refresh runs whenever the canvas size
 * changes or any of the four grid-line properties changes. RefreshCore places each layer at the
 * content area's offset and reads the base-line positions from the owner. It then adds lines
 * according to each direction's style. Double lines cut holes in the other layers so the gap
 * between their two strokes stays clear. UpdateZOrder then decides whether the horizontal layer
 * sits above or below the vertical one.
 */
using GrapeCity.Wpf.SpreadSheet.CellType.Editors;
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;

namespace GrapeCity.Windows.InputMan.Internal
{
	internal sealed class ListBoxGridLinePresenter : Canvas
	{
		/// <summary>
		/// A shared empty result so callers can test Length instead of checking for null.
		/// </summary>
		private static double[] EMPTY_DOUBLE_ARRAY = new double[0];

		internal GcListBox OwnerListBox
		{
			get; private set;
		}
		private Rect _bounds;
		/// <summary>
		/// White is the light stroke of the Raised and Inset styles and is drawn on the highlight
		/// layer.
		/// </summary>
		private Brush _highlightLineBrush = new SolidColorBrush(Colors.White);
		private LinePresenter _horizontalLinePresenter = new LinePresenter();
		private LinePresenter _verticalLinePresenter = new LinePresenter();
		private LinePresenter _highlightLinePresenter = new LinePresenter();
		private bool _isRefreshing = false;
		private bool _needRefresh = false;

		public ListBoxGridLinePresenter(GcListBox owner)
		{
			OwnerListBox = owner;
			// Stacking is vertical at ZIndex 1 and highlight at 3, with horizontal at 0 or 2 as
			// chosen by UpdateZOrder.
			this.Children.Add(_verticalLinePresenter);
			this.Children.Add(_horizontalLinePresenter);
			this.Children.Add(_highlightLinePresenter);
			_verticalLinePresenter.SetValue(Panel.ZIndexProperty, 1);
			_highlightLinePresenter.SetValue(Panel.ZIndexProperty, 3);
			this.SizeChanged += (o, e) =>
			{
				this.Refresh();
			};
		}

		#region Coodinate

		public Brush HorizontalGridLineBrush
		{
			get { return (Brush)GetValue(HorizontalGridLineBrushProperty); }
			set { SetValue(HorizontalGridLineBrushProperty, value);}
		}

		public Brush VerticalGridLineBrush
		{
			get { return (Brush)GetValue(VerticalGridLineBrushProperty); }
			set { SetValue(VerticalGridLineBrushProperty, value); }
		}

		public LineStyle HorizontalGridLineStyle
		{
			get { return (LineStyle)GetValue(HorizontalGridLineStyleProperty); }
			set { SetValue(HorizontalGridLineStyleProperty, value); }
		}

		public LineStyle VerticalGridLineStyle
		{
			get { return (LineStyle)GetValue(VerticalGridLineStyleProperty); }
			set { SetValue(VerticalGridLineStyleProperty, value); }
		}

		/// <summary>
		/// The brush defaults to null and the style to None, and a direction draws only when it has
		/// a style other than None, a brush and at least one base line.
		/// </summary>
		public static readonly DependencyProperty HorizontalGridLineBrushProperty = DependencyProperty.Register(
			"HorizontalGridLineBrush", typeof(Brush), typeof(ListBoxGridLinePresenter), new PropertyMetadata(null, OnGridLinePropertyChanged));

		public static readonly DependencyProperty VerticalGridLineBrushProperty = DependencyProperty.Register(
			"VerticalGridLineBrush", typeof(Brush), typeof(ListBoxGridLinePresenter), new PropertyMetadata(null, OnGridLinePropertyChanged));

		public static readonly DependencyProperty HorizontalGridLineStyleProperty = DependencyProperty.Register(
			"HorizontalGridLineStyle", typeof(LineStyle), typeof(ListBoxGridLinePresenter), new PropertyMetadata(LineStyle.None, OnGridLinePropertyChanged));

		public static readonly DependencyProperty VerticalGridLineStyleProperty = DependencyProperty.Register(
			"VerticalGridLineStyle", typeof(LineStyle), typeof(ListBoxGridLinePresenter), new PropertyMetadata(LineStyle.None, OnGridLinePropertyChanged));

		private static void OnGridLinePropertyChanged(DependencyObject sender, DependencyPropertyChangedEventArgs e)
		{
			var owner = sender as ListBoxGridLinePresenter;
			if (owner != null)
			{
				owner.Refresh();
			}
		}
		#endregion

		private Brush HighlightLineBrush
		{
			get { return _highlightLineBrush; }
		}

		public void Refresh()
		{
			// A call made while a pass is running only sets a flag; once the pass ends, one more
			// pass is queued through the Dispatcher rather than recursing.
			if (_isRefreshing)
			{
				_needRefresh = true;
				return;
			}

			_needRefresh = false;

			_isRefreshing = true;
			// The finally block clears the flag even if RefreshCore throws, so later refreshes are
			// not turned into deferred ones forever.
			try
			{
				RefreshCore();
			}
			finally
			{
				_isRefreshing = false;
			}

			if (_needRefresh)
			{
				Dispatcher.BeginInvoke(new Action(() =>
				{
					this.Refresh();
				}));
			}
		}

		public void RefreshCore()
		{
			// Nothing is drawn until the owner and its _scrollViewer exist. In that case the layers keep
			// whatever they showed before.
			if (OwnerListBox == null || OwnerListBox._scrollViewer == null)
				return;

			// The content area's rectangle in this canvas's coordinates.
			_bounds = GetBounds();

			_horizontalLinePresenter.BeginRefresh();
			_verticalLinePresenter.BeginRefresh();
			_highlightLinePresenter.BeginRefresh();
			// Each layer is moved to the content origin and given bounds starting at (0,0), so
			// line positions are relative to the content area and its clip keeps them inside it.
			_horizontalLinePresenter.SetValue(Canvas.LeftProperty, _bounds.X);
			_horizontalLinePresenter.SetValue(Canvas.TopProperty, _bounds.Y);
			_verticalLinePresenter.SetValue(Canvas.LeftProperty, _bounds.X);
			_verticalLinePresenter.SetValue(Canvas.TopProperty, _bounds.Y);
			_highlightLinePresenter.SetValue(Canvas.LeftProperty, _bounds.X);
			_highlightLinePresenter.SetValue(Canvas.TopProperty, _bounds.Y);
			_horizontalLinePresenter.SetBounds(new Rect(new Point(), new Point(_bounds.Width, _bounds.Height)));
			_verticalLinePresenter.SetBounds(new Rect(new Point(), new Point(_bounds.Width, _bounds.Height)));
			_highlightLinePresenter.SetBounds(new Rect(new Point(), new Point(_bounds.Width, _bounds.Height)));

			double[] hBaseLines = GetHorizontalBaseLines();
			double[] vBaseLines = GetVerticalBaseLines();

			// The first base line of each direction marks the start edge: the loops skip index 0,
			// vertical lines start at the first horizontal base line, and horizontal lines start
			// at the first vertical one.
			double hLeftEdge = vBaseLines.Length > 0 ? vBaseLines[0] : 0;
			double vTopEdge = hBaseLines.Length > 0 ? hBaseLines[0] : 0;
			double width = _bounds.Width;
			double height = _bounds.Height;

			double lineLength;
			if (VerticalGridLineStyle != LineStyle.None && vBaseLines.Length > 0 && VerticalGridLineBrush != null)
			{
				// The last vertical line is drawn only when strictly inside the width; e.g. width
				// 200 with base lines [0,100,200] draws only at 100.
				bool drawLastLine = (vBaseLines[vBaseLines.Length - 1] < width);
				lineLength = height - vTopEdge;
				UpdateVerticalGridLines(vBaseLines, vTopEdge, width, lineLength, drawLastLine);
			}

			if (HorizontalGridLineStyle != LineStyle.None && hBaseLines.Length > 0 && HorizontalGridLineBrush != null)
			{
				lineLength = width - hLeftEdge;
				UpdateHorizontalGridLines(hBaseLines, hLeftEdge, height, lineLength);
			}

			_horizontalLinePresenter.EndRefresh();
			_verticalLinePresenter.EndRefresh();
			_highlightLinePresenter.EndRefresh();

			UpdateZOrder();
		}

		[Flags]
		private enum LineClipMode
		{
			None = 0x00,
			Partial_ClipHorizontal = 0x01,
			ClipHorizontal = 0x02,
			Partial_ClipVertical = 0x04,
			ClipVertical = 0x08,
			Both_Partial = Partial_ClipHorizontal | Partial_ClipVertical,
			Both_HorizontalOnTop = Partial_ClipHorizontal | ClipVertical,
			Both_VerticalOnTop = ClipHorizontal | Partial_ClipVertical,
			Both = ClipHorizontal | ClipVertical
		};

		/// <summary>
		/// Offsets place each line just left of its base line. With the default style, base 100
		/// gives x=99, a 1-wide stroke filling 99 to 100. Double fills 97 and 99, cuts a hole at 98
		/// in the horizontal layer and a hole over 97 to 100 in the highlight layer. Raised puts
		/// white left of the brush line and Inset puts it right.
		/// </summary>
		private void UpdateVerticalGridLines(double[] vBaseLines, double topEdge, double rightEdge, double lineLength, bool drawLastLine)
		{
			int lineCount = vBaseLines.Length;
			if (!drawLastLine)
				lineCount -= 1;

			//もっと効率の良い処理もある(Partial Line数の把握を事前に済ませる等)が、GridLineTypeが複雑化・増殖して
			//さらに拡張性が阻害されることを防ぐため、このようなコードにしている。
			for (int i = 1; i < lineCount; i++)
			{
				if (vBaseLines[i] < 0)//何かの原因でマイナスになっていた場合、何も表示しない
					continue;

				switch (VerticalGridLineStyle)
				{
					case LineStyle.Double:
						_verticalLinePresenter.AddLine(vBaseLines[i] - 3, topEdge, lineLength, Orientation.Vertical, VerticalGridLineBrush, this.VerticalGridLineStyle);
						_verticalLinePresenter.AddLine(vBaseLines[i] - 1, topEdge, lineLength, Orientation.Vertical, VerticalGridLineBrush, this.VerticalGridLineStyle);
						_horizontalLinePresenter.AddClipOutRegion(new Rect(Math.Round(vBaseLines[i]) - 2, 0, 1, _bounds.Height));
						_highlightLinePresenter.AddClipOutRegion(new Rect(Math.Round(vBaseLines[i]) - 3, 0, 3, _bounds.Height));
						break;
					case LineStyle.Raised:
						_highlightLinePresenter.AddLine(vBaseLines[i] - 2, topEdge, lineLength, Orientation.Vertical, HighlightLineBrush, this.VerticalGridLineStyle);
						_verticalLinePresenter.AddLine(vBaseLines[i] - 1, topEdge, lineLength, Orientation.Vertical, VerticalGridLineBrush, this.VerticalGridLineStyle);
						break;
					case LineStyle.Inset:
						_verticalLinePresenter.AddLine(vBaseLines[i] - 2, topEdge, lineLength, Orientation.Vertical, VerticalGridLineBrush, this.VerticalGridLineStyle);
						_highlightLinePresenter.AddLine(vBaseLines[i] - 1, topEdge, lineLength, Orientation.Vertical, HighlightLineBrush, this.VerticalGridLineStyle);
						break;
					case LineStyle.Thick:
						_verticalLinePresenter.AddLine(vBaseLines[i] - 2, topEdge, lineLength, Orientation.Vertical, VerticalGridLineBrush, this.VerticalGridLineStyle);
						break;
					default:
						_verticalLinePresenter.AddLine(vBaseLines[i] - 1, topEdge, lineLength, Orientation.Vertical, VerticalGridLineBrush, this.VerticalGridLineStyle);
						break;
				}

				// Stops after the first line at or past the right edge, since anything further
				// lies outside the clip.
				if (vBaseLines[i] >= rightEdge)
					break;
			}
		}

		/// <summary>
		/// Same scheme for rows; unlike the vertical pass, no trailing line is dropped, and the
		/// first line at or past the bottom edge is still added before the loop stops.
		/// </summary>
		private void UpdateHorizontalGridLines(double[] hBaseLines, double leftEdge, double bottomEdge, double lineLength)
		{
			for (int i = 1; i < hBaseLines.Length; i++)
			{
				if (hBaseLines[i] < 0)//何かの原因でマイナスになっていた場合、何も表示しない
					continue;

				switch (HorizontalGridLineStyle)
				{
					case LineStyle.Double:
						_horizontalLinePresenter.AddLine(leftEdge, hBaseLines[i] - 3, lineLength, Orientation.Horizontal, HorizontalGridLineBrush, this.HorizontalGridLineStyle);
						_horizontalLinePresenter.AddLine(leftEdge, hBaseLines[i] - 1, lineLength, Orientation.Horizontal, HorizontalGridLineBrush, this.HorizontalGridLineStyle);
						_verticalLinePresenter.AddClipOutRegion(new Rect(0, Math.Round(hBaseLines[i]) - 2, _bounds.Width, 1));
						_highlightLinePresenter.AddClipOutRegion(new Rect(0, Math.Round(hBaseLines[i]) - 3, _bounds.Width, 3));
						break;
					case LineStyle.Raised:
						_highlightLinePresenter.AddLine(leftEdge, hBaseLines[i] - 2, lineLength, Orientation.Horizontal, HighlightLineBrush, this.HorizontalGridLineStyle);
						_horizontalLinePresenter.AddLine(leftEdge, hBaseLines[i] - 1, lineLength, Orientation.Horizontal, HorizontalGridLineBrush, this.HorizontalGridLineStyle);
						break;
					case LineStyle.Inset:
						_horizontalLinePresenter.AddLine(leftEdge, hBaseLines[i] - 2, lineLength, Orientation.Horizontal, HorizontalGridLineBrush, this.HorizontalGridLineStyle);
						_highlightLinePresenter.AddLine(leftEdge, hBaseLines[i] - 1, lineLength, Orientation.Horizontal, HighlightLineBrush, this.HorizontalGridLineStyle);
						break;
					case LineStyle.Thick:
						_horizontalLinePresenter.AddLine(leftEdge, hBaseLines[i] - 2, lineLength, Orientation.Horizontal, HorizontalGridLineBrush, this.HorizontalGridLineStyle);
						break;
					default:
						_horizontalLinePresenter.AddLine(leftEdge, hBaseLines[i] - 1, lineLength, Orientation.Horizontal, HorizontalGridLineBrush, this.HorizontalGridLineStyle);
						break;
				}

				if (hBaseLines[i] >= bottomEdge)
					break;
			}
		}

		/// <summary>
		/// Uses the point TreeSearch.TranslatePoint returns as the content presenter's origin, with
		/// the presenter's actual size; without a presenter it falls back to this canvas's full
		/// size.
		/// </summary>
		private Rect GetBounds()
		{
			var scp = OwnerListBox.ScrollContentPresenter;
			if (OwnerListBox != null && scp != null)
			{
				var pnt = TreeSearch.TranslatePoint(scp, this, this.OwnerListBox, new Point());
				return new Rect(pnt.X, pnt.Y, scp.ActualWidth, scp.ActualHeight);
			}
			return new Rect(0, 0, this.ActualWidth, this.ActualHeight);
		}

		/// <summary>
		/// A null from the owner becomes the shared empty array.
		/// </summary>
		private double[] GetHorizontalBaseLines()
		{
			double[] results = null;
			if (this.OwnerListBox != null)
			{
				results = this.OwnerListBox.CalculateGridLineBaseLineH();
			}

			if (results != null)
				return results;
			return EMPTY_DOUBLE_ARRAY;
		}

		private double[] GetVerticalBaseLines()
		{
			double[] results = null;
			if (this.OwnerListBox != null)
			{
				results = this.OwnerListBox.CalculateGridLineBaseLineV();
			}

			if (results != null)
				return results;
			return EMPTY_DOUBLE_ARRAY;
		}

		/// <summary>
		/// Styles rank Double, Raised, Inset, Thick, then any other. The horizontal layer goes
		/// above the vertical one (2 against 1) when its rank is at least the vertical's, so ties
		/// favour horizontal. For example, Thick horizontal under Raised vertical gets 0.
		/// </summary>
		private void UpdateZOrder()
		{
			bool isOnTop = false;
			switch (HorizontalGridLineStyle)
			{
				case LineStyle.Double:
					isOnTop = true;
					break;
				case LineStyle.Raised:
					if (VerticalGridLineStyle != LineStyle.Double)
						isOnTop = true;
					break;
				case LineStyle.Inset:
					if (VerticalGridLineStyle != LineStyle.Double &&
						VerticalGridLineStyle != LineStyle.Raised)
						isOnTop = true;
					break;
				case LineStyle.Thick:
					if (VerticalGridLineStyle != LineStyle.Double &&
						VerticalGridLineStyle != LineStyle.Raised &&
						VerticalGridLineStyle != LineStyle.Inset)
						isOnTop = true;
					break;
				default:
					if (VerticalGridLineStyle != LineStyle.Double &&
						VerticalGridLineStyle != LineStyle.Raised &&
						VerticalGridLineStyle != LineStyle.Inset &&
						VerticalGridLineStyle != LineStyle.Thick)
						isOnTop = true;
					break;
			}
			if (isOnTop)
			{
				_horizontalLinePresenter.SetValue(Panel.ZIndexProperty, 2);
			}
			else
			{
				_horizontalLinePresenter.SetValue(Panel.ZIndexProperty, 0);
			}
		}
	}
}
