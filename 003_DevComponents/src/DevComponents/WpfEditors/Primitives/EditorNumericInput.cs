using DevComponents.WpfEditors;
using DevComponents.WpfEditors.Primitives;
using System.Windows;

namespace DevComponents.WpfEditors.Primitives
{
    /// <summary>
    /// Represents editor structure allowing entry of numeric characters
    /// (only 0-9) and allows keyboard and mouse interaction to modify
    /// the numeric string.
    /// </summary>
    [System.ComponentModel.DesignTimeVisibleAttribute(false)]
    public class EditorNumericInput : EditorInputBase
    {
        #region Constructor

        /// <summary>
        /// Creates new instance of the object and initializes it.
        /// </summary>
        public EditorNumericInput()
            : base()
        {
        }

        #endregion
    }
}
