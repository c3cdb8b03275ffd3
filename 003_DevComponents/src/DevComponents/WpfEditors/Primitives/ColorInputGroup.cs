using System.Windows.Controls.Primitives;
using System.Windows;
using System.ComponentModel;

namespace DevComponents.WpfEditors.Primitives
{
    /// <summary>
    /// Represents a color input element.
    /// </summary>
    [DesignTimeVisible(false)]
    public class ColorInputGroup:EditorInputGroup
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="ColorInputGroup"/> class.
        /// </summary>
        public ColorInputGroup()
            : base()
        {
        }
    }
}
