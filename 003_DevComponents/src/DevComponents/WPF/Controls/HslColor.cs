using System;
using System.Windows.Media;

namespace DevComponents.WPF.Controls
{
	/// <summary>
	/// Hue is in degrees from 0 to 360, and saturation and lightness run from 0 to 1.
	/// </summary>
	public class HslColor
	{
		public double H { get; set; }
		public double S { get; set; }
		public double L { get; set; }

		public HslColor()
		{ }

		public HslColor(double h, double s, double l)
		{
			this.H = h;
			this.S = s;
			this.L = l;
		}

		public Color ToRgb()
		{
			return HslColor.ToRgb(this.H, this.S, this.L);
		}

		/// <summary>
		/// Creates a new HslColor object from a Color representation.
		/// </summary>
		/// <param name="rgb">The Color to convert from.</param>
		/// <returns>A new HslColor object with the corresponding HSL values.</returns>
		public static HslColor FromRgb(Color rgb)
		{
			return HslColor.FromRgb(rgb.R, rgb.G, rgb.B);
		}

		/// <summary>
		/// Creates a new HslColor object from RGB values
		/// </summary>
		/// <param name="r">Red component</param>
		/// <param name="g">Green component</param>
		/// <param name="b">Blue component</param>
		/// <returns>A new HslColor object with the corresponding HSL values</returns>
		public static HslColor FromRgb(int r, int g, int b)
		{
			HslColor hslValue = new HslColor();
			double doubleR = (double)r / 255;
			double doubleG = (double)g / 255;
			double doubleB = (double)b / 255;

			double max = Math.Max(doubleR, Math.Max(doubleG, doubleB));
			double min = Math.Min(doubleR, Math.Min(doubleG, doubleB));
			double delta = max - min;

			hslValue.L = (max + min) / 2;

			// Grey has no hue or saturation, and this branch also avoids dividing by a zero delta
			// below.
			if (max == min)
			{
				hslValue.S = 0;
				hslValue.H = 0; // h is really undefined, 0 seems to be convention
			}
			else
			{
				if (hslValue.L <= 0.5)
				{
					hslValue.S = (max - min) / (max + min);
				}
				else
				{
					hslValue.S = (max - min) / (2 - max - min);
				}

				// Each term is the distance of a channel from the max, scaled so that the
				// difference of two terms is a hue fraction in sixths.
				double deltaRed = ((max - doubleR) / 6 + delta / 2) / delta;
				double deltaGreen = ((max - doubleG) / 6 + delta / 2) / delta;
				double deltaBlue = ((max - doubleB) / 6 + delta / 2) / delta;

				double hue = 0;
				if (doubleR == max)
				{
					hue = deltaBlue - deltaGreen;
				}
				else if (doubleG == max)
				{
					hue = (1.0 / 3) + deltaRed - deltaBlue;
				}
				else if (doubleB == max)
				{
					hue = (2.0 / 3) + deltaGreen - deltaRed;
				}

				// The hue is wrapped into 0 to 1 before it is converted to degrees.
				if (hue < 0)
				{
					hue++;
				}
				else if (hue > 1)
				{
					hue--;
				}

				hslValue.H = 360 * hue;
			}

			return hslValue;
		}

		/// <summary>
		/// Converts an HSL color representation to RGB
		/// </summary>
		/// <param name="h">Hue value [0, 360]</param>
		/// <param name="s">Saturation value [0, 1]</param>
		/// <param name="l">Luminance value [0, 1]</param>
		/// <returns>A Color object</returns>
		public static Color ToRgb(double h, double s, double l)
		{
			if (l < 0)
			{
				l = 0;
			}
			if (l > 1)
			{
				l = 1;
			}

			byte r, g, b;

			if (s == 0)
			{
				//gray scale
				r = (byte)(l * 255.0);
				g = (byte)(l * 255.0);
				b = (byte)(l * 255.0);
			}
			else
			{
				double rangle1, rangle2;
				if (l < 0.5)
				{
					rangle2 = l * (1 + s);

				}
				else
				{
					rangle2 = (l + s) - (s * l);

				}
				double unknown = (h / 360d);
				rangle1 = 2.0 * l - rangle2;
				// Red and blue sample the hue a third of a turn either side of green; at H 0, S 1,
				// L 0.5 this gives red 255, green 0 and blue 0.
				r = (byte)(255.0 * HslColor.HueToRgb(rangle1, rangle2, unknown + 0.3333333333333333));
				g = (byte)(255.0 * HslColor.HueToRgb(rangle1, rangle2, unknown));
				b = (byte)(255.0 * HslColor.HueToRgb(rangle1, rangle2, unknown - 0.3333333333333333));
			}

			return Color.FromRgb(r, g, b);
		}

		/// <summary>
		/// Expects hue to be at most one turn out of range; it is wrapped into 0 to 1 and then read
		/// piecewise across sixths of the circle.
		/// </summary>
		private static double HueToRgb(double angle1, double angle2, double hue)
		{
			if (hue < 0)
			{
				hue++;
			}
			if (hue > 1)
			{
				hue--;
			}


			if (6 * hue < 1)
			{
				return angle1 + (angle2 - angle1) * 6 * hue;

			}
			else if (2 * hue < 1)
			{
				return angle2;

			}
			else if (3 * hue < 2)
			{
				return angle1 + (angle2 - angle1) * ((0.6666666666666666 - hue) * 6);

			}
			else
			{
				return angle1;
			}
		}
	}
}
