using System.Windows.Media;

namespace GrapeCity.Wpf.SpreadSheet.CellType.Editors
{
    /// <summary>
    /// Shared look of the cell type dialog pages.
    /// </summary>
    internal static class CellTypeEditorUtility
    {
        /// <summary>
        /// The border drawn around the editors on the pages.
        /// </summary>
        public static readonly Brush StandardBorderBrush = CreateStandardBorderBrush();

        private static Brush CreateStandardBorderBrush()
        {
            SolidColorBrush brush = new SolidColorBrush(Color.FromRgb(0xAB, 0xAD, 0xB3));
            brush.Freeze();
            return brush;
        }
    }
}
