// Stands in for the Fluent ribbon library, which can't be had here: only what the designer uses.
namespace Fluent
{
    /// <summary>
    /// A control that acts when its key tip is pressed.
    /// </summary>
    public interface IKeyTipedControl
    {
    }
}
