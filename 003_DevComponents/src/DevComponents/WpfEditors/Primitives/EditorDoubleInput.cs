using System.Windows.Controls;
using System.ComponentModel;
using System.Windows;

namespace DevComponents.WpfEditors.Primitives
{
    /// <summary>
    /// Represents a fixed-point value input.
    /// </summary>
    [DesignTimeVisible(false)]
    public class EditorDoubleInput:EditorNumericInput
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="EditorDoubleInput"/> class.
        /// </summary>
        public EditorDoubleInput()
            : base()
        {
        }

    }
}
