using System;
using System.Globalization;
using System.IO;
using System.Resources;
using System.Windows;
using System.Windows.Input;
using System.Windows.Media.Imaging;
using GrapeCity.Wpf.SpreadSheet.Resources;

namespace GrapeCity.Wpf.SpreadSheet.Core
{
    /// <summary>
    /// Looks up strings, images and cursors for the resource class <typeparamref name="T"/>:
    /// strings come from the resx embedded under T's full name, images and cursors from pack
    /// URIs of resources compiled into the assembly.
    /// </summary>
    internal class SR<T>
    {
        private static ResourceManager _resourceManager;

        internal static ResourceManager ResourceManager
        {
            get
            {
                if (_resourceManager == null)
                {
                    _resourceManager = new ResourceManager(typeof(T));
                }
                return _resourceManager;
            }
        }

        /// <summary>
        /// The text for <paramref name="name"/> in the current UI culture, or the name itself
        /// when the resource set has no such key.
        /// </summary>
        public static string GetString(string name)
        {
            return GetString(name, (CultureInfo)null);
        }

        public static string GetString(string name, CultureInfo culture)
        {
            return ResourceManager.GetString(name, culture) ?? name;
        }

        /// <summary>
        /// Loads the image at the pack URI, preferring a copy in a folder named after the culture
        /// (or its parents) beside the file; a null culture means the current UI culture.
        /// </summary>
        protected static BitmapImage GetImageCore(string resourceUri, CultureInfo culture)
        {
            Uri uri = ResourceUris.Resolve(resourceUri, culture);
            var image = new BitmapImage();
            image.BeginInit();
            image.UriSource = uri;
            image.CacheOption = BitmapCacheOption.OnLoad;
            image.EndInit();
            image.Freeze();
            return image;
        }

        protected static Cursor GetCursorCore(string resourceUri, CultureInfo culture)
        {
            Uri uri = ResourceUris.Resolve(resourceUri, culture);
            var info = Application.GetResourceStream(uri);
            if (info == null)
            {
                throw new IOException(resourceUri);
            }
            using (Stream stream = info.Stream)
            {
                return new Cursor(stream);
            }
        }
    }
}
