using System;
using System.Windows.Media;

namespace DevComponents.WPF.Controls
{
    /// <summary>
    /// Color object in the HSV color space.
    /// </summary>
    public class HsvColor
    {
        #region Properties

        /// <summary>
        /// A color's hue angle, a value from 0 to 360, where 0 represents red.
        /// </summary>
        public double H { get; set; }

        /// <summary>
        /// A color's saturation value, a value between 0 and 1 where 0 is desaturated and 1 is fully saturated.
        /// </summary>
        public double S { get; set; }

        /// <summary>
        /// A color's brightness, a value from 0 to 1, where 0 is black.
        /// </summary>
        public double V { get; set; }

        #endregion

        #region Constructors

        /// <summary>
        /// Initializes a new instance of the <see cref="HsvColor"/> class.
        /// </summary>
        public HsvColor()
        {
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="HsvColor"/> class from it's component HSV values.
        /// </summary>
        /// <param name="h">The hue value.</param>
        /// <param name="s">The staturation value.</param>
        /// <param name="v">The value.</param>
        public HsvColor(double h, double s, double v)
        {
            H = h;
            S = s;
            V = v;
        }

        #endregion

        #region Methods

        /// <summary>
        /// This converts from HSV to RGB channels.
        /// </summary>
        /// <returns>RGB color</returns>
        public Color ToRgb()
        {
            return ToRgb(H, S, V);
        }

        /// <summary>
        /// This directly converts from a single R,G,B color space to the
        /// corresponding H,S,V values.
        /// <seealso cref="Color" /> for more information about RGB.
        /// </summary>
        /// <param name="rgb">RGB color to convert</param>
        /// <returns>HSV color object</returns>
        public static HsvColor FromRgb(Color rgb)
        {
            return FromRgb(rgb.R, rgb.G, rgb.B);
        }

        /// <summary>
        /// This directly converts from a single R,G,B color space to the
        /// corresponding H,S,V values.
        /// <seealso cref="Color" /> for more information about RGB.
        /// </summary>
        /// <param name="r">Red channel</param>
        /// <param name="g">Green channel</param>
        /// <param name="b">Blue channel</param>
        /// <returns>HSV color object</returns>
        public static HsvColor FromRgb(int r, int g, int b)
        {
            var hsv = new HsvColor();
            double h, s, v;
            // Channels are read on the 0..255 scale; only V is rescaled to 0..1, while S is a
            // ratio and so needs no scaling.
            double min = Math.Min(Math.Min(r, g), b);
            double max = Math.Max(Math.Max(r, g), b);
            var diff = max - min;

            // Black has no defined saturation, so it is forced to 0 to avoid dividing by zero.
            if (max == 0)
                s = 0.0f;
            else
                s = diff / max;

            // Grays (diff of 0) get hue 0, which also keeps the divisions by diff below from
            // dividing by zero.
            if (s == 0.0f)
                h = 0.0;
            else
            {
                // Each branch places the hue in the 60-degree sector around the strongest channel,
                // giving a value in -1..5 before scaling. Example: r=255, g=0, b=128 gives
                // (0-128)/255 = -0.502, times 60 = -30.1, plus 360 = 329.9.
                if (r == max)
                    h = (g - b) / diff;
                else if (g == max)
                    h = 2 + ((b - r) / diff);
                else if (b == max)
                    h = 4 + ((r - g) / diff);
                else
                    h = 0.0;
                // The sector offset becomes degrees; a negative result only occurs in the red
                // branch when b exceeds g.
                h *= 60.0f;
                if (h < 0)
                    h += 360.0f;
            }

            // Example: max=128 gives V = 128/255 = 0.502.
            v = max / 255.0f;
            hsv.H = h;
            hsv.S = s;
            hsv.V = v;

            return hsv;
        }

        /// <summary>
        /// This directly converts from an H,S,V value to an R,G,B value.
        /// </summary>
        /// <param name="h">The hue value.</param>
        /// <param name="s">The saturation.</param>
        /// <param name="v">The value.</param>
        /// <returns>RGB color.</returns>
        public static Color ToRgb(double h, double s, double v)
        {
            double r = 0;
            double g = 0;
            double b = 0;
            // With no saturation every channel equals the brightness, so hue is ignored.
            if (s == 0)
            {
                r = v;
                g = v;
                b = v;
            }
            else
            {
                double m_hsvValue;
                // 360 maps back to sector 0 so the switch never sees sector 6; any other hue at or
                // above 360 falls into the default branch.
                if (h == 360)
                {
                    m_hsvValue = 0;
                }
                else
                {
                    m_hsvValue = h / 60;
                }
                // i is the 60-degree sector (0..5) and f is the position within it (0..1).
                // Example: h=90 gives i=1, f=0.5.
                var i = (int)Math.Truncate(m_hsvValue);
                var f = m_hsvValue - i;

                // p, q and t are the three channel levels that can occur within a sector; which
                // channel takes which level depends on i.
                var p = v * (1.0f - s);
                var q = v * (1.0f - (s * f));
                var t = v * (1.0f - (s * (1.0f - f)));

                switch (i)
                {
                    case 0:
                        r = v;
                        g = t;
                        b = p;
                        break;
                    case 1:
                        r = q;
                        g = v;
                        b = p;
                        break;
                    case 2:
                        r = p;
                        g = v;
                        b = t;
                        break;
                    case 3:
                        r = p;
                        g = q;
                        b = v;
                        break;
                    case 4:
                        r = t;
                        g = p;
                        b = v;
                        break;
                    // Sector 5 (300..360 degrees) lands here, and so does any hue outside 0..360.
                    default:
                        r = v;
                        g = p;
                        b = q;
                        break;
                }
            }

            // Channels are truncated, not rounded, so a round trip through FromRgb can lose one
            // step per channel. Alpha is always opaque.
            return Color.FromArgb(255, (byte)(r * 255), (byte)(g * 255), (byte)(b * 255));
        }

        #endregion
    }
}
