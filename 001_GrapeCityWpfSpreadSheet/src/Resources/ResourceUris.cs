using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Windows;

namespace GrapeCity.Wpf.SpreadSheet.Resources
{
    /// <summary>
    /// Finds the pack URI of a resource compiled into an assembly, preferring a copy localized
    /// for a culture: "/A;component/Res/x.png" is looked for as "…/Res/ja-JP/x.png", then
    /// "…/Res/ja/x.png", then as given.
    /// </summary>
    internal static class ResourceUris
    {
        private const string ApplicationAuthority = "pack://application:,,,";

        /// <summary>
        /// The resource paths to try, most specific culture first and the path as given last. A
        /// null culture means the current UI culture.
        /// </summary>
        internal static IList<string> Candidates(string resourcePath, CultureInfo culture)
        {
            var candidates = new List<string>();
            int slash = resourcePath.LastIndexOf('/');
            for (CultureInfo current = culture ?? CultureInfo.CurrentUICulture; current != null && !string.IsNullOrEmpty(current.Name); current = current.Parent)
            {
                candidates.Add(resourcePath.Substring(0, slash + 1) + current.Name + "/" + resourcePath.Substring(slash + 1));
            }
            candidates.Add(resourcePath);
            return candidates;
        }

        /// <summary>
        /// An absolute pack URI for a resource path; a path that already is one is kept.
        /// </summary>
        internal static Uri ToPackUri(string resourcePath)
        {
            if (resourcePath.StartsWith("pack:", StringComparison.OrdinalIgnoreCase))
            {
                return new Uri(resourcePath, UriKind.Absolute);
            }
            return new Uri(ApplicationAuthority + (resourcePath.StartsWith("/") ? "" : "/") + resourcePath, UriKind.Absolute);
        }

        /// <summary>
        /// The first candidate that exists, else the path as given.
        /// </summary>
        internal static Uri Resolve(string resourcePath, CultureInfo culture)
        {
            IList<string> candidates = Candidates(resourcePath, culture);
            for (int i = 0; i < candidates.Count - 1; i++)
            {
                Uri uri = ToPackUri(candidates[i]);
                if (Exists(uri))
                {
                    return uri;
                }
            }
            return ToPackUri(resourcePath);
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
