// Stands in for the Fluent ribbon library, which can't be had here: only what the designer uses.
using System;
using System.Globalization;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Media;
using System.Windows.Media.Imaging;

namespace Fluent
{
    /// <summary>
    /// Turns an Icon value (an image source, an Image element, or a path or pack URI string) into an
    /// image source for the templates. A path starting with '/' is taken as an application pack URI.
    /// No icon gives UnsetValue, so a PriorityBinding can fall back from LargeIcon to Icon.
    /// </summary>
    internal sealed class IconConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            switch (value)
            {
                case ImageSource source:
                    return source;
                case Image image:
                    return image.Source;
                case Uri uri:
                    return Load(uri);
                case string text when text.Length > 0:
                    text = text.Replace('\\', '/');
                    return Load(text.StartsWith("/", StringComparison.Ordinal)
                        ? new Uri("pack://application:,,," + text, UriKind.Absolute)
                        : new Uri(text, UriKind.RelativeOrAbsolute));
                default:
                    return DependencyProperty.UnsetValue;
            }
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new NotSupportedException();
        }

        private static object Load(Uri uri)
        {
            try
            {
                return new BitmapImage(uri);
            }
            catch (Exception)
            {
                // A missing or unreadable image shows no icon rather than breaking the ribbon.
                return DependencyProperty.UnsetValue;
            }
        }
    }
}
