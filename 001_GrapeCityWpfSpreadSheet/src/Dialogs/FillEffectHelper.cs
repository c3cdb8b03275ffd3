using GrapeCity.Spreadsheet;
using GcColor = GrapeCity.Spreadsheet.Color;

namespace GrapeCity.Wpf.SpreadSheet.Dialogs
{
    /// <summary>
    /// Turns a shading variant and two colours into a spreadsheet gradient, and gives the shape
    /// of each variant.
    /// </summary>
    internal static class FillEffectHelper
    {
        /// <summary>
        /// The angle, in degrees, of a straight variant. The first variant of a direction runs
        /// from colour 1 to colour 2, the second the other way (the opposite angle), and the
        /// third from colour 1 to colour 2 and back.
        /// </summary>
        internal static int GetDegree(FillEffect effect)
        {
            switch (effect)
            {
                case FillEffect.Horizontal1:
                case FillEffect.Horizontal3:
                    return 90;
                case FillEffect.Horizontal2:
                    return 270;
                case FillEffect.Vertical1:
                case FillEffect.Vertical3:
                    return 0;
                case FillEffect.Vertical2:
                    return 180;
                case FillEffect.DiagonalUp1:
                case FillEffect.DiagonalUp3:
                    return 45;
                case FillEffect.DiagonalUp2:
                    return 225;
                case FillEffect.DiagonalDown1:
                case FillEffect.DiagonalDown3:
                    return 135;
                case FillEffect.DiagonalDown2:
                    return 315;
                default:
                    return 0;
            }
        }

        internal static bool IsPath(FillEffect effect)
        {
            return effect >= FillEffect.FromCorner1;
        }

        /// <summary>
        /// Whether the variant goes from colour 1 to colour 2 and back to colour 1.
        /// </summary>
        internal static bool HasThreeStops(FillEffect effect)
        {
            return effect == FillEffect.Horizontal3 || effect == FillEffect.Vertical3
                || effect == FillEffect.DiagonalUp3 || effect == FillEffect.DiagonalDown3;
        }

        /// <summary>
        /// The rectangle (left, top, right, bottom, each 0 to 1) a path variant grows from: a
        /// corner, or the centre point for FromCenter.
        /// </summary>
        internal static void GetPathRectangle(FillEffect effect, out double left, out double top, out double right, out double bottom)
        {
            switch (effect)
            {
                case FillEffect.FromCorner2:
                    left = right = 1; top = bottom = 0;
                    break;
                case FillEffect.FromCorner3:
                    left = right = 0; top = bottom = 1;
                    break;
                case FillEffect.FromCorner4:
                    left = right = top = bottom = 1;
                    break;
                case FillEffect.FromCenter:
                    left = right = top = bottom = 0.5;
                    break;
                default:
                    left = right = top = bottom = 0;
                    break;
            }
        }

        internal static GradientFillEffect GetGradientFillEffect(FillEffect effect, GcColor color1, GcColor color2)
        {
            if (IsPath(effect))
            {
                double left, top, right, bottom;
                GetPathRectangle(effect, out left, out top, out right, out bottom);
                return GradientFillEffect.Create(left, top, right, bottom, new[] { new GradientStop(0, color1), new GradientStop(1, color2) });
            }
            GradientStop[] stops = HasThreeStops(effect)
                ? new[] { new GradientStop(0, color1), new GradientStop(0.5, color2), new GradientStop(1, color1) }
                : new[] { new GradientStop(0, color1), new GradientStop(1, color2) };
            return GradientFillEffect.Create(GetDegree(effect), stops);
        }
    }
}
