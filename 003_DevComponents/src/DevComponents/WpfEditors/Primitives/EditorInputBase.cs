using System;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows;
using System.ComponentModel;

namespace DevComponents.WpfEditors.Primitives
{
    /// <summary>
    /// Represents the base class for inputs such as NumericInput, DateTime inputs etc.
    /// </summary>
    [DesignTimeVisible(false)]
    public class EditorInputBase:EditorElement
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="EditorInputBase"/> class.
        /// </summary>
        public EditorInputBase()
            : base()
        {
        }
    }
}
