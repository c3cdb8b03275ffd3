using System.Windows;
using System.Windows.Controls;
using System.Windows.Threading;
using System.ComponentModel;

namespace DevComponents.WpfEditors.Primitives
{
    /// <summary>
    /// Represents an editor clear button.
    /// </summary>
    [DesignTimeVisible(false)]
    public partial class EditorClearButton : EditorButton
    {
        static EditorClearButton()
        {
            // Not focusable, so clicking it leaves keyboard focus on whatever element held it
            // before.
            UIElement.FocusableProperty.OverrideMetadata(typeof(EditorClearButton), new FrameworkPropertyMetadata(false));
        }
        /// <summary>
        /// Initializes a new instance of the <see cref="EditorClearButton"/> class.
        /// </summary>
        public EditorClearButton()
        {
            // Content comes from the matching XAML.
            InitializeComponent();
        }
        
    }
}
