namespace GrapeCity.Wpf.SpreadSheet.Design.Common
{
    /// <summary>
    /// Which text block of the header/footer editor a MarginUtils helper works on.
    /// </summary>
    internal enum TextBlockTarget
    {
        Preview,
        Header,
        Footer,
        Margin,
        Content,
        Title,
    }
}
