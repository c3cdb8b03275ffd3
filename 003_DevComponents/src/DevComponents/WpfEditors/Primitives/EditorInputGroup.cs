using System.Windows;
using System.Windows.Controls;
using System.ComponentModel;

namespace DevComponents.WpfEditors.Primitives
{
    /// <summary>
    /// Defines a group of input fields that operate together.
    /// </summary>
    [DesignTimeVisible(false)]
    public class EditorInputGroup : EditorGroup
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="EditorInputGroup"/> class.
        /// </summary>
        public EditorInputGroup()
            : base()
        {
        }
    }
}
