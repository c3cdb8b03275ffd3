using System;
using System.IO;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using GrapeCity.Spreadsheet;

namespace GrapeCity.Wpf.SpreadSheet.CellType
{
    /// <summary>
    /// Shows the cell's value as a picture, scaled to fit the cell. The value may be an image or the
    /// bytes of an image file; anything else shows nothing.
    /// </summary>
    public class ImageCellType : CellTypeBase
    {
        internal static readonly Guid ImageCellTypeKey = new Guid("50a4b842-b881-465d-ae49-ac084af49c9a");

        public ImageCellType()
        {
        }

        protected override Guid UniqueKey
        {
            get
            {
                return ImageCellTypeKey;
            }
        }

        protected override ICellType Clone()
        {
            return new ImageCellType();
        }

        public override UIElement PaintContent(PaintingContext paintingContext, int row, int column, CellData cellData)
        {
            ImageSource source = ToImageSource((cellData == null) ? null : cellData.Value);
            if (source == null)
            {
                return null;
            }
            Image image = new Image();
            image.Source = source;
            image.Stretch = Stretch.Uniform;
            image.IsHitTestVisible = false;
            return image;
        }

        /// <summary>
        /// The picture the value stands for; null when it stands for none or cannot be read.
        /// </summary>
        private static ImageSource ToImageSource(object value)
        {
            ImageSource source = value as ImageSource;
            if (source != null)
            {
                return source;
            }
            try
            {
                byte[] bytes = value as byte[];
                if (bytes != null && bytes.Length > 0)
                {
                    BitmapImage bitmap = new BitmapImage();
                    bitmap.BeginInit();
                    bitmap.CacheOption = BitmapCacheOption.OnLoad;
                    bitmap.StreamSource = new MemoryStream(bytes);
                    bitmap.EndInit();
                    bitmap.Freeze();
                    return bitmap;
                }
            }
            catch (NotSupportedException)
            {
            }
            catch (IOException)
            {
            }
            return null;
        }
    }
}
