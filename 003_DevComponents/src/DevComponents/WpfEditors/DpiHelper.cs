using System.Windows;
using System.Windows.Media;

namespace DevComponents.WpfEditors
{
    /// <summary>
    /// Reads the screen resolution a visual is shown at.
    /// </summary>
    internal static class DpiHelper
    {
        /// <summary>
        /// Horizontal (X) and vertical (Y) dots per inch of the visual's presentation source; 96 x 96 when
        /// the visual is not shown.
        /// </summary>
        public static Point GetDotsPerInch(Visual visual)
        {
            PresentationSource source = visual != null ? PresentationSource.FromVisual(visual) : null;
            if (source == null || source.CompositionTarget == null)
                return new Point(96.0, 96.0);
            Matrix m = source.CompositionTarget.TransformToDevice;
            return new Point(96.0 * m.M11, 96.0 * m.M22);
        }
    }
}
