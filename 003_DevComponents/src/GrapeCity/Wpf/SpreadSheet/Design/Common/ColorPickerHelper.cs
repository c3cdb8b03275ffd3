using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using System.Windows.Shapes;

namespace GrapeCity.Wpf.SpreadSheet.Design.Common
{
    /// <summary>
    /// Helpers for the ribbon's colour split buttons.
    /// </summary>
    internal static class ColorPickerHelper
    {
        /// <summary>
        /// Subtracted from a picker index to get the workbook's indexed colour. The pickers number
        /// their colours as the workbook does, so 22 (silver, the default gridline colour) stays
        /// 22.
        /// </summary>
        public const int ColorIndexOffset = 0;

        /// <summary>
        /// Shows the chosen colour on the button: its icon (the pack URI in iconUri) above a bar
        /// of the colour.
        /// </summary>
        public static void UpdateSplitButtonColor(Fluent.SplitButton button, string iconUri, Color color)
        {
            var panel = new StackPanel { Width = 16, Height = 16 };
            if (!string.IsNullOrEmpty(iconUri))
            {
                panel.Children.Add(new Image
                {
                    Source = new BitmapImage(new Uri(iconUri, UriKind.RelativeOrAbsolute)),
                    Width = 16,
                    Height = 12,
                });
            }
            panel.Children.Add(new Rectangle
            {
                Fill = new SolidColorBrush(color),
                Width = 16,
                Height = 4,
                VerticalAlignment = VerticalAlignment.Bottom,
            });
            button.Icon = panel;
        }

        /// <summary>
        /// The same, for a colour that may be missing: no colour shows a clear bar.
        /// </summary>
        public static void UpdateSplitButtonColor(Fluent.SplitButton button, string iconUri, Color? color)
        {
            UpdateSplitButtonColor(button, iconUri, color ?? Colors.Transparent);
        }
    }
}
