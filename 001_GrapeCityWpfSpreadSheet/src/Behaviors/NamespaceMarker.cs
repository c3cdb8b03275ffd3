namespace GrapeCity.Wpf.SpreadSheet.Behaviors
{
    /// <summary>
    /// The designer imports this namespace of the control but uses none of its names; a namespace exists only
    /// through a type, so this empty one lets the import resolve. It gives the parts nothing.
    /// </summary>
    internal static class NamespaceMarker
    {
    }
}
