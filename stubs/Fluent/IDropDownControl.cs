// Stands in for the Fluent ribbon library, which can't be had here: only what the designer uses.
namespace Fluent
{
    /// <summary>
    /// A ribbon control with a drop-down (drop-down and split buttons, combo boxes).
    /// </summary>
    public interface IDropDownControl
    {
    }
}
