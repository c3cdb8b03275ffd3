/*
 * Decorator that adds a 2-pixel strip to its child on the side opposite the TabPlacement edge and
 * draws two one-pixel lines along it, one with BorderBrush and one with InnerBorderBrush. When it
 * sits in a SuperTabControl template, the stretch under the selected tab is clipped out of both
 * lines, leaving a gap. Brush changes rebuild cached pens. Selection changes and SuperTabItem
 * header changes trigger a repaint; for selection changes the repaint is deferred through the
 * dispatcher.
 */
using System.Windows;
using System.Windows.Media;
using System.Windows.Controls;
using System;
using System.Windows.Controls.Primitives;
using System.Windows.Threading;

namespace DevComponents.WpfEditors
{
	[System.ComponentModel.DesignTimeVisible(false)]
	public class TabPanelBorder : Decorator
	{
		#region Public Properties
		public static readonly DependencyProperty BorderBrushProperty =
				DependencyProperty.Register("BorderBrush", typeof(Brush), typeof(TabPanelBorder),
											new FrameworkPropertyMetadata((Brush)null,
																		  FrameworkPropertyMetadataOptions.AffectsMeasure |
																		  FrameworkPropertyMetadataOptions.AffectsArrange |
																		  FrameworkPropertyMetadataOptions.AffectsRender,
																		  OnBorderBrushChanged));

		/// <summary>
		/// One-pixel pen for BorderBrush, rebuilt on every brush change; it is null when the brush
		/// is null, and then its line is skipped.
		/// </summary>
		private Pen _Pen=null;
		private static void OnBorderBrushChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
		{
			TabPanelBorder border = d as TabPanelBorder;
			if(border!=null)
				border.OnBorderBrushChanged((Brush)e.OldValue, (Brush)e.NewValue);
		}
		protected virtual void OnBorderBrushChanged(Brush oldValue, Brush newValue)
		{
			if(newValue==null)
				_Pen=null;
			else
				_Pen=new Pen(newValue,1);
		}
		public Brush BorderBrush
		{
			get { return (Brush)GetValue(BorderBrushProperty); }
			set { SetValue(BorderBrushProperty, value); }
		}

		public static readonly DependencyProperty InnerBorderBrushProperty =
				DependencyProperty.Register("InnerBorderBrush", typeof(Brush), typeof(TabPanelBorder),
											new FrameworkPropertyMetadata((Brush)null,
																		  FrameworkPropertyMetadataOptions.AffectsMeasure |
																		  FrameworkPropertyMetadataOptions.AffectsArrange |
																		  FrameworkPropertyMetadataOptions.AffectsRender,
																		  OnInnerBorderBrushChanged));

		/// <summary>
		/// Pen for InnerBorderBrush, kept the same way; it draws the line nearest the edge.
		/// </summary>
		private Pen _InnerPen=null;
		private static void OnInnerBorderBrushChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
		{
			TabPanelBorder border = d as TabPanelBorder;
			if(border!=null)
				border.OnInnerBorderBrushChanged((Brush)e.OldValue, (Brush)e.NewValue);
		}
		protected virtual void OnInnerBorderBrushChanged(Brush oldValue, Brush newValue)
		{
			if(newValue==null)
				_InnerPen=null;
			else
				_InnerPen=new Pen(newValue,1);
		}
		public Brush InnerBorderBrush
		{
			get { return (Brush)GetValue(InnerBorderBrushProperty); }
			set { SetValue(InnerBorderBrushProperty, value); }
		}

		public static readonly DependencyProperty TabPlacementProperty =
			DependencyProperty.Register("TabPlacement", typeof(Dock), typeof(TabPanelBorder),
										new FrameworkPropertyMetadata(Dock.Top,
											  FrameworkPropertyMetadataOptions.AffectsMeasure |
											  FrameworkPropertyMetadataOptions.AffectsArrange |
											  FrameworkPropertyMetadataOptions.AffectsRender));
		/// <summary>
		/// Gets or sets the placement of tabs.
		/// </summary>
		public Dock TabPlacement
		{
			get { return (Dock)GetValue(TabPlacementProperty); }
			set { SetValue(TabPlacementProperty, value); }
		}

		public static readonly DependencyProperty SelectedTabIndexProperty =
			DependencyProperty.Register("SelectedTabIndex", typeof(int), typeof(TabPanelBorder),
				new UIPropertyMetadata((int) - 1, OnSelectedTabIndexChanged));

		private static void OnSelectedTabIndexChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
		{
			TabPanelBorder tpb = d as TabPanelBorder;
			if (tpb != null)
				tpb.OnSelectedTabIndexChanged((int)e.OldValue, (int)e.NewValue);
		}
		protected virtual void OnSelectedTabIndexChanged(int oldValue, int newValue)
		{
			// The repaint is queued at Background priority, below layout and render, so it runs
			// after layout has placed the newly selected tab whose slot OnRender clips out.
			Dispatcher.BeginInvoke(DispatcherPriority.Background, new DispatcherOperationCallback(OnDispatcherUpdate), null);
		}
		private object OnDispatcherUpdate(object arg)
		{
			InvalidateVisual();
			return null;
		}
		/// <summary>
		/// Gets or sets the zero based index of tab selected.
		/// </summary>
		public int SelectedTabIndex
		{
			get { return (int)GetValue(SelectedTabIndexProperty); }
			set { SetValue(SelectedTabIndexProperty, value); }
		}
		#endregion
		static TabPanelBorder()
		{
			// A header change in any descendant SuperTabItem bubbles here and repaints the border,
			// because the selected tab, and with it the gap, may have moved.
			EventManager.RegisterClassHandler(typeof(TabPanelBorder), SuperTabItem.HeaderChangedEvent, new RoutedEventHandler(OnTabHeaderChanged));
		}

		private static void OnTabHeaderChanged(object sender, RoutedEventArgs e)
		{
			((TabPanelBorder)sender).InvalidateVisual();
		}

		/// <summary>
		/// The desired size grows by 2 across the strip: height for Top and Bottom, width for Left
		/// and Right.
		/// </summary>
		protected override Size MeasureOverride(Size constraint)
		{
			Size retValue=base.MeasureOverride(constraint);
			if(TabPlacement==Dock.Top || TabPlacement==Dock.Bottom)
				retValue.Height+=2;
			else
				retValue.Width+=2;
			return retValue;
		}
		/// <summary>
		/// The child gets the full size minus the 2-pixel strip. The strip lies at the bottom for
		/// Top, the top for Bottom, the right for Left and the left for Right. For example, Top
		/// with 200x32 arranges the child at 0,0 with size 200x30.
		/// </summary>
		protected override Size ArrangeOverride(Size arrangeSize)
		{
			UIElement child = Child;
			Rect bounds=new Rect(arrangeSize);
			Dock position=TabPlacement;
			if(position==Dock.Top)
				bounds.Height-=2;
			else if(position==Dock.Bottom)
			{
				bounds.Y+=2;
				bounds.Height-=2;
			}
			else if(position==Dock.Left)
				bounds.Width-=2;
			else if(position==Dock.Right)
			{
				bounds.Width-=2;
				bounds.X+=2;
			}
			if(child!=null)
				child.Arrange(bounds);
			return arrangeSize;
		}
		protected override void OnRender(DrawingContext drawingContext)
		{
			base.OnRender(drawingContext);

			Dock tabPosition=TabPlacement;

			Point[] pts = new Point[4];

			Rect rect=new Rect(RenderSize);

			Geometry geoClip = null;
			// Get bounds of selected tab item and if its covering our bounds clip it out
			SuperTabControl stc = GetTabControl();
			if (stc != null && stc.SelectedIndex >= 0)
			{
				var item = stc.ItemContainerGenerator.ContainerFromIndex(stc.SelectedIndex) as SuperTabItem;
				if (item != null)
				{
					Panel panel = VisualTreeHelper.GetParent(item) as Panel;
					if (panel != null)
					{
						// The layout slot is relative to the panel holding the tab, so it is
						// mapped into this element's coordinates through screen space. Those calls
						// throw InvalidOperationException when the element is not connected to a
						// presentation source, and the slot is then placed at the origin.
						Rect itemBounds = LayoutInformation.GetLayoutSlot(item);
						try
						{
							itemBounds.Location = this.PointFromScreen(panel.PointToScreen(itemBounds.Location));
						}
						catch (InvalidOperationException)
						{
							itemBounds.Location = new Point();
						}
						// The slot is stretched across the strip's full thickness so the clip
						// removes both lines under the tab. With Top, rect 0,0,200,30 and a tab
						// slot at x 40 with width 60, the excluded rectangle is 40,0 at 60x30,
						// leaving lines over 0–40 and 100–200.
						if (tabPosition == Dock.Top || tabPosition == Dock.Bottom)
							itemBounds = new Rect(itemBounds.X, rect.Y, itemBounds.Width, rect.Height);
						else
							itemBounds = new Rect(rect.X, itemBounds.Y, rect.Width, itemBounds.Height);

						CombinedGeometry cg = new CombinedGeometry();
						cg.GeometryCombineMode = GeometryCombineMode.Exclude;
						cg.Geometry1 = new RectangleGeometry(rect);
						cg.Geometry2 = new RectangleGeometry(itemBounds);
						geoClip = cg;
					}
				}
			}


			// The half-pixel offsets centre each one-pixel pen on a pixel row or column. For
			// example, Top with height 30 puts the BorderBrush line at y 28.5 and the
			// InnerBorderBrush line at y 29.5, inset one pixel at each end.
			if(tabPosition==Dock.Top)
			{
				pts[0]=new Point(rect.X,rect.Bottom -1.5);
				pts[1]=new Point(rect.Right, rect.Bottom -1.5);
				pts[2]=new Point(rect.X + 1, rect.Bottom - 0.5);
				pts[3]=new Point(rect.Right - 1,rect.Bottom - 0.5);
			}
			else if(tabPosition==Dock.Bottom)
			{
				pts[0]=new Point(rect.X + 1,rect.Y + 1.5);
				pts[1]=new Point(rect.Right - 1, rect.Y + 1.5);
				pts[2]=new Point(rect.X + 1, rect.Y + 0.5);
				pts[3]=new Point(rect.Right - 1,rect.Y + 0.5);
			}
			else if(tabPosition==Dock.Left)
			{
				pts[0]=new Point(rect.Right - 1.5,rect.Y);
				pts[1]=new Point(rect.Right - 1.5,rect.Bottom);
				pts[2]=new Point(rect.Right - 0.5,rect.Y + 1);
				pts[3]=new Point(rect.Right - 0.5,rect.Bottom - 1);
			}
			else if(tabPosition==Dock.Right)
			{
				pts[0]=new Point(rect.X + 1.5,rect.Y);
				pts[1]=new Point(rect.X + 1.5,rect.Bottom);
				pts[2]=new Point(rect.X + 0.5,rect.Y + 1);
				pts[3]=new Point(rect.X + 0.5,rect.Bottom - 1);
			}

			if (geoClip != null)
				drawingContext.PushClip(geoClip);
			if(_InnerPen!=null)
				drawingContext.DrawLine(_InnerPen,pts[2],pts[3]);
			if(_Pen!=null)
				drawingContext.DrawLine(_Pen,pts[0],pts[1]);
			if (geoClip != null)
				drawingContext.Pop();


			// Guidelines at both outer edges let WPF snap the lines to device pixels. They are
			// created only when none are set, from the size at that render.
			if (VisualXSnappingGuidelines == null)
				VisualXSnappingGuidelines = new DoubleCollection(new double[] { 0, ActualWidth });
			if (VisualYSnappingGuidelines == null)
				VisualYSnappingGuidelines = new DoubleCollection(new double[] { 0, ActualHeight });
		}

		private SuperTabControl GetTabControl()
		{
			// Returns null when this border is not inside a SuperTabControl template, and then no
			// gap is cut.
			return TemplatedParent as SuperTabControl;
		}
	}
}
