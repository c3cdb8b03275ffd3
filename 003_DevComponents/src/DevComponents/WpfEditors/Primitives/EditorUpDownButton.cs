using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;

namespace DevComponents.WpfEditors.Primitives
{
    /// <summary>
    /// <see cref="EditorUpDownButton"/> class.
    /// </summary>
    [System.ComponentModel.DesignTimeVisibleAttribute(false)]
    public class EditorUpDownButton : UpDownButton
    {
        #region Constructor
        /// <summary>
        /// Creates new instance of the object.
        /// </summary>
        public EditorUpDownButton()
            : base()
        {
        }
        #endregion
    }
}
