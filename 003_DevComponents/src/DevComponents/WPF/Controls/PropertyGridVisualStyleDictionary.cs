using System.Linq;
using System.Windows;
using System.Windows.Markup;

namespace DevComponents.WPF.Controls
{
    /// <summary>
    /// Allows definitions for <see cref="PropertyGrid"/>'s visual styles.
    /// </summary>
    /// <remarks>
    /// <para>
    /// Derive from this class to create a custom visual style dictionary for <see cref="PropertyGrid"/> control.
    /// </para>
    /// </remarks>
    public class PropertyGridVisualStyleDictionary : System.Windows.ResourceDictionary
    {
        /// <summary>
        /// Initializes instance of PropertyGridVisualStyleDictionary class.
        /// </summary>
        public PropertyGridVisualStyleDictionary()
        {
        }
    }
}
