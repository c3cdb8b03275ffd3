using System.Windows;
using System.Windows.Controls;

namespace GrapeCity.Wpf.SpreadSheet.CellType.Editors
{
    /// <summary>
    /// Measures text in a field's font.
    /// </summary>
    internal static class TextMeasurer
    {
        public static Size MeasureText(string text, Control control)
        {
            return TextSizeHelper.MeasureText(text, control);
        }
    }
}
