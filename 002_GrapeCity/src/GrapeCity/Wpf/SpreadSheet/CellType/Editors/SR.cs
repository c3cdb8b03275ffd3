using System;
using System.Globalization;
using System.Resources;

namespace GrapeCity.Wpf.SpreadSheet.CellType.Editors
{
    /// <summary>
    /// Looks up the strings of the cell type assembly (SR.resx); a missing key gives the key itself.
    /// </summary>
    internal static class SR
    {
        // Read straight from the embedded resources: a ResourceManager first looks for the
        // assembly's neutral-language attribute, which loads the type of every assembly attribute,
        // the WPF theme attribute among them.
        private static readonly ResourceSet _resources = LoadResources();

        private static ResourceSet LoadResources()
        {
            System.IO.Stream stream = typeof(SR).Assembly.GetManifestResourceStream("GrapeCity.Wpf.SpreadSheet.CellType.Editors.SR.resources");
            return stream == null ? null : new ResourceSet(stream);
        }

        public static string GetString(string name)
        {
            return GetString(null, name);
        }

        public static string GetString(string name, params object[] args)
        {
            return GetString(null, name, args);
        }

        public static string GetString(CultureInfo culture, string name)
        {
            string value = _resources == null ? null : _resources.GetString(name);
            return value ?? name;
        }

        public static string GetString(CultureInfo culture, string name, params object[] args)
        {
            string format = GetString(culture, name);
            if (args == null || args.Length == 0)
            {
                return format;
            }
            return string.Format(culture ?? CultureInfo.CurrentCulture, format, args);
        }
    }
}
