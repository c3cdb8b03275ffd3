using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Media.Imaging;

namespace DevComponents.WPF.Controls
{
	public static class UIElementExtensions
	{
		/// <summary>
		/// The position must be in the element's own coordinates; edges count as inside, and
		/// positive margin values widen the accepted area on each side.
		/// </summary>
		public static bool IsPointWithin(this UIElement element, Point pos, Thickness? margin = null)
		{
			if (!margin.HasValue)
			{
				if (pos.X < 0 || pos.Y < 0 || pos.X > element.RenderSize.Width || pos.Y > element.RenderSize.Height)
					return false;
			}
			else
			{
				// a negative number is in order to enlarge the render size region (margins move in the opposite direction
				// of their width, you see).
				if (pos.X < 0 - margin.Value.Left || pos.Y < 0 - margin.Value.Top || pos.X > (element.RenderSize.Width + margin.Value.Right) || pos.Y > (element.RenderSize.Height + margin.Value.Bottom))
					return false;
			}

			return true;
		}

		/// <summary>
		/// Just keep the focus after drawing it.
		/// </summary>
		/// <param name="element"></param>
		public static UIElement FocusOn(this UIElement element)
		{
			if (element.Focusable)
			{
				element.Focus();
				return element;
			}

			// maybe the focus manager knows what's up (typically with listboxes)
			IInputElement focusManagerFocus = FocusManager.GetFocusedElement(element);
			if (focusManagerFocus is not null)
			{
				focusManagerFocus.Focus();
				return focusManagerFocus as UIElement;
			}

			// otherwise, find the first focusable UIElement and lock it down
			foreach (UIElement ui in element.GetVisuals<UIElement>())
			{
				focusManagerFocus = FocusManager.GetFocusedElement(ui);
				if (focusManagerFocus is not null && focusManagerFocus.Focusable)
				{
					focusManagerFocus.Focus();
					return focusManagerFocus as UIElement;
				}

				if (ui.Focusable)
				{
					ui.Focus();
					return ui;
				}
			}

			return null;
		}

		/// <summary>
		/// Makes an image with the same content of whatever element you choose. Useful for drag/drop events, etc.
		/// </summary>
		/// <param name="element">The element to convert into an image</param>
		/// <returns>An image with the visual content of the element provided</returns>
		public static Image ToImage(this UIElement element)
		{
			double actualWidth = element.RenderSize.Width;
			double actualHeight = element.RenderSize.Height;
			if (actualWidth == 0 || actualHeight == 0)
				return null;

			// Rendered at 96 DPI so that one pixel equals one device-independent unit; a width of
			// 120.6 becomes 121 pixels.
			RenderTargetBitmap bitmap = new((int)System.Math.Round(actualWidth), (int)System.Math.Round(actualHeight),
                96, 96,
                PixelFormats.Default);

			DrawingVisual visual = new();
			using (DrawingContext context = visual.RenderOpen())
			{
				// Drawing through a VisualBrush anchored at the top left captures the element
				// without its own offset inside its parent.
				VisualBrush brush = new()
                {
                    Visual = element,
                    Stretch = Stretch.None,
                    AlignmentX = AlignmentX.Left,
                    AlignmentY = AlignmentY.Top
                };

                context.DrawRectangle(brush, null, new Rect(0, 0, actualWidth, actualHeight));
            }

			bitmap.Render(visual);

			Image image = new()
			{
				Source = bitmap,
				Width = actualWidth,
				Height = actualHeight
			};

			// Nearest-neighbour scaling keeps the snapshot crisp at its 1:1 size.
			RenderOptions.SetBitmapScalingMode(image, BitmapScalingMode.NearestNeighbor);
			return image;
		}
	}
}
