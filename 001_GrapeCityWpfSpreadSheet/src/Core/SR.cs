using System;
using System.Globalization;
using System.IO;
using System.Resources;
using System.Windows;
using System.Windows.Input;
using System.Windows.Media.Imaging;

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
        /// The text for <paramref name="name"/> with the arguments put into its placeholders.
        /// </summary>
        public static string GetString(string name, params object[] args)
        {
            return string.Format(CultureInfo.CurrentCulture, GetString(name), args);
        }

        public static BitmapImage GetImage(string resourceUri)
        {
            return GetImageCore(resourceUri, null);
        }

        public static Cursor GetCursor(string resourceUri)
        {
            return GetCursorCore(resourceUri, null);
        }

        /// <summary>
        /// Loads the image at the pack URI, preferring a copy in a folder named after the culture
        /// (or its parents) beside the file; a null culture means the current UI culture.
        /// </summary>
        protected static BitmapImage GetImageCore(string resourceUri, CultureInfo culture)
        {
            Uri uri = ResolveUri(resourceUri, culture);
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
            Uri uri = ResolveUri(resourceUri, culture);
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

        private static Uri ResolveUri(string resourceUri, CultureInfo culture)
        {
            CultureInfo current = culture ?? CultureInfo.CurrentUICulture;
            int slash = resourceUri.LastIndexOf('/');
            while (current != null && !string.IsNullOrEmpty(current.Name))
            {
                string localized = resourceUri.Substring(0, slash + 1) + current.Name + "/" + resourceUri.Substring(slash + 1);
                Uri candidate = ToPackUri(localized);
                if (Exists(candidate))
                {
                    return candidate;
                }
                current = current.Parent;
            }
            return ToPackUri(resourceUri);
        }

        private static Uri ToPackUri(string resourceUri)
        {
            if (resourceUri.StartsWith("pack:", StringComparison.OrdinalIgnoreCase))
            {
                return new Uri(resourceUri, UriKind.Absolute);
            }
            return new Uri("pack://application:,,," + (resourceUri.StartsWith("/") ? "" : "/") + resourceUri, UriKind.Absolute);
        }

        private static bool Exists(Uri uri)
        {
            try
            {
                return Application.GetResourceStream(uri) != null;
            }
            catch (IOException)
            {
                return false;
            }
        }
    }
}
