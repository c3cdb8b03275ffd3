using System.Windows.Controls;
using System.ComponentModel;
using System.Windows;

namespace DevComponents.WpfEditors.Primitives
{
    /// <summary>
    /// Represents an integer value input.
    /// </summary>
    [DesignTimeVisible(false)]
    public class EditorIntegerInput:EditorNumericInput
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="EditorIntegerInput"/> class.
        /// </summary>
        public EditorIntegerInput()
            : base()
        {
        }
    }
}
