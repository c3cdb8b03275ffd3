using System.Resources;

namespace GrapeCity.Wpf.SpreadSheet.Design.Common
{
    /// <summary>
    /// Looks up the designer's strings in ResourceHelper.resx. The files call the one lookup under
    /// several names. A missing key gives null when nullIfMissing is set, otherwise the key itself,
    /// so an untranslated label still shows something.
    /// </summary>
    internal static class ResourceHelper
    {
        private static readonly ResourceManager Strings = new ResourceManager(typeof(ResourceHelper));

        public static string GetString(string key, bool nullIfMissing = false) => (key == null ? null : Strings.GetString(key)) ?? (nullIfMissing ? null : key);
        public static string GetText(string key, bool nullIfMissing = false) => GetString(key, nullIfMissing);
        public static string GetResource(string key, bool nullIfMissing = false) => GetString(key, nullIfMissing);
        public static string GetMessage(string key, bool nullIfMissing = false) => GetString(key, nullIfMissing);
        public static string GetStringValue(string key, bool nullIfMissing = false) => GetString(key, nullIfMissing);
        public static string GetLocalString(string key, bool nullIfMissing = false) => GetString(key, nullIfMissing);
        public static string GetResourceString(string key, bool nullIfMissing = false) => GetString(key, nullIfMissing);
        public static string GetUIElementName(string key, bool nullIfMissing = false) => GetString(key, nullIfMissing);
    }
}
