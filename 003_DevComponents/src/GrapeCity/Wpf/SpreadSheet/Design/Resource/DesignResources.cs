using System;

namespace GrapeCity.Wpf.SpreadSheet.Design.Resource
{
    /// <summary>
    /// Pack URIs of the designer's resource dictionaries.
    /// </summary>
    internal static class DesignResources
    {
        private const string Themes = "pack://application:,,,/SpreadSheetDesigner;component/src/GrapeCity/Wpf/SpreadSheet/Design/Themes/";

        /// <summary>
        /// Merged into the ribbon.
        /// </summary>
        public static Uri Ribbon => new Uri(Themes + "RibbonResources.xaml", UriKind.Absolute);

        /// <summary>
        /// Merged into the backstage print page.
        /// </summary>
        public static Uri Design => new Uri(Themes + "DesignResources.xaml", UriKind.Absolute);
    }
}
