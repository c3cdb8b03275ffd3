// Stands in for the Fluent ribbon library, which can't be had here: only what the designer uses.
namespace Fluent
{
    /// <summary>
    /// How large a ribbon control is drawn: icon only, small icon with header, or large icon over header.
    /// </summary>
    public enum RibbonControlSize
    {
        Small,
        Middle,
        Large
    }
}
