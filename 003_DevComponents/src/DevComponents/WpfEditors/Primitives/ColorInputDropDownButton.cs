using System.Windows.Controls.Primitives;
using System.Windows;
using System.Windows.Controls;
using System.ComponentModel;


namespace DevComponents.WpfEditors.Primitives
{
    /// <summary>
    /// Represents a button that opens a drop-down color picker.
    /// </summary>
    [DesignTimeVisible(false)]
    public class ColorInputDropDownButton:EditorPopupButton
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="ColorInputDropDownButton"/> class.
        /// </summary>
        public ColorInputDropDownButton()
            : base()
        {
        }
    }
}
