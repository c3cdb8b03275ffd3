// Stands in for the Fluent ribbon library, which can't be had here: only what the designer uses.
using System.Windows;

namespace Fluent
{
    /// <summary>
    /// The window that hosts a ribbon; it behaves as a plain window.
    /// </summary>
    public class RibbonWindow : Window
    {
    }
}
