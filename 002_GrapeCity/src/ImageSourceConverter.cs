using System;
using System.Globalization;
using System.IO;
using System.Windows.Data;
using System.Windows.Media;
using System.Windows.Media.Imaging;

/// <summary>
/// Shows a list value as an image: an image source as it is, a path or URI loaded from there,
/// image bytes decoded; anything else shows no image.
/// </summary>
internal class ImageSourceConverter : IValueConverter
{
    public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
    {
        if (value is ImageSource)
        {
            return value;
        }
        try
        {
            Uri uri = value as Uri;
            string text = value as string;
            if (uri == null && !string.IsNullOrEmpty(text))
            {
                Uri.TryCreate(text, UriKind.RelativeOrAbsolute, out uri);
            }
            if (uri != null)
            {
                return new BitmapImage(uri);
            }
            byte[] bytes = value as byte[];
            if (bytes != null && bytes.Length > 0)
            {
                BitmapImage image = new BitmapImage();
                image.BeginInit();
                image.CacheOption = BitmapCacheOption.OnLoad;
                image.StreamSource = new MemoryStream(bytes);
                image.EndInit();
                image.Freeze();
                return image;
            }
        }
        catch (Exception ex) when (ex is NotSupportedException || ex is IOException || ex is UriFormatException || ex is ArgumentException)
        {
            // A value that is no readable image shows no image.
        }
        return null;
    }

    public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
    {
        return Binding.DoNothing;
    }
}
