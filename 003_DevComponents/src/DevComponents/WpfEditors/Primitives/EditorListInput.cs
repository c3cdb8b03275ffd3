using System.Windows.Controls.Primitives;
using System.ComponentModel;
using System.Windows.Threading;
using System.Windows;


namespace DevComponents.WpfEditors.Primitives
{
    /// <summary>
    /// Editor model list input.
    /// </summary>
    [DesignTimeVisible(false)]
    public class EditorListInput:EditorInputBase
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="EditorListInput"/> class.
        /// </summary>
        public EditorListInput()
            : base()
        {
        }
    }
}
