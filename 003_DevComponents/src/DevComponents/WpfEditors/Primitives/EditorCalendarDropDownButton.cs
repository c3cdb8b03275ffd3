using System.Windows.Controls.Primitives;
using System.Windows;
using System.Windows.Controls;
using System.ComponentModel;

namespace DevComponents.WpfEditors.Primitives
{
    /// <summary>
    /// Represents a button that opens a drop-down calendar picker.
    /// </summary>
    [DesignTimeVisible(false)]
    public class EditorCalendarDropDownButton: EditorPopupButton
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="EditorCalendarDropDownButton"/> class.
        /// </summary>
        public EditorCalendarDropDownButton()
            : base()
        {
        }
    }
}
