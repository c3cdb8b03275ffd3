using System.Windows;

// The control library's default styles and templates are in this assembly's Themes/Generic.xaml
// (src/DevComponents/Themes/Generic.xaml); there are no theme-specific dictionaries.
[assembly: ThemeInfo(ResourceDictionaryLocation.None, ResourceDictionaryLocation.SourceAssembly)]
