using System.IO;
using System.Windows.Media.Imaging;

namespace GrapeCity.Wpf.SpreadSheet.UI
{
    /// <summary>
    /// Helpers the control's UI uses to turn workbook data into WPF objects.
    /// </summary>
    internal static class ControlUIHelper
    {
        /// <summary>
        /// The picture in an image file's bytes, fully read and frozen so it no longer needs the
        /// bytes and can be shared across threads. Throws when the bytes are not an image.
        /// </summary>
        internal static BitmapImage GetBitmapImage(byte[] data)
        {
            var image = new BitmapImage();
            using (var stream = new MemoryStream(data))
            {
                image.BeginInit();
                image.CacheOption = BitmapCacheOption.OnLoad;
                image.StreamSource = stream;
                image.EndInit();
            }
            image.Freeze();
            return image;
        }
    }
}
