using System;
using System.Globalization;
using System.Resources;

namespace GrapeCity.Wpf.SpreadSheet.CellType.Editors
{
    /// <summary>
    /// Looks up the strings of the cell type assembly (SR.resx); a missing key gives the key itself.
    /// The neutral resources are read directly: a resource manager would first read the assembly's
    /// attributes, and its theme attribute is a WPF type.
    /// </summary>
    internal static class SR
    {
        private static readonly ResourceSet _resources =
            new ResourceSet(typeof(SR).Assembly.GetManifestResourceStream("GrapeCity.Wpf.SpreadSheet.CellType.Editors.SR.resources"));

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
            string value = _resources.GetString(name);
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
