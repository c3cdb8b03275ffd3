/*
 * Lays out the fields of a FieldsEditorControl in a single row or column. MeasureOverride gives
 * each field unlimited room along the orientation, summing sizes along it and taking the largest
 * across it. ArrangeOverride places the fields one after another, starting at an offset set by the
 * panel's own alignment. The panel creates its field collection on first access, with the editor
 * control as logical parent, and exposes it as its visual children. Flow direction is coerced to
 * LeftToRight whatever value is set.
 */
using GrapeCity.Windows.InputMan.Internal;
using GrapeCity.Wpf.SpreadSheet.CellType.Editors;
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;

namespace GrapeCity.Windows.InputMan.Internal
{
	internal class FieldsPanel : Panel
	{
		private UIElementCollection _children;

		private FieldsEditorControl _logicParent;

		private Orientation _orientation;

		static FieldsPanel()
		{
			FrameworkElement.FlowDirectionProperty.OverrideMetadata(typeof(FieldsPanel), new FrameworkPropertyMetadata(FlowDirection.LeftToRight, FrameworkPropertyMetadataOptions.None, null, CoerceFlowDirection));
			FrameworkElement.MarginProperty.OverrideMetadata(typeof(FieldsPanel), new FrameworkPropertyMetadata(new Thickness(2.0, 0.0, 2.0, 0.0)));
		}

		public FieldsPanel(FieldsEditorControl logicParent)
		{
			_logicParent = logicParent;
			SetValue(FrameworkElement.FlowDirectionProperty, FlowDirection.LeftToRight);
		}

		protected override Size ArrangeOverride(Size arrangeSize)
		{
			UIElementCollection fields = Fields;
			bool flag = Orientation == Orientation.Horizontal;
			Rect finalRect = new Rect(arrangeSize);
			double num = 0.0;
			// The starting X comes from the summed desired widths and HorizontalAlignment. For
			// example, with width 100 and centred fields of 20 and 30, X is 25, so the fields land
			// at 25 and 45.
			finalRect.X = ComputeXOffset(arrangeSize);
			int i = 0;
			for (int count = fields.Count; i < count; i++)
			{
				UIElement uIElement = fields[i];
				if (uIElement != null)
				{
					if (flag)
					{
						// num holds the previous field's width, so each field starts where the
						// last one ended. Null entries are skipped without advancing.
						finalRect.X += num;
						finalRect.Y = ComputeYOffset(arrangeSize, uIElement);
						num = uIElement.DesiredSize.Width;
						finalRect.Width = num;
						finalRect.Height = uIElement.DesiredSize.Height;
					}
					else
					{
						// In vertical mode only Y and height change, so every field keeps the full
						// arrange width and the same X.
						finalRect.Y += num;
						num = uIElement.DesiredSize.Height;
						finalRect.Height = num;
					}
					uIElement.Arrange(finalRect);
				}
			}
			return arrangeSize;
		}

		private double ComputeYOffset(Size arrangeSize, UIElement element)
		{
			return base.VerticalAlignment switch
			{
				VerticalAlignment.Center => (arrangeSize.Height - element.DesiredSize.Height) / 2.0, 
				VerticalAlignment.Bottom => arrangeSize.Height - element.DesiredSize.Height, 
				_ => 0.0, 
			};
		}

		private double ComputeXOffset(Size arrangeSize)
		{
			UIElementCollection fields = Fields;
			double num = 0.0;
			for (int i = 0; i < fields.Count; i++)
			{
				num += fields[i].DesiredSize.Width;
			}
			return base.HorizontalAlignment switch
			{
				HorizontalAlignment.Center => (arrangeSize.Width - num) / 2.0, 
				HorizontalAlignment.Right => arrangeSize.Width - num, 
				_ => 0.0, 
			};
		}

		protected override Size MeasureOverride(Size constraint)
		{
			UIElementCollection fields = Fields;
			Size size = default(Size);
			Size constraint2 = constraint;
			bool num = Orientation == Orientation.Horizontal;
			if (num)
			{
				constraint2.Width = double.PositiveInfinity;
			}
			else
			{
				constraint2.Height = double.PositiveInfinity;
			}
			int i = 0;
			int count = fields.Count;
			Size result;
			for (; i < count; i++)
			{
				if (fields[i] is UIElement uIElement)
				{
					uIElement.Measure(constraint2);
					Size desiredSize = uIElement.DesiredSize;
					if (num)
					{
						size.Width += desiredSize.Width;
						size.Height = Math.Max(size.Height, desiredSize.Height);
					}
					else
					{
						size.Width = Math.Max(size.Width, desiredSize.Width);
						size.Height += desiredSize.Height;
					}
				}
			}
			// In each dimension, an infinite constraint takes the content size and a finite one is
			// filled.
			result = new Size(double.IsInfinity(constraint.Width) ? size.Width : constraint.Width, double.IsInfinity(constraint.Height) ? size.Height : constraint.Height);
			if (_logicParent != null)
			{
				// When the editor control is not stretched, the panel shrinks to its content. With
				// no fields, the height falls back to the control's FontSize plus 2.
				if (_logicParent.HorizontalAlignment != HorizontalAlignment.Stretch)
				{
					result.Width = size.Width;
				}
				if (_logicParent.VerticalAlignment != VerticalAlignment.Stretch)
				{
					result.Height = ((count != 0) ? size.Height : (_logicParent.FontSize + 2.0));
				}
			}
			return result;
		}

		public Orientation Orientation
		{
			get
			{
				return _orientation;
			}
			set
			{
				if (value != _orientation)
				{
					_orientation = value;
					InvalidateMeasure();
				}
			}
		}

		public UIElementCollection Fields
		{
			get
			{
				if (_children == null)
				{
					_children = new UIElementCollection(this, _logicParent);
				}
				return _children;
			}
		}

		private static object CoerceFlowDirection(DependencyObject sender, object value)
		{
			return FlowDirection.LeftToRight;
		}

		/// <summary>
		/// Counts and lookups go to the field collection once it exists, and to the base Panel
		/// before that.
		/// </summary>
		protected override int VisualChildrenCount
		{
			get
			{
				if (_children != null)
				{
					return _children.Count;
				}
				return base.VisualChildrenCount;
			}
		}

		protected override Visual GetVisualChild(int index)
		{
			if (_children != null)
			{
				return _children[index];
			}
			return base.GetVisualChild(index);
		}

		/// <summary>
		/// On the first attach to a visual parent, asks the editor's InnerEditor to update its
		/// caret, when both exist.
		/// </summary>
		protected override void OnVisualParentChanged(DependencyObject oldParent)
		{
			if (oldParent == null && _logicParent != null && _logicParent.InnerEditor != null)
			{
				_logicParent.InnerEditor.UpdateCaretInternal();
			}
			base.OnVisualParentChanged(oldParent);
		}
	}
}
