// Stands in for the Fluent ribbon library, which can't be had here: only what the designer uses.
namespace Fluent
{
    /// <summary>
    /// A ribbon text box; it looks and behaves as the plain one.
    /// </summary>
    public class TextBox : System.Windows.Controls.TextBox
    {
    }
}
