namespace GrapeCity.Wpf.SpreadSheet.Automation
{
    /// <summary>
    /// The control imports this namespace but uses none of its names; a namespace exists only
    /// through a type, so this empty one lets the import resolve. It gives the parts nothing.
    /// </summary>
    internal static class NamespaceMarker
    {
    }
}
